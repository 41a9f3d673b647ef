using System;
using System.Threading.Tasks;

namespace Yummy.App;

/// <summary>
/// Cache policy for local timeframe caches that retain data from GetBeginning() up to KeepPeriod ago.
/// </summary>
public interface ICacheDbTimeframe
{
    /// <summary>
    /// Clear all cached rows and marker tables.
    /// </summary>
    Task ClearAllAsync();

    /// <summary>
    /// Clear cached rows older than the supplied timestamp.
    /// </summary>
    Task ClearOldAsync(DateTime olderThan);

    /// <summary>
    /// Determine the beginning of the cached timeframe (the oldest date this cache wants data for).
    /// </summary>
    Task<DateTime?> GetBeginning();

    /// <summary>
    /// Determine how long this cache wants to store data; older rows are cleaned up.
    /// </summary>
    TimeSpan? KeepPeriod { get; }
}
