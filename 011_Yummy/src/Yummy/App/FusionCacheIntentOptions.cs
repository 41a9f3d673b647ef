/*
 * Builds FusionCache entry options for named read intents, each a preset of five timings passed to
 * one shared builder. Each preset sets how long an entry lives in memory and in the distributed
 * cache. It also sets how long a stale copy may still be served when a refresh fails, and how long
 * the loader may run before an existing stale copy is returned instead. Some presets choose their
 * timings by how far a date lies from today, so recent data expires quickly and old data stays
 * cached for days. Each call returns a new options object, so callers may adjust it, as the
 * distributed-only variant does.
 */
using ZiggyCreatures.Caching.Fusion;

namespace Yummy.App;

public static class FusionCacheIntentOptions
{
    public static FusionCacheEntryOptions IntegrationBasicList()
    {
        return Create(TimeSpan.FromMinutes(5),
                      TimeSpan.FromMinutes(5),
                      TimeSpan.FromMinutes(15),
                      TimeSpan.FromHours(1),
                      TimeSpan.FromSeconds(3));
    }

    /// <summary>
    /// The 100 ms soft timeout means that, when a stale copy exists, a slow loader is passed over
    /// almost at once in favour of that copy.
    /// </summary>
    public static FusionCacheEntryOptions InteractiveApiRead()
    {
        return Create(TimeSpan.FromMinutes(1),
                      TimeSpan.FromMinutes(5),
                      TimeSpan.FromMinutes(5),
                      TimeSpan.FromHours(2),
                      TimeSpan.FromMilliseconds(100));
    }

    /// <summary>
    /// The shortest fixed memory life here is 30 seconds, while the distributed copy lasts 5
    /// minutes and may serve as a fallback for up to 30 minutes.
    /// </summary>
    public static FusionCacheEntryOptions LiveOperationalRead()
    {
        return Create(TimeSpan.FromSeconds(30),
                      TimeSpan.FromMinutes(5),
                      TimeSpan.FromMinutes(2),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromSeconds(3));
    }

    public static FusionCacheEntryOptions RecentOperationalRead()
    {
        return Create(TimeSpan.FromMinutes(2),
                      TimeSpan.FromHours(8),
                      TimeSpan.FromMinutes(10),
                      TimeSpan.FromHours(24),
                      TimeSpan.FromSeconds(3));
    }

