/*
 * Implements INorraRelModule for the farm feature. It supplies an assembly through RouteAssembly,
 * four routed screens, five FMS-dashboard tab pages and seven workspace tiles. Every definition is
 * gated by the same IsFarm predicate, which reads the NorraRelContext. All three getters are
 * iterators, so each enumeration builds fresh definition objects lazily.
 */
using System.Reflection;
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Components;
using NorraRel.Farm.Components.Picking;
using NorraRel.Farm.Pages;

namespace NorraRel.Farm.Registration;

/// <summary>
/// Lists the Farm screens, the farm pages of the FMS dashboard and the farm tiles of the
/// workspace home; all are shown for farm organisations only.
/// </summary>
public sealed class NorraRelFarmModule : INorraRelModule
{
    /// <summary>
    /// Taken from the assembly that defines FarmOverview, so it follows wherever that component
    /// lives rather than naming an assembly directly.
    /// </summary>
    public Assembly RouteAssembly => typeof(FarmOverview).Assembly;

    /// <summary>
    /// Screens split across two groups: the first two are under "Farm" and the last two under
    /// "People", with values stepping by ten from 100.
    /// </summary>
    public IEnumerable<RazorScreenDefinition> GetScreens()
    {
        yield return new RazorScreenDefinition("farm", "/farm", "Farm Overview", "Farm", "Farm", 100, typeof(FarmOverview), CanShow: IsFarm);
        yield return new RazorScreenDefinition("blocks-setup", "/farm/blocks", "Blocks Setup", "Blocks", "Farm", 110, typeof(BlocksSetup), CanShow: IsFarm);
        yield return new RazorScreenDefinition("people-groups", "/people/groups", "People Groups", "People Groups", "People", 120, typeof(PeopleGroups), CanShow: IsFarm);
        yield return new RazorScreenDefinition("employment", "/people/employment", "Employment", "Employment", "People", 130, typeof(Employment), CanShow: IsFarm);
    }

    /// <summary>
    /// The packing and picking contents have no route of their own: they are tabs of the FMS
    /// dashboard screen, after the host's Overview, Activity, Reports and AWOL tabs.
    /// </summary>
    public IEnumerable<RazorPageDefinition> GetPages()
    {
        // Production is yielded second but has the lowest value of the five, 40, while the
        // sessions tab has 50.
        yield return new RazorPageDefinition("fms-dashboard-picking-sessions", "fms-dashboard", "Picking Sessions", "Sessions", 50, typeof(PickingSessionsContent), Route: "Sessions", CanShow: IsFarm);
        yield return new RazorPageDefinition("fms-dashboard-production", "fms-dashboard", "Packing Production", "Production", 40, typeof(Production), Route: "Production", CanShow: IsFarm);
        yield return new RazorPageDefinition("fms-dashboard-picking-resources", "fms-dashboard", "Picking Resources", "Resources", 60, typeof(PickingResourcesContent), Route: "Resources", CanShow: IsFarm);
        yield return new RazorPageDefinition("fms-dashboard-picking-history", "fms-dashboard", "Picking History", "History", 70, typeof(PickingHistorySyncContent), Route: "History", CanShow: IsFarm);
        yield return new RazorPageDefinition("fms-dashboard-picking-reports", "fms-dashboard", "Picking Reports", "Picking Reports", 80, typeof(PickingHistoryReportsContent), Route: "PickingReports", CanShow: IsFarm);
    }

    /// <summary>
    /// Tiles go to "primary" or "secondary", and the numbering restarts at 100 within each.
    /// </summary>
    public IEnumerable<RazorTileDefinition> GetTiles()
    {
        yield return new RazorTileDefinition("farm-today", "workspace", "primary", 100, typeof(FarmTodayTile), CanShow: IsFarm);
        yield return new RazorTileDefinition("farm-pulse", "workspace", "primary", 110, typeof(FarmPulseTile), CanShow: IsFarm);
        // This is the only tile given a size, RazorTileSize.Wide, and it passes IsFarm by position
        // after the size instead of as a named CanShow argument.
        yield return new RazorTileDefinition("farm-people-groups", "workspace", "primary", 120, typeof(PeopleGroupsRadarTile), RazorTileSize.Wide, IsFarm);
        yield return new RazorTileDefinition("farm-labour", "workspace", "secondary", 100, typeof(FarmLabourTile), CanShow: IsFarm);
        yield return new RazorTileDefinition("farm-readiness", "workspace", "secondary", 110, typeof(FarmReadinessTile), CanShow: IsFarm);
        yield return new RazorTileDefinition("farm-planning-focus", "workspace", "secondary", 120, typeof(FarmPlanningFocusTile), CanShow: IsFarm);
        yield return new RazorTileDefinition("farm-planning-checks", "workspace", "secondary", 130, typeof(FarmPlanningChecksTile), CanShow: IsFarm);
    }

    /// <summary>
    /// Shared gate for every screen, page and tile above; it is evaluated against whichever context
    /// is passed in, not cached.
    /// </summary>
    private static bool IsFarm(NorraRelContext context) => context.IsFarmOrganisation;
}
