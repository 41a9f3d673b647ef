/*
 * Declares session reads that each return a ResultMessage holding a nullable sequence: stats per
 * work date, and worker data and rates per session vars. Worker data takes an optional trimEvents
 * flag that defaults to false.
 */
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Performance;

public interface ISessionQuery
{
    Task<ResultMessage<IEnumerable<ISessionStats>?>> GetSessionsAsync(DateTime workDate);
    
    Task<ResultMessage<IEnumerable<IPerfWorker>?>> GetSessionDataAsync(WorkSessionVars sessionVars, bool trimEvents = false);

    Task<ResultMessage<IEnumerable<SessionRate>?>> GetRatesAsync(WorkSessionVars sessionVars);

    WorkSourceTable[] SourceTables { get; }
}
