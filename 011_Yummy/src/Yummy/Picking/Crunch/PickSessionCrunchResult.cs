/*
 * Holds one crunched pick-session result: its generation time and the session, picker, block and
 * station performance stats. Static helpers build its cache keys and FusionCache entry options.
 * Every key begins with the org code and a versioned marker, then adds either a season or a work
 * date.
 */
using Yummy.Performance;

using ZiggyCreatures.Caching.Fusion;

using Yummy.App;

namespace Yummy.Picking.Crunch; 

public record PickSessionCrunchResult(DateTimeOffset GeneratedAt,
        PickSessionPerfStats SessionPerfStats,
        IEnumerable<PickerSessionPerfStats> PickerSessionPerfStats,
        IEnumerable<BlockSessionPerfStats> BlockSessionPerfStats,
        IEnumerable<StationSessionPerfStats> StationPerfStats)
    : ISessionCrunchResult {
    public static string GetKeyPrefix(string orgCode) {
        return $"{orgCode}:PSCRv1:";
    }

    public static string GetKeyPrefix(string orgCode, DateTime workDate) {
        return $"{GetKeyPrefix(orgCode)}{workDate:yyyyMMdd}";
    }

    /// <summary>
    /// Season keys skip the work date; org "AB" and season 5 give "AB:PSCRv1:season:5".
    /// </summary>
    public static string GetKey(string orgCode, int season) {
        return $"{GetKeyPrefix(orgCode)}season:{season}";
    }

    public static string GetKey(string orgCode, WorkSessionVars vars) {
        var keyPrefix = GetKeyPrefix(orgCode, vars.WorkDate);

        // With no SessionId, division, location and activity identify the entry; otherwise the
        // session id alone follows the dated prefix.
        return vars.SessionId switch {
            null => $"{keyPrefix}-{vars.DivisionCode}-{vars.LocationId}-{vars.ActivityId}",
            _ => $"{keyPrefix}-{vars.SessionId}"
        };
    }

    /// <summary>
    /// Each getter calls its factory again on every read.
    /// </summary>
    public static FusionCacheEntryOptions HistoricalCacheOptions => FusionCacheIntentOptions
        .RedisOnlyLargeHistoricalProjection();

    public static FusionCacheEntryOptions PayrunCacheOptions => FusionCacheIntentOptions
        .RecentOperationalRead();

    public static FusionCacheEntryOptions DailyCacheOptions => FusionCacheIntentOptions
        .LiveOperationalRead();

    public static FusionCacheEntryOptions SessionCacheOptions => FusionCacheIntentOptions
        .LargeHistoricalProjection();
}
