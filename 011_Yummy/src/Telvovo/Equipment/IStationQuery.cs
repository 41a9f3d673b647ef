using System.Collections.Generic;
using System.Threading.Tasks;
using Telvovo.Central;

namespace Telvovo.Equipment;

/// <summary>
/// Reads stations together with their sync status.
/// </summary>
public interface IStationQuery
{
	Task<IEnumerable<StationSyncStatus>> GetStationsAsync();
}
