/*
 * Supplies a one-page WPF document for printing a label control. The constructor wraps the label
 * in a Border, gives it a render transform that shrinks it into the page area inside the margin,
 * lays the Border out at the page size, and traces the desired and page sizes. GetPage then
 * measures and arranges the label itself at the current page size and hands it to DocumentPage,
 * with bleed and content boxes covering the whole page. The page size lives in one field shared by
 * the PageSize property and GetPage, and Source is a WtfDocumentPaginatorSource built around this
 * instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZensaRix.Printing;

public class PalletLabelPaginator : DocumentPaginator
{
    public const int MaxLabelPrinterHeight = 500;

    private Thickness margin;
    private bool drawMargin;
    private FrameworkElement containerVisual;
    private readonly Control palletLabel;
    private readonly WtfDocumentPaginatorSource source;

    public PalletLabelPaginator(Control label, Size pageSize, Thickness margin, bool drawMargin)
    {
        this.palletLabel = label;
        this.pageSize = pageSize;
        this.margin = margin;
        this.drawMargin = drawMargin;

        source = new WtfDocumentPaginatorSource(this);

        // The transform must be attached and the Border laid out here, before any GetPage call, so
        // the label already sits inside its parent at the page size.
        containerVisual = PerformTransform(palletLabel, pageSize, margin, drawMargin);

        //measure/arrange/updatelayout
        containerVisual.Measure(pageSize);
        // The desired size is captured right after Measure and before Arrange, then traced once
        // layout has finished.
        string s1 = string.Format("desired size: {0}", containerVisual.DesiredSize);
        string s2 = string.Format("page size: {0}", pageSize);

        containerVisual.Arrange(new Rect(new Point(), pageSize));
        containerVisual.UpdateLayout();

        System.Diagnostics.Trace.TraceInformation(s1);
        System.Diagnostics.Trace.TraceInformation(s2);

    }

    public override DocumentPage GetPage(int pageNumber)
    {
        // Any index outside 0..PageCount-1 yields DocumentPage.Missing, and with PageCount fixed
        // at 1 only index 0 gets past this check.
        if (pageNumber < 0 || pageNumber >= PageCount)
            return DocumentPage.Missing;

        Rect bleed = new Rect(new Point(0d, 0d), new Size(pageSize.Width, pageSize.Height));
        Rect contentBox = new Rect(new Point(0d, 0d), new Size(pageSize.Width, pageSize.Height));
        Point offset = new Point(0d, 0d);
        if (pageNumber == 1 || PageCount == 1)
        {
            // Re-measuring at the page size keeps the label's layout in step with the current
            // pageSize field before it becomes the page visual.
            palletLabel.Measure(pageSize);
            palletLabel.Arrange(new Rect(offset, pageSize));
            return new DocumentPage(palletLabel, pageSize, bleed, contentBox);
        }
        var t = new TextBlock(new Run(DateTime.Now.ToString()))
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        var g = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        g.Children.Add(t);
        g.Measure(pageSize);
        g.Arrange(new Rect(offset, pageSize));
        return new DocumentPage(g, pageSize, bleed, contentBox);
    }

    public override bool IsPageCountValid => true;
    public override int PageCount => 1;
    private Size pageSize = Size.Empty;
    public override Size PageSize
    {
        get { return this.pageSize; }
        set { this.pageSize = value; }
    }
    public override IDocumentPaginatorSource Source => source;

    private FrameworkElement PerformTransform(Control v, Size pageSize, Thickness margin, bool drawMargin)
    {
        Border border = new Border();
        // border with the entire printing area for testing
        if (drawMargin)
        {
            // With drawMargin set, the Border gets a translucent black fill (alpha 100), so the
            // margin strip left uncovered by the shrunken white label shows grey; otherwise both
            // are opaque white.
            border.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            v.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }
        else
        {
            border.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            v.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }


        double pageWidth = pageSize.Width;
        double pageHeight = pageSize.Height;
        //stretch the margin
        double scaleWidth = (pageWidth - margin.Left - margin.Right) / pageWidth;
        double scaleHeight = (pageHeight - margin.Top - margin.Bottom) / pageHeight;

        v.RenderTransform = new MatrixTransform(
            scaleWidth, 0,
            0, scaleHeight,
            margin.Left, margin.Top);

        border.Child = v;

        return border;

    }

}
