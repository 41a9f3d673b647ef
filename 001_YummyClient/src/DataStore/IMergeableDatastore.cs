/*
 * Persistent stores that merge incoming items and save a sync version with its time; the
 * change-tracking variant also merges change-tracking records.
 */
using Yummy.Sync;

namespace Yummy.Client.DataStore
{
    public interface IChangeTrackingMergeableDatastore<T>: IMergeableDatastore<T>
	{
		Task<bool> MergeAsync(IEnumerable<ChangeTrackingRecord<T>> trackingRecord);
    }

  
  public interface IMergeableDatastore<T>:IBasicDatastore<T>
  {
    Task<long?> GetSyncVersionAsync();
    Task SetSyncVersionAsync(DateTimeOffset time, long version);
    Task<bool> MergeAsync(IEnumerable<T> things);
  }

  

}
