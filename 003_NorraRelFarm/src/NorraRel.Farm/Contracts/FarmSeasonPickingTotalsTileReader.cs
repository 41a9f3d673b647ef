/*
 * Finds the season picking totals tile in a dashboard snapshot and reads its payload, freshness
 * and retry delay. TryGetTile does the lookup for the other methods. TryGetPayload returns null
 * for a missing tile, a failed tile or unparseable JSON, while IsAssembling and
 * GetSuggestedRetryDelay report the tile's own state.
 */
using System.Text.Json;
using Talredex.Dashboard;
using Yummy.Dashboard;

namespace NorraRel.Farm.Contracts;

public static class FarmSeasonPickingTotalsTileReader
{
    /// <summary>
    /// Web defaults match property names case-insensitively and expect camelCase.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    public static FarmDashboardSeasonPickingTotalsPayload? TryGetPayload(FarmDashboardSnapshot snapshot)
    {
        var tile = TryGetTile(snapshot);
        if (tile is null || tile.FreshnessState == DashboardFreshnessState.Failed)
        {
            return null;
        }

        try
        {
            return tile.Payload.Deserialize<FarmDashboardSeasonPickingTotalsPayload>(JsonOptions);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static bool IsAssembling(FarmDashboardSnapshot snapshot)
    {
        var tile = TryGetTile(snapshot);
        return tile?.FreshnessState == DashboardFreshnessState.Assembling;
    }

    public static TimeSpan? GetSuggestedRetryDelay(FarmDashboardSnapshot snapshot)
    {
        return TryGetTile(snapshot)?.SuggestedRetryDelay;
    }

    public static DashboardTile? TryGetTile(FarmDashboardSnapshot snapshot)
    {
        // A null snapshot or tile list yields null. Id, type and version must all match, and the
        // first match wins.
        return snapshot?.Tiles?.FirstOrDefault(tile =>
            tile.Id == "season-picking-totals"
            && tile.Type == "season-picking-totals"
            && tile.Version == "1");
    }
}
