/*
 * Renders a section heading block: a copy div holding an optional kicker and an h2 title, followed
 * by an optional description paragraph. A blank kicker or description is skipped, while the title
 * is always written.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Dashboard.Components;

public class PageSectionHeader : ComponentBase
{
    [Parameter]
    public string? Kicker { get; set; }

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string? Description { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "page-section-header");
        __builder.AddAttribute(2, "b-4y38tvg4lj");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "page-section-header-copy");
        __builder.AddAttribute(5, "b-4y38tvg4lj");
        if (!string.IsNullOrWhiteSpace(Kicker))
        {
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "page-section-kicker");
            __builder.AddAttribute(8, "b-4y38tvg4lj");
            __builder.AddContent(9, Kicker);
            __builder.CloseElement();
        }

        __builder.OpenElement(10, "h2");
        __builder.AddAttribute(11, "b-4y38tvg4lj");
        __builder.AddContent(12, Title);
        __builder.CloseElement();
        // Closes the copy div before the description, so the paragraph is a sibling of the
        // kicker-and-title group rather than part of it.
        __builder.CloseElement();
        if (!string.IsNullOrWhiteSpace(Description))
        {
            __builder.OpenElement(13, "p");
            __builder.AddAttribute(14, "b-4y38tvg4lj");
            __builder.AddContent(15, Description);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
