/*
 * Keyed in-memory collection with bulk load, add-or-update, delete by item or by key, a count and
 * an Initialized flag.
 */
namespace Yummy.Client.DataStore
{
	public interface IMemoryStore<T, PK> where T : class where PK : IEquatable<PK>
	{
		T Get(PK key);
		IEnumerable<T> GetAll();
		bool LoadAll(IEnumerable<T> allThings);
		bool Clear();
		bool Delete(T thing);
		bool Delete(PK thingId);
		bool AddOrUpdate(T thing);
		int Count { get; }
		bool Initialized { get; }
	}
}
