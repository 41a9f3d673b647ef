/*
 * Lists station sync status records, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Central;

namespace Yummy.Equipment;

public interface IStationQuery
{
	Task<IEnumerable<StationSyncStatus>> GetStationsAsync();
}
