/*
 * Supplies the dashboard host with four embedded pages under the "fms-dashboard" screen and one
 * footer tile. Each page's CanShow requires a farm organisation and asks host state whether that
 * page id is enabled. Because the lambdas capture hostState and run later for each context, a
 * change in host state is picked up without re-registering. The yield-based methods build new
 * definitions on every enumeration. Pages sort by Order: Overview 10, Activity 20, Work Reports
 * 25, AWOL 30.
 */
using System.Reflection;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Pages;
using NorraRel.Work.Pages;

namespace ZensaRix.Blazor;

/// <summary>
/// Registers the FMS-owned dashboard pages and tiles.
/// </summary>
public sealed class FmsDashboardModule : INorraRelModule
{
    private readonly FmsBlazorHostState hostState;

    public FmsDashboardModule(FmsBlazorHostState hostState)
    {
        this.hostState = hostState;
    }

    /// <summary>
    /// The assembly returned is the one that contains FmsDashboard.
    /// </summary>
    public Assembly RouteAssembly => typeof(FmsDashboard).Assembly;

    public IEnumerable<RazorPageDefinition> GetPages()
    {
        // The page id is repeated verbatim as the IsDashboardPageEnabled key, so renaming the id
        // means changing both strings. The "Embedded" parameter is handed to the component when it
        // is rendered inside the dashboard.
        yield return new RazorPageDefinition(
            Id: "fms-dashboard-overview",
            ScreenId: "fms-dashboard",
            Route: "Overview",
            Title: "Overview",
            NavLabel: "Overview",
            Order: 10,
            ComponentType: typeof(FmsHomeOverview),
            CanShow: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-overview"),
            ComponentParameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });

        yield return new RazorPageDefinition(
            Id: "fms-dashboard-host-activity",
            ScreenId: "fms-dashboard",
            Route: "Activity",
            Title: "Activity",
            NavLabel: "Activity",
            Order: 20,
            ComponentType: typeof(HostActivityContent),
            CanShow: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-host-activity"),
            ComponentParameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });

        // An Order of 25 places this page between Activity (20) and AWOL (30). Its route "Reports"
        // differs from its title.
        yield return new RazorPageDefinition(
            Id: "fms-dashboard-work-reports",
            ScreenId: "fms-dashboard",
            Route: "Reports",
            Title: "Work Reports",
            NavLabel: "Work Reports",
            Order: 25,
            ComponentType: typeof(WorkReportsContent),
            CanShow: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-work-reports"),
            ComponentParameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });

        yield return new RazorPageDefinition(
            Id: "fms-dashboard-awol",
            ScreenId: "fms-dashboard",
            Route: "AWOL",
            Title: "AWOL",
            NavLabel: "AWOL",
            Order: 30,
            ComponentType: typeof(AwolDrillIn),
            CanShow: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-awol"),
            ComponentParameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });
    }

    public IEnumerable<RazorTileDefinition> GetTiles()
    {
        // The tile is tied to the overview page by PageId and is gated on that page's enabled
        // flag. Disabling the overview therefore hides the tile too. Order 900 ranks it within the
        // footer zone.
        yield return new RazorTileDefinition(
            Id: "fms-release-notes",
            PageId: "fms-dashboard-overview",
            Zone: "footer",
            Order: 900,
            ComponentType: typeof(FmsReleaseNotesTile),
            Size: RazorTileSize.Full,
            CanShow: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-overview"));
    }
}
