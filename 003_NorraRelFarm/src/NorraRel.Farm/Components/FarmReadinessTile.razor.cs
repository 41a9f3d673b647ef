/*
 * Renders a static readiness checklist of three items in a contrast-styled DashboardTile, with no
 * injected services or state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>FarmReadinessTile.razor</c> markup. Static checklist.
/// </summary>
public class FarmReadinessTile : ComponentBase {
    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Farm Page");
        __builder.AddComponentParameter(2, "Title", "Readiness");
        // The same ToneClass as the planning checks tile, so both checklists share the contrast
        // look.
        __builder.AddComponentParameter(3, "ToneClass", "dashboard-tile-contrast");
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__b2 => __b2.AddMarkupContent(5, @"<div class=""farm-checklist""><div class=""farm-check-item"">Morning standup recorded</div>
        <div class=""farm-check-item"">Crew allocation checked</div>
        <div class=""farm-check-item"">Payroll exceptions reviewed</div></div>")));
        __builder.CloseComponent();
    }
}
