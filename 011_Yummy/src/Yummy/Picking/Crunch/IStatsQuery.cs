/*
 * Contracts that return a worker's picker session performance stats, with or without a date range.
 */
using Yummy.Types;

namespace Yummy.Picking.Crunch
{
  public interface IPickStatsQuery
  {
    Task<PickerSessionPerfStats> GetPickerStats(long workerId);
  }

  public interface IWorkerStatsQuery
  {
    Task<PickerSessionPerfStats> GetPickingStats(long workerId, DateTime startDate, DateTime endDate);

  }
}
