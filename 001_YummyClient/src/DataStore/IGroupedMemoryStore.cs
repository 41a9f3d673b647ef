/*
 * Memory store that also returns every item sharing a group key.
 */
namespace Yummy.Client.DataStore
{
	public interface IGroupedMemoryStore<T, PK, GPK> : IMemoryStore<T, PK> where T : class where PK : IEquatable<PK>
	{
		IEnumerable<T> GetGroup(GPK groupKey);
	}
}
