/*
 * Memory store that merges a batch of incoming items into its contents.
 */
namespace Yummy.Client.DataStore
{
	public interface IMergeableMemoryStore<T, PK> : IMemoryStore<T, PK>
		where T : class where PK : IEquatable<PK>
	{
		void Merge(IEnumerable<T> incoming);
	}
}
