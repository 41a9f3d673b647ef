/*
 * Renders a fixed labour snapshot tile for the Farm page by wrapping one block of static markup in
 * a DashboardTile. Nothing is injected or loaded, so the picking, packing and maintenance figures
 * change only when the markup is edited.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>FarmLabourTile.razor</c> markup. Static labour counts.
/// </summary>
public class FarmLabourTile : ComponentBase {
    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Farm Page");
        __builder.AddComponentParameter(2, "Title", "Labour Snapshot");
        // The whole grid is a single markup frame, which Blazor inserts as raw HTML and does not
        // diff inside, so any figure that needs binding must become separate element and content
        // calls.
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__b2 => __b2.AddMarkupContent(4, @"<div class=""farm-labour-grid""><div><div class=""farm-stat-label"">Picking</div>
            <div class=""farm-stat-value"">38</div></div>
        <div><div class=""farm-stat-label"">Packing</div>
            <div class=""farm-stat-value"">16</div></div>
        <div><div class=""farm-stat-label"">Maintenance</div>
            <div class=""farm-stat-value"">5</div></div></div>")));
        __builder.CloseComponent();
    }
}
