/*
 * Windowed memory store that can also delete a batch of items by key.
 */
namespace Yummy.Client.DataStore
{
	public interface IRegularMemoryStore<T, PK> : ISeriousMemoryStore<T, PK>
		where T : class where PK : IEquatable<PK>
	{
		void Delete(IEnumerable<PK> deletePKs);
	}
}
