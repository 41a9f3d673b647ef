/*
 * Renders a dashboard tile for the currently selected organisation. It shows the organisation's
 * name as the headline and its code and database type on the line below, or a prompt to choose one
 * when none is selected. OrganisationSelection.Current is read at render time, and the tile
 * subscribes to no change events.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using NorraRel.Services;

namespace NorraRel.Dashboard.Components;

public class SelectedOrganisationTile : ComponentBase
{
    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "Shared Tile");
        __builder.AddComponentParameter(2, "Title", "Selected Organisation");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "metric-value");
            // Falls back to "None selected" when Current is null. The paragraph below repeats the
            // null test on its own.
            __builder2.AddContent(6, OrganisationSelection.Current?.Name ?? "None selected");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(7, "\n    ");
            __builder2.OpenElement(8, "p");
            __builder2.AddAttribute(9, "class", "metric-copy");
            // Current is read again into a local, so the null check and the two property reads
            // below all use one value.
            var organisation = OrganisationSelection.Current;
            if (organisation is null)
            {
                __builder2.AddMarkupContent(10, "<span>Choose an organisation to unlock module-specific pages and dashboard tiles.</span>");
            }
            else
            {
                __builder2.OpenElement(11, "span");
                __builder2.AddContent(12, organisation.Code);
                __builder2.AddMarkupContent(13, " · ");
                __builder2.AddContent(14, organisation.DbType);
                __builder2.CloseElement();
            }

            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
