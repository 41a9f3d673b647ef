/*
 * Renders the Today On Farm tile, pairing a fixed crew count with a sentence that depends on the
 * current organisation selection read from the injected OrganisationSelectionState. With no
 * selection it shows a prompt to pick one; otherwise it names the selected organisation. The
 * selection is read only while the tree is built, so the tile reflects a change only after a
 * re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Services;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>FarmTodayTile.razor</c> markup. Branches on
/// <c>OrganisationSelection.Current</c>.
/// </summary>
public class FarmTodayTile : ComponentBase {
    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Farm Page");
        __builder.AddComponentParameter(2, "Title", "Today On Farm");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__b2 => {
            __b2.AddMarkupContent(4, @"<div class=""farm-metric-value"">4 live crews</div>
    ");
            __b2.OpenElement(5, "p");
            __b2.AddAttribute(6, "class", "farm-copy");
            // Both branches sit inside the same p element; the null branch uses a single markup
            // frame while the other builds the span from parts so the name can be inserted as
            // text.
            if (OrganisationSelection.Current is null) {
                __b2.AddMarkupContent(7, "<span>Select a Farm organisation to connect these tiles to live implementation-specific queries later.</span>");
            } else {
                __b2.OpenElement(8, "span");
                // AddContent writes the name as text rather than HTML, so markup characters in an
                // organisation name appear literally.
                __b2.AddContent(9, OrganisationSelection.Current.Name);
                __b2.AddContent(10, " is running a mixed day across picking, shed intake, and payroll review.");
                __b2.CloseElement();
            }
            __b2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
