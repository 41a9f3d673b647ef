/*
 * Sync contracts: a typed syncer with its current change-tracking version, full and incremental
 * pulls, retention and validity checks; a syncer that can pull fresh changes; and a freshness
 * flag.
 */
using Yummy.Types;

namespace Yummy.Sync
{
  public interface IProperSyncer<T>
  {
    long CurrentVersion { get; }
    Task<ResultMessage<IEnumerable<ChangeTrackingRecord<T>>>> PullAllAsync();
    Task<ResultMessage<IEnumerable<ChangeTrackingRecord<T>>>> PullChangesAsync(long version);

    Task<ResultMessage<TimeSpan>> GetRetentionTimeAsync();

    Task<ResultMessage<long>> GetMinimumValidVersion();
    Task<ResultMessage<ChangeTrackingStatus>> GetChangeTrackingStatus();
  }

  public interface IFreshSyncSlave : ISyncSlave
  {
    Task<ResultMessage<SyncFreshnessResult>> PullFreshChanges();
  }

  /// <summary>
  /// Values start at 1, so a default of 0 matches no member.
  /// </summary>
  public enum SyncResponseFreshness
  {
    Normal = 1,
    Fresh = 2,
  }
}
