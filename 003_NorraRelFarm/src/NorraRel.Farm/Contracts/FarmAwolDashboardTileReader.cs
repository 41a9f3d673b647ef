using Talredex.Dashboard;
using Yummy.Dashboard;

namespace NorraRel.Farm.Contracts;

/// <summary>
/// Reads the AWOL summary tile on its own, as FarmSeasonPickingTotalsTileReader reads the season
/// totals tile.
/// </summary>
public static class FarmAwolDashboardTileReader
{
    public static bool IsAssembling(FarmDashboardSnapshot snapshot)
    {
        return TryGetTile(snapshot)?.FreshnessState == DashboardFreshnessState.Assembling;
    }

    private static DashboardTile? TryGetTile(FarmDashboardSnapshot snapshot)
    {
        // Id, type and version must all match; tolerates a null snapshot or tile list.
        return snapshot?.Tiles?.FirstOrDefault(tile =>
            tile.Id == FarmDashboardTileIds.Awol
            && tile.Type == FarmDashboardTileTypes.AwolSummary
            && tile.Version == "1");
    }
}
