/*
 * Picking queries over a date range: the location ids seen at a named station, and picking data
 * for given locations. The blocks argument is optional and null by default.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Agronomy;

namespace Yummy.Client.Picking
{
	public interface IClientPickingQuery<T>
	{
		Task<IEnumerable<int>> GetPickingLocationsForStation(DateTime startDate, DateTime finishDate, string stationName, IEnumerable<Block> blocks=null);
		Task<IEnumerable<T>> GetPickingDataByLocation(DateTime startDate, DateTime finishDate, IEnumerable<int> locationIds, IEnumerable<Block> blocks = null);
	}
}
