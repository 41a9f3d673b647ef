namespace NorraRel.Farm.Contracts;

/// <summary>
/// A lightweight summary of the local picking history cache.
/// </summary>
public sealed record PickingHistoryCacheStatus(bool IsAvailable,
    string StatusMessage,
    DateOnly StartDate,
    DateOnly EndDate,
    int TotalSessions,
    int CachedSessions,
    int CachedPerfSessions,
    int FailedSessions,
    DateTimeOffset? LastSyncedAt,
    bool IsSyncRunning = false)
{
    /// <summary>
    /// Clamped at zero so a cache holding more sessions than the current total never reports a
    /// negative gap.
    /// </summary>
    public int MissingSessions => Math.Max(0, TotalSessions - CachedSessions);
    /// <summary>
    /// Counts cached sessions still lacking performance data; for example, 40 cached with 35 perf
    /// gives 5.
    /// </summary>
    public int MissingPerfSessions => Math.Max(0, CachedSessions - CachedPerfSessions);
}

/// <summary>
/// Controls which picking sessions the cache import should include.
/// </summary>
public sealed record PickingHistorySyncOptions(bool IncludeYesterday = true,
    bool IncludeToday = false,
    bool ForceRefresh = false,
    bool IncludePerfSessions = false,
    bool RebuildExistingPerfSessions = false,
    bool RedownloadPerfPickerValues = false);
