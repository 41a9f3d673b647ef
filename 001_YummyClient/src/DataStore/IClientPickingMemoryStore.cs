/*
 * In-memory counterpart of the picking datastore; its date-range lookups by location or by station
 * also take the blocks to use.
 */
using Yummy.Agronomy;

namespace Yummy.Client.DataStore
{
	public interface IClientPickingMemoryStore<T, PK> : ISeriousMemoryStore<T, PK>
		where T : class where PK : IEquatable<PK>
	{
		IEnumerable<T> GetPickingDataByLocation(DateTime startDate, DateTime endDate, IEnumerable<int> locationIds, IEnumerable<Block> blocks);
		IEnumerable<int> GetPickingLocationsForStation(DateTime startDate, DateTime endDate, string stationName, IEnumerable<Block> blocks);
	}
}
