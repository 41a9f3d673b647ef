/*
 * Persistent picking store that adds date-range lookups by location ids and by station name.
 */
using Yummy.Picking;

namespace Yummy.Client.DataStore
{
	public interface IClientPickingDatastore<T>: ISeriousDatastore<T> 
	{
		Task<IEnumerable<T>> GetPickingDataByLocation(DateTime startDate, DateTime endDate, IEnumerable<int> locationIds);
		Task<IEnumerable<int>> GetPickingLocationsForStation(DateTime startDate, DateTime endDate, string stationName);
	}
}
