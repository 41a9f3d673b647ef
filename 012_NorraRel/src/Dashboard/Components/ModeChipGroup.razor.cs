/*
 * Wraps a set of chips in a div with the group role and an accessible label, which defaults to
 * "Modes".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraRel.Dashboard.Components;

public class ModeChipGroup : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string AriaLabel { get; set; } = "Modes";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // A null Class concatenates as an empty string, leaving "mode-chip-group " with a trailing
        // space that does not affect the class list.
        __builder.AddAttribute(1, "class", "mode-chip-group " + Class);
        __builder.AddAttribute(2, "role", "group");
        __builder.AddAttribute(3, "aria-label", AriaLabel);
        __builder.AddAttribute(4, "b-xjrsesls28");
        __builder.AddContent(5, ChildContent);
        __builder.CloseElement();
    }
}
