/*
 * Async persistent store for one item type, with bulk insert, clear, single-item update and
 * removal, and a stored last-sync time.
 */
using Yummy.Types;

namespace Yummy.Client.DataStore
{
	public interface IBasicDatastore<T> 
	{
		Task<IEnumerable<T>> GetAllAsync();
		Task<bool> InsertManyAsync(IEnumerable<T> things);
		Task<bool> ClearAsync();
		Task<bool> RemoveAsync(T thing);
		Task<bool> UpdateAsync(T thing);
		Task<DateTimeOffset?> GetSyncTimeAsync();
		Task SetSyncTimeAsync(DateTimeOffset time);
		Task<ResultMessage> ClearSyncInfo();

	}
}
