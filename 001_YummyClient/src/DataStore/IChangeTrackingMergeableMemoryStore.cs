/*
 * Memory store that merges change-tracking records as well as plain items.
 */
using Yummy.Sync;

namespace Yummy.Client.DataStore
{
	public interface IChangeTrackingMergeableMemoryStore<T, PK> : IMergeableMemoryStore<T, PK>
		where T : class where PK : IEquatable<PK>
	{
		void Merge(IEnumerable<ChangeTrackingRecord<T>> trackingRecord);
	}
}
