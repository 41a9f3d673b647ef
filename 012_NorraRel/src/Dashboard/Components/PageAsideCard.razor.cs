/*
 * Renders a small card for a page's aside area, with an optional eyebrow, an optional value line
 * and an optional body. Each part appears only when it has content, so a card with nothing set
 * renders as an empty div.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Dashboard.Components;

public class PageAsideCard : ComponentBase
{
    [Parameter]
    public string? Eyebrow { get; set; }

    [Parameter]
    public string? Value { get; set; }

    [Parameter]
    public bool Contrast { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // When Contrast is false, the concatenation adds null, which counts as empty, so the class
        // reads "page-aside-card ". When true, it adds the contrast class.
        __builder.AddAttribute(1, "class", "page-aside-card " + (Contrast ? "page-aside-card-contrast" : null));
        __builder.AddAttribute(2, "b-eh3bvcbomg");
        if (!string.IsNullOrWhiteSpace(Eyebrow))
        {
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "page-aside-eyebrow");
            __builder.AddAttribute(5, "b-eh3bvcbomg");
            __builder.AddContent(6, Eyebrow);
            __builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(Value))
        {
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "page-aside-value");
            __builder.AddAttribute(9, "b-eh3bvcbomg");
            __builder.AddContent(10, Value);
            __builder.CloseElement();
        }

        // ChildContent is tested only for null, whereas the two strings above are also skipped
        // when blank.
        if (ChildContent is not null)
        {
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "page-aside-body");
            __builder.AddAttribute(13, "b-eh3bvcbomg");
            __builder.AddContent(14, ChildContent);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
