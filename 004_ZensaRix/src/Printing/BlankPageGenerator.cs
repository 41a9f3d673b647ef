/*
 * Placeholder page source for printing, where each in-range page is a grid showing centred text
 * BLANK and the page number.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Printing;

public class BlankPageGenerator(int pageCount) : IPrintControlGenerator
{
    public int PageCount { get; private set; } = pageCount;

    public UIElement? GetPage(int pageNumber)
    {
        // Pages are zero-based, and an out-of-range number gives null.
        if (pageNumber < 0 || pageNumber >= PageCount) return null;
        var grid = new Grid();
        var text = new TextBlock { Text = $"BLANK {pageNumber}", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        grid.Children.Add(text);
        return grid;
    }
}
