/*
 * Lists, for each employee data group whose catalog definition has a badge policy other than None,
 * that group's badge count inside a DashboardTile. OnInitializedAsync filters the catalog, asks
 * the badge query for those group ids in one call, and joins the results back to the definitions
 * into RadarRow entries. BuildRenderTree reads the rows and isLoading fields that this load sets,
 * so the first render shows the loading text and the list appears once the task completes and the
 * component re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components;

/// <summary>
/// C#-builder replacement for the ex-<c>PeopleGroupsRadarTile.razor</c> markup. Lists the badge counts of
/// the employee data groups that carry a badge policy.
/// </summary>
public class PeopleGroupsRadarTile : ComponentBase {
    /// <summary>
    /// Starts empty and is replaced wholesale once loading finishes; it stays empty when no group
    /// is badgeable or the query throws.
    /// </summary>
    private IReadOnlyList<RadarRow> rows = [];
    /// <summary>
    /// Starts true so the first render, which can happen before the awaited query returns, shows
    /// the loading message.
    /// </summary>
    private bool isLoading = true;

    [Inject]
    private IPeopleGroupBadgeQuery BadgeQuery { get; set; } = default!;

    [Inject]
    private IPeopleGroupCatalog Catalog { get; set; } = default!;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<DashboardTile>(0);
        __builder.AddComponentParameter(1, "Eyebrow", "People");
        __builder.AddComponentParameter(2, "Title", "Data Radar");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__b2 => {
            // Loading is checked first, so an empty rows list during loading never shows the "no
            // groups" text.
            if (isLoading) {
                __b2.AddMarkupContent(4, "<p class=\"farm-copy\" b-6hdgnxxvxo>Checking employee data groups…</p>");
            } else if (rows.Count == 0) {
                // This message also appears when every group has policy None or the badge query
                // threw, because all three cases leave rows empty.
                __b2.AddMarkupContent(5, "<p class=\"farm-copy\" b-6hdgnxxvxo>No employee data groups are registered for this host.</p>");
            } else {
                __b2.OpenElement(6, "div");
                __b2.AddAttribute(7, "class", "people-radar-rows");
                // Every element in this tile carries the same b-6hdgnxxvxo attribute, so a new
                // element needs it too to match the styles that select that attribute.
                __b2.AddAttribute(8, "b-6hdgnxxvxo");
                // Each row reuses sequence numbers 9 to 24, and rows are matched by position
                // because no key is set.
                foreach (var row in rows) {
                    __b2.OpenElement(9, "div");
                    __b2.AddAttribute(10, "class", "people-radar-row");
                    __b2.AddAttribute(11, "b-6hdgnxxvxo");
                    __b2.OpenElement(12, "span");
                    __b2.AddAttribute(13, "class", "people-radar-label");
                    __b2.AddAttribute(14, "b-6hdgnxxvxo");
                    __b2.AddContent(15, row.Title);
                    __b2.CloseElement();
                    // A non-null StatusMessage takes precedence over the count, so a row with both
                    // shows only a dash with the message as its tooltip.
                    if (row.StatusMessage is not null) {
                        __b2.OpenElement(16, "span");
                        __b2.AddAttribute(17, "class", "people-radar-unknown");
                        __b2.AddAttribute(18, "title", row.StatusMessage);
                        __b2.AddAttribute(19, "b-6hdgnxxvxo");
                        __b2.AddMarkupContent(20, "—");
                        __b2.CloseElement();
                    } else {
                        __b2.OpenElement(21, "strong");
                        // Any positive count adds is-alert; for example 3 renders
                        // "people-radar-count is-alert" and 0 renders the plain class.
                        __b2.AddAttribute(22, "class", row.Count > 0 ? "people-radar-count is-alert" : "people-radar-count");
                        __b2.AddAttribute(23, "b-6hdgnxxvxo");
                        __b2.AddContent(24, row.Count);
                        __b2.CloseElement();
                    }
                    __b2.CloseElement();
                }
                __b2.CloseElement();
                __b2.AddMarkupContent(25, "\n        ");
                __b2.AddMarkupContent(26, "<p class=\"farm-copy\" b-6hdgnxxvxo>Remediate in People &gt; Groups.</p>");
            }
        }));
        __builder.CloseComponent();
    }

    /// <inheritdoc/>
    protected override async Task OnInitializedAsync() {
        try {
            // ToList materialises the filtered definitions so they are enumerated once for the id
            // list and again to build rows in the same order.
            var badgeable = Catalog.Definitions
                .Where(d => d.BadgePolicy != PeopleGroupBadgePolicy.None)
                .ToList();
            // Returning here still runs the finally block, so loading ends with an empty list.
            if (badgeable.Count == 0) {
                return;
            }

            // One batched call covers all badgeable ids rather than one call per group.
            var badges = await BadgeQuery.GetBadgesAsync(badgeable.Select(d => d.Id).ToList());
            rows = badgeable.Select(definition => {
                // The first badge with a matching GroupId wins. If groups A and B are badgeable
                // and only A comes back with Count 3 and no message, A shows "3" as an alert and B
                // shows a dash titled "No count available."
                var badge = badges.FirstOrDefault(b => b.GroupId == definition.Id);
                return new RadarRow(
                    definition.Title,
                    badge?.Count ?? 0,
                    badge is null ? "No count available." : badge.StatusMessage);
            }).ToList();
        } catch {
            // Radar is best-effort — a failing badge query must never take the dashboard tile down.
            rows = [];
        } finally {
            // Clearing the flag in finally means a thrown query, an early return and a normal load
            // all leave the tile out of its loading state.
            isLoading = false;
        }
    }

    /// <summary>
    /// StatusMessage is null only when a badge was found and carried no message; the row then shows
    /// its Count.
    /// </summary>
    private sealed record RadarRow(string Title, int Count, string? StatusMessage);
}
