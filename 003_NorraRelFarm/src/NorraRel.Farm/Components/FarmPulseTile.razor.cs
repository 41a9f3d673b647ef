/*
 * Renders the Farm Pulse tile inside a DashboardTile, showing the short code of the current
 * organisation selection above fixed copy and status pills. The only live value is read from the
 * injected OrganisationSelectionState each time the tree is built. The component does not
 * subscribe to changes, so the code refreshes only when it re-renders for another reason.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Services;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>FarmPulseTile.razor</c> markup. Shows the short code of the
/// active organisation selection, falling back to <c>FARM</c> when none is selected.
/// </summary>
public class FarmPulseTile : ComponentBase {
    /// <summary>
    /// Supplied by dependency injection before the first render, so BuildRenderTree can use it
    /// without a null check.
    /// </summary>
    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Farm Contribution");
        __builder.AddComponentParameter(2, "Title", "Farm Pulse");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__b2 => {
            __b2.OpenElement(4, "div");
            __b2.AddAttribute(5, "class", "farm-metric-value");
            // When Current is null, or its ShortCode is null, the heading shows "FARM"; an empty
            // ShortCode is not replaced.
            __b2.AddContent(6, OrganisationSelection.Current?.ShortCode ?? "FARM");
            __b2.CloseElement();
            // This frame only carries whitespace between the metric and the paragraph, which keeps
            // the rendered HTML spacing the same as the surrounding markup.
            __b2.AddMarkupContent(7, "\n    ");
            __b2.AddMarkupContent(8, @"<p class=""farm-copy"">
        Farm contributes this tile into the shared workspace page without making the host own any Farm Blazor UI.
    </p>
    ");
            __b2.AddMarkupContent(9, @"<div class=""farm-pill-row""><span class=""farm-pill"">Harvest moving</span>
        <span class=""farm-pill"">Teams allocated</span>
        <span class=""farm-pill"">Pack shed ready</span></div>");
        }));
        __builder.CloseComponent();
    }
}
