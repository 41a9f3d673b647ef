using System.Windows;

namespace ZensaRix.Printing;

/// <summary>
/// Makes the printed pages one at a time, for GeneratorPaginator and RegularPrinter.
/// </summary>
public interface IPrintControlGenerator
{
    int PageCount { get; }

    /// <summary>
    /// The page's content; pages are numbered from zero.
    /// </summary>
    UIElement? GetPage(int pageNumber);
}
