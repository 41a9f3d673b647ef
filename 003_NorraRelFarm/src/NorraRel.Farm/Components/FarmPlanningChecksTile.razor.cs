/*
 * Renders a static planning checklist of three items inside a DashboardTile, with no injected
 * services or state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>FarmPlanningChecksTile.razor</c> markup. Static checklist.
/// </summary>
public class FarmPlanningChecksTile : ComponentBase {
    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Farm Planning");
        __builder.AddComponentParameter(2, "Title", "Checks");
        // ToneClass is the only difference in the tile's parameters from the plain tiles; the
        // Readiness tile passes the same value to share the contrast styling.
        __builder.AddComponentParameter(3, "ToneClass", "dashboard-tile-contrast");
        // The checklist is one raw markup frame, so items are added or removed by editing the HTML
        // string, not through builder calls.
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__b2 => __b2.AddMarkupContent(5, @"<div class=""farm-checklist""><div class=""farm-check-item"">Weather update cleared</div>
        <div class=""farm-check-item"">Transport windows confirmed</div>
        <div class=""farm-check-item"">Supervisor handoff set</div></div>")));
        __builder.CloseComponent();
    }
}
