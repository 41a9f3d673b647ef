/*
 * Query contracts a syncer can pull from: whole sets, change-tracked records after a version,
 * records after a sequence id or within a time frame, and modified or deleted keys since a time.
 * Each pull wraps its data in a ResultMessage.
 */
using Yummy.Types;

namespace Yummy.Sync
{

  public interface IBasicSyncQuery<T>
  {
    Task<ResultMessage<IEnumerable<T>>> PullAllAsync();
  }

  public interface ISimpleSyncQuery<T>
  {
    Task<ResultMessage<IEnumerable<T>>> PullAllAsync();
  }

  public interface IServerGeneratedId
  {
    /// <summary>
    /// Looks up the int id for a creation guid.
    /// </summary>
    Task<int> GetAutoIdAsync(Guid creationGuid);
  }

  public interface IChangeTrackingQuery<T>
  {
    Task<ResultMessage<IEnumerable<ChangeTrackingRecord<T>>>> PullAllAsync();
    Task<ResultMessage<IEnumerable<ChangeTrackingRecord<T>>>> PullChangesAsync(long version);
    Task<ResultMessage<ChangeTrackingStatus>> GetChangeTrackingStatus();
  }

  public interface ISequenceQuery<T> : ITimeframeQuery<T>
  {
    /// <summary>
    /// since is optional and nullable, and a DateTime here, while PullSinceAsync takes a
    /// DateTimeOffset.
    /// </summary>
    Task<ResultMessage<IEnumerable<T>>> PullAfterAsync(int afterSequenceId, DateTime? since = null);
  }

  public interface ITimeframeQuery<T>
  {
    Task<ResultMessage<IEnumerable<T>>> PullSinceAsync(DateTimeOffset since);

    Task<ResultMessage<IEnumerable<T>>> GetPeriodAsync(DateTime start, DateTime end);
  }

  /// <summary>
  /// Starts at 1, so a zero value matches neither operation.
  /// </summary>
  public enum SyncChangeOperation
  {
    Upsert = 1,
    Delete = 2,
  }


  /// <summary>
  /// T must be a reference type and PK must implement IEquatable, so keys from GetDeletedAsync can
  /// be compared by value.
  /// </summary>
  public interface IRegularQuery<T, PK> : ITimeframeQuery<T> where T : class where PK : IEquatable<PK>
  {
    Task<ResultMessage<IEnumerable<T>>> PullChangesAsync(DateTimeOffset sinceModifiedTime, DateTimeOffset windowStart);

    Task<ResultMessage<IEnumerable<PK>>> GetDeletedAsync(DateTimeOffset since);
  }
}
