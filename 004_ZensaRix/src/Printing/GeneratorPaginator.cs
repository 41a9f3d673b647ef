/*
 * Adapts an IPrintControlGenerator to WPF's DocumentPaginator so that its pages can be printed.
 * For each requested page, GetPage asks the generator for an element, shrinks it to fit inside the
 * margins, wraps it in a Border and lays it out at the page size before returning it as a
 * DocumentPage. The page count is read straight from the generator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZensaRix.Printing;

// Provide paginated content for DocumentPage.
public class GeneratorPaginator : DocumentPaginator
{
    readonly IPrintControlGenerator pages;
    Thickness margin;
    bool drawMargin;

    FrameworkElement? containerVisual;
    /// <summary>
    /// Created once in the constructor around this paginator and returned by Source.
    /// </summary>
    readonly WtfDocumentPaginatorSource source;

    public GeneratorPaginator(IPrintControlGenerator pages, Size pageSize, Thickness margin, bool drawMargin = false)
    {
        this.pages = pages;
        this.pageSize = pageSize;
        this.margin = margin;
        this.drawMargin = drawMargin;
        this.source = new WtfDocumentPaginatorSource(this);
    }

    // Return the requested document page--normally called by Paginate.
    public override DocumentPage GetPage(int pageNumber)
    {
        // Out-of-range numbers and a null page from the generator both give DocumentPage.Missing
        // rather than an exception.
        if (pageNumber < 0 || pageNumber >= PageCount)
            return DocumentPage.Missing;
        
        UIElement? page = pages.GetPage(pageNumber);
        if (page == null) return DocumentPage.Missing;

        containerVisual = PerformTransform(page, pageSize, margin, drawMargin);
        // The element is not in a live visual tree, so Measure, Arrange and UpdateLayout are
        // called explicitly; without them it would have no laid-out size to render.
        containerVisual.Measure(pageSize);
        containerVisual.Arrange(new Rect(new Point(), pageSize));
        containerVisual.UpdateLayout();

        Rect rect = new Rect(new Point(0, 0),
            new Size(pageSize.Width, pageSize.Height));
        Rect bleedBox = new Rect(new Point(0, 0),
            new Size(pageSize.Width, pageSize.Height));

        return new DocumentPage(containerVisual, pageSize, rect, bleedBox);
    }

    /// <summary>
    /// Always true, because the count comes from the generator rather than from paginating.
    /// </summary>
    public override bool IsPageCountValid { get { return true; } }

    public override int PageCount { get { return pages.PageCount; } }

    Size pageSize = Size.Empty;
    public override Size PageSize
    {
        get { return this.pageSize; }
        set { this.pageSize = value; }
    }

    public override IDocumentPaginatorSource Source { get { return this.source; } }

    FrameworkElement PerformTransform(UIElement v, Size pageSize, Thickness margin, bool drawMargin)
    {
        Border b = new Border();
        // With drawMargin set, the page gets a translucent dark fill and a black outline for
        // checking the layout; otherwise the fill is plain white.
        if (drawMargin)
        {
            b.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            b.BorderBrush = new SolidColorBrush(Colors.Black);
            b.BorderThickness = new Thickness(1);
        }
        else
        {
            b.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }

        double pageWidth = pageSize.Width;
        double scaleWidth = pageWidth;

        double pageHeight = pageSize.Height;
        double scaleHeight = pageHeight;

        // Shrinks the content so the margins fit inside the page instead of cropping it: a width
        // of 800 with margins of 10 and 10 gives 780/800 = 0.975, and the translation then shifts
        // the content by the left and top margins.
        double scaleX = (scaleWidth - (margin.Left + margin.Right)) / scaleWidth;
        double scaleY = (scaleHeight - (margin.Top + margin.Bottom)) / scaleHeight;

        v.RenderTransform = new MatrixTransform(scaleX, 0, 0, scaleY, margin.Left, margin.Top);
        
        b.Child = v;
        return b;
    }
}
