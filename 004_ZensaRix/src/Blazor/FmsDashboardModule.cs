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
    /// <summary>
    /// Each visibility rule reads the host state when it is evaluated, so enabling or disabling
    /// pages takes effect without registering them again.
    /// </summary>
    private readonly FmsBlazorHostState hostState;

    public FmsDashboardModule(FmsBlazorHostState hostState)
    {
        this.hostState = hostState;
    }

    /// <summary>
    /// The routes for the pages below are looked up in the assembly that holds FmsDashboard.
    /// </summary>
    public Assembly RouteAssembly => typeof(FmsDashboard).Assembly;

    /// <summary>
    /// All pages share the "fms-dashboard" group and are ordered by their order value: 10, 20, 25,
    /// 30. Each page is shown only for farm organisations whose page id is enabled.
    /// </summary>
    public IEnumerable<RazorPageDefinition> GetPages()
    {
        // Every page receives Embedded = true, so it renders inside the dashboard frame.
        yield return new RazorPageDefinition(
            id: "fms-dashboard-overview",
            groupId: "fms-dashboard",
            route: "Overview",
            title: "Overview",
            order: 10,
            pageType: typeof(FmsHomeOverview),
            visibilityRule: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-overview"),
            parameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });

        yield return new RazorPageDefinition(
            id: "fms-dashboard-host-activity",
            groupId: "fms-dashboard",
            route: "Activity",
            title: "Activity",
            order: 20,
            pageType: typeof(HostActivityContent),
            visibilityRule: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-host-activity"),
            parameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });

        yield return new RazorPageDefinition(
            id: "fms-dashboard-work-reports",
            groupId: "fms-dashboard",
            route: "Reports",
            title: "Work Reports",
            order: 25,
            pageType: typeof(WorkReportsContent),
            visibilityRule: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-work-reports"),
            parameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });

        yield return new RazorPageDefinition(
            id: "fms-dashboard-awol",
            groupId: "fms-dashboard",
            route: "AWOL",
            title: "AWOL",
            order: 30,
            pageType: typeof(AwolDrillIn),
            visibilityRule: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-awol"),
            parameters: new Dictionary<string, object?>
            {
                ["Embedded"] = true
            });
    }

    public IEnumerable<RazorTileDefinition> GetTiles()
    {
        // This tile follows the Overview page's visibility, so it disappears whenever that page is
        // hidden. Order 900 keeps it last in the footer.
        yield return new RazorTileDefinition(
            id: "fms-release-notes",
            pageId: "fms-dashboard-overview",
            section: "footer",
            order: 900,
            componentType: typeof(FmsReleaseNotesTile),
            size: RazorTileSize.Full,
            visibilityRule: context => context.IsFarmOrganisation && hostState.IsDashboardPageEnabled("fms-dashboard-overview"));
    }
}