    public static FusionCacheEntryOptions HistoricalAggregateRead()
    {
        return Create(TimeSpan.FromMinutes(5),
                      TimeSpan.FromDays(14),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromDays(120),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions HarvestSeasonAssembledRead()
    {
        return Create(TimeSpan.FromMinutes(5),
                      TimeSpan.FromDays(30),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromDays(180),
                      TimeSpan.FromMilliseconds(100));
    }

    /// <summary>
    /// The distributed duration and the distributed fail-safe limit are both 365 days, so a
    /// distributed entry is not served stale beyond its normal year.
    /// </summary>
    public static FusionCacheEntryOptions HarvestColdWeekRead()
    {
        return Create(TimeSpan.FromMinutes(5),
                      TimeSpan.FromDays(365),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromDays(365),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions HarvestDiagnosticRead()
    {
        return Create(TimeSpan.FromMinutes(2),
                      TimeSpan.FromMinutes(15),
                      TimeSpan.FromMinutes(5),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromSeconds(3));
    }

    public static FusionCacheEntryOptions DashboardSnapshot()
    {
        return Create(TimeSpan.FromSeconds(45),
                      TimeSpan.FromMinutes(5),
                      TimeSpan.FromMinutes(2),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions HostActivitySnapshot()
    {
        return Create(TimeSpan.FromMinutes(2),
                      TimeSpan.FromDays(2),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromDays(7),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions HostActivityRefreshState()
    {
        return Create(TimeSpan.FromSeconds(15),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromMinutes(1),
                      TimeSpan.FromHours(2),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions AwolSuppressionPreferences()
    {
        return Create(TimeSpan.FromMinutes(2),
                      TimeSpan.FromHours(12),
                      TimeSpan.FromMinutes(10),
                      TimeSpan.FromDays(7),
                      TimeSpan.FromMilliseconds(100));
    }

    /// <summary>
    /// There are three tiers, measured against the local DateTime.Today. A date equal to today gets
    /// 45 seconds in memory and 2 minutes distributed. A date no more than 7 days back gets 5 and
    /// 10 minutes, and a future date also lands in this tier because it passes the &gt;= check.
    /// Older dates get 10 minutes and 7 days. For example, a date exactly 7 days back is still in
    /// the middle tier, while 8 days back falls to the last.
    /// </summary>
    public static FusionCacheEntryOptions AwolDailyFacts(DateOnly workDate)
    {
        DateOnly today = DateOnly.FromDateTime(DateTime.Today);
        if (workDate == today)
        {
            return Create(TimeSpan.FromSeconds(45),
                          TimeSpan.FromMinutes(2),
                          TimeSpan.FromMinutes(2),
                          TimeSpan.FromMinutes(30),
                          TimeSpan.FromSeconds(3));
        }

        if (workDate >= today.AddDays(-7))
        {
            return Create(TimeSpan.FromMinutes(5),
                          TimeSpan.FromMinutes(10),
                          TimeSpan.FromMinutes(15),
                          TimeSpan.FromHours(2),
                          TimeSpan.FromSeconds(3));
        }

        return Create(TimeSpan.FromMinutes(10),
                      TimeSpan.FromDays(7),
                      TimeSpan.FromHours(2),
                      TimeSpan.FromDays(30),
                      TimeSpan.FromMilliseconds(100));
    }

    /// <summary>
    /// This shares the daily-facts tiers, so changing AwolDailyFacts also changes the timings for
    /// summaries.
    /// </summary>
    public static FusionCacheEntryOptions AwolSummary(DateOnly workDate)
    {
        return AwolDailyFacts(workDate);
    }

    /// <summary>
    /// workDate is not read. Every tile gets today's daily-facts timings, but with a 100 ms soft
    /// timeout instead of 3 seconds.
    /// </summary>
    public static FusionCacheEntryOptions AwolTile(DateOnly workDate)
    {
        return Create(TimeSpan.FromSeconds(45),
                      TimeSpan.FromMinutes(2),
                      TimeSpan.FromMinutes(2),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions ShortSessionRead()
    {
        return Create(TimeSpan.FromSeconds(20),
                      TimeSpan.FromMinutes(2),
                      TimeSpan.FromMinutes(1),
                      TimeSpan.FromMinutes(15),
                      TimeSpan.FromSeconds(3));
    }

    public static FusionCacheEntryOptions LargeHistoricalProjection()
    {
        return Create(TimeSpan.FromMinutes(2),
                      TimeSpan.FromDays(60),
                      TimeSpan.FromMinutes(10),
                      TimeSpan.FromDays(120),
                      TimeSpan.FromMilliseconds(100));
    }

    public static FusionCacheEntryOptions RedisOnlyLargeHistoricalProjection()
    {
        var options = LargeHistoricalProjection();
        // This keeps the same timings as LargeHistoricalProjection, but entries skip the in-memory
        // layer and live only in the distributed cache.
        options.SetSkipMemoryCache(true);
        return options;
    }

    /// <summary>
    /// A period ending today or later gets the shortest timings, 30 seconds in memory. One that
    /// ended within the last 14 days gets 1 minute in memory and 5 minutes distributed. Older
    /// periods get 5 minutes in memory and 1 day distributed. All three tiers share a 15-second
    /// soft timeout.
    /// </summary>
    public static FusionCacheEntryOptions WorkReportArtifact(DateOnly periodEnd)
    {
        DateOnly today = DateOnly.FromDateTime(DateTime.Today);
        if (periodEnd >= today)
        {
            return Create(TimeSpan.FromSeconds(30),
                          TimeSpan.FromMinutes(2),
                          TimeSpan.FromMinutes(2),
                          TimeSpan.FromMinutes(15),
                          TimeSpan.FromSeconds(15));
        }

        if (periodEnd >= today.AddDays(-14))
        {
            return Create(TimeSpan.FromMinutes(1),
                          TimeSpan.FromMinutes(5),
                          TimeSpan.FromMinutes(5),
                          TimeSpan.FromHours(2),
                          TimeSpan.FromSeconds(15));
        }

        return Create(TimeSpan.FromMinutes(5),
                      TimeSpan.FromDays(1),
                      TimeSpan.FromMinutes(30),
                      TimeSpan.FromDays(14),
                      TimeSpan.FromSeconds(15));
    }

    /// <summary>
    /// The arguments map in order to memory duration, distributed duration, memory fail-safe
    /// maximum, distributed fail-safe maximum and factory soft timeout. Every preset shares these
    /// settings: fail-safe on with a 30-second throttle, a 5-minute factory hard timeout,
    /// distributed-cache soft and hard timeouts of 1 and 2 seconds, and background distributed
    /// operations. For example, InteractiveApiRead keeps an entry 1 minute in memory but 5 minutes
    /// in the distributed cache.
    /// </summary>
    private static FusionCacheEntryOptions Create(
        TimeSpan memoryDuration,
        TimeSpan distributedDuration,
        TimeSpan memoryFailSafeMaxDuration,
        TimeSpan distributedFailSafeMaxDuration,
        TimeSpan factorySoftTimeout)
    {
        return new FusionCacheEntryOptions
        {
            Duration = memoryDuration,
            DistributedCacheDuration = distributedDuration,
            IsFailSafeEnabled = true,
            FailSafeMaxDuration = memoryFailSafeMaxDuration,
            DistributedCacheFailSafeMaxDuration = distributedFailSafeMaxDuration,
            FailSafeThrottleDuration = TimeSpan.FromSeconds(30),
            FactorySoftTimeout = factorySoftTimeout,
            FactoryHardTimeout = TimeSpan.FromMinutes(5),
            DistributedCacheSoftTimeout = TimeSpan.FromSeconds(1),
            DistributedCacheHardTimeout = TimeSpan.FromSeconds(2),
            AllowBackgroundDistributedCacheOperations = true
        };
    }
}
