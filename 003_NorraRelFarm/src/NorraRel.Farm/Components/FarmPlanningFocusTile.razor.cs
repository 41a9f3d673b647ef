/*
 * Renders a planning focus tile whose time window and guidance text are fixed strings inside a
 * DashboardTile, with no data source behind them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>FarmPlanningFocusTile.razor</c> markup. Hardcoded demo window.
/// </summary>
public class FarmPlanningFocusTile : ComponentBase {
    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Farm Planning");
        __builder.AddComponentParameter(2, "Title", "Focus Window");
        // The child content emits two sibling markup frames, 4 and 5; their sequence numbers must
        // stay distinct and in this order for the renderer to diff them correctly.
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__b2 => {
            __b2.AddMarkupContent(4, @"<div class=""farm-metric-value"">08:00 - 12:00</div>
    ");
            __b2.AddMarkupContent(5, @"<p class=""farm-copy"">
        Keep shed intake smooth while preserving enough picking pace to avoid midday bunching.
    </p>");
        }));
        __builder.CloseComponent();
    }
}
