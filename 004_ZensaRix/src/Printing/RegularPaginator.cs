/*
 * Presents a single WPF control as a one-page document for XpsDocumentWriter. The constructor
 * wraps the control in a Border, applies a render transform that scales it into the page area
 * inside the margin, and runs measure, arrange and layout on that Border at the page size. GetPage
 * then lays the control out again at the current page size and returns it as the only page, with
 * bleed and content boxes covering the whole page. RegularPrinter builds one of these for each
 * control print call, with drawMargin false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZensaRix.Printing;

public class RegularPaginator : DocumentPaginator
{
    public const int MaxLabelPrinterHeight = 500;
    private Thickness margin;
    private bool drawMargin;
    private FrameworkElement containerVisual;
    private readonly Control printableControl;
    private readonly WtfDocumentPaginatorSource source;

    public RegularPaginator(Control printableControl, Size pageSize, Thickness margin, bool drawMargin)
    {
        this.printableControl = printableControl;
        this.pageSize = pageSize;
        this.margin = margin;
        this.drawMargin = drawMargin;
        
        source = new WtfDocumentPaginatorSource(this);
        // This must run before the layout calls below, because the Border becomes the control's
        // parent and is the object being measured.
        containerVisual = PerformTransform(printableControl, pageSize, margin, drawMargin);
        
        //measure/arrange/updatelayout
        containerVisual.Measure(pageSize);
        string s1 = string.Format("desired size: {0}", containerVisual.DesiredSize);
        string s2 = string.Format("page size: {0}", pageSize);
        
        containerVisual.Arrange(new Rect(new Point(), pageSize));
        containerVisual.UpdateLayout(); 
        
        System.Diagnostics.Trace.TraceInformation(s1);
        System.Diagnostics.Trace.TraceInformation(s2);
        
    }

    public override DocumentPage GetPage(int pageNumber)
    {
        // Index 0 is the only valid page; anything else gives DocumentPage.Missing.
        if (pageNumber < 0 || pageNumber >= PageCount)
            return DocumentPage.Missing;
        
        //size of the bleed...border of any artwork included on the page.
        Rect bleed = new Rect(new Point(0d, 0d), new Size(pageSize.Width, pageSize.Height));
        //size of the area to draw content to
        Rect contentBox = new Rect(new Point(0d, 0d), new Size(pageSize.Width, pageSize.Height));
        Point offset = new Point(0d, 0d);
        // Layout uses the full pageSize, and the render transform shrinks the drawing afterwards,
        // since render transforms do not affect measure or arrange.
        printableControl.Measure(pageSize);
        printableControl.Arrange(new Rect(offset, pageSize));
        return new DocumentPage(printableControl, pageSize, bleed, contentBox);
    }

    public override bool IsPageCountValid => true;
    public override int PageCount => 1;
    private Size pageSize = Size.Empty;
    /// <summary>
    /// GetPage reads the field each time, so a size set through this property after construction is
    /// the one used for the page.
    /// </summary>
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
