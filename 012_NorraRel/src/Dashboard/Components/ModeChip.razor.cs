/*
 * Renders a toggle-style button whose classes and aria-pressed value follow IsActive and Disabled.
 * Its content is ChildContent when given, otherwise Label, and clicks are passed to the parent's
 * OnClick callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace NorraRel.Dashboard.Components;

public class ModeChip : ComponentBase
{
    [Parameter]
    public bool IsActive { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string Label { get; set; } = string.Empty;

    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// ChildContent takes priority, so a chip given both ChildContent and Label shows only the
    /// child content.
    /// </summary>
    private RenderFragment ChildContentOrLabel => builder =>
    {
        if (ChildContent is not null)
        {
            builder.AddContent(0, ChildContent);
            return;
        }

        builder.AddContent(1, Label);
    };

    /// <summary>
    /// Example: IsActive true, Disabled false and Class "wide" give "mode-chip mode-chip-active
    /// wide". A whitespace-only Class adds nothing.
    /// </summary>
    private string CssClass
    {
        get
        {
            var active = IsActive ? " mode-chip-active" : string.Empty;
            var disabled = Disabled ? " mode-chip-disabled" : string.Empty;
            var extra = string.IsNullOrWhiteSpace(Class) ? string.Empty : $" {Class}";
            return $"mode-chip{active}{disabled}{extra}";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "button");
        __builder.AddAttribute(1, "type", "button");
        __builder.AddAttribute(2, "class", CssClass);
        // With a boolean value, the renderer writes the disabled attribute when true and leaves it
        // out when false.
        __builder.AddAttribute(3, "disabled", Disabled);
        // bool.ToString gives "True" or "False", and lowering it gives the "true" or "false"
        // tokens that aria-pressed expects.
        __builder.AddAttribute(4, "aria-pressed", IsActive.ToString().ToLowerInvariant());
        __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        __builder.AddAttribute(6, "b-nmi7ekox3s");
        __builder.AddContent(7, ChildContentOrLabel);
        __builder.CloseElement();
    }
}
