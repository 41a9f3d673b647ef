/*
 * Renders the shared tile frame used by the dashboard tiles: an article with an optional eyebrow
 * line, an optional h3 title, a body holding ChildContent and an optional footer. Eyebrow and
 * Title are skipped when they are null, empty or whitespace, and Footer is skipped only when null.
 * The body div is always written, even when ChildContent is null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Dashboard.Components;

public class DashboardTile : ComponentBase
{
    [Parameter]
    public string? Eyebrow { get; set; }

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public RenderFragment? Footer { get; set; }

    /// <summary>
    /// Appended after the base class with a space. The empty default leaves "dashboard-tile " with
    /// a trailing space, which does not change the class list.
    /// </summary>
    [Parameter]
    public string ToneClass { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "article");
        __builder.AddAttribute(1, "class", "dashboard-tile " + ToneClass);
        __builder.AddAttribute(2, "b-0l9ex66f7z");
        if (!string.IsNullOrWhiteSpace(Eyebrow))
        {
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "dashboard-tile-eyebrow");
            __builder.AddAttribute(5, "b-0l9ex66f7z");
            __builder.AddContent(6, Eyebrow);
            __builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(Title))
        {
            __builder.OpenElement(7, "h3");
            __builder.AddAttribute(8, "b-0l9ex66f7z");
            __builder.AddContent(9, Title);
            __builder.CloseElement();
        }

        __builder.OpenElement(10, "div");
        __builder.AddAttribute(11, "class", "dashboard-tile-body");
        __builder.AddAttribute(12, "b-0l9ex66f7z");
        __builder.AddContent(13, ChildContent);
        __builder.CloseElement();
        if (Footer is not null)
        {
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "dashboard-tile-footer");
            __builder.AddAttribute(16, "b-0l9ex66f7z");
            __builder.AddContent(17, Footer);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
