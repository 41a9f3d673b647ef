using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Client.Performance;

/// <summary>
/// Reads the sessions of one kind of work from the farm API ("performance/{kind}/..."): the
/// sessions of a work date, then a session's workers with their performance, and its rates. The
/// session is sent as its WorkSessionVars, since a session not yet stored has no id.
/// </summary>
public abstract class SessionWebQuery<TSession, TWorker> : ISessionQuery
    where TSession : ISessionStats
    where TWorker : IPerfWorker
{
    private readonly YummyWebApiClient apiClient;
    private readonly string kind;

    protected SessionWebQuery(YummyWebApiClient apiClient, string kind, params WorkSourceTable[] sourceTables)
    {
        this.apiClient = apiClient;
        this.kind = kind;
        this.SourceTables = sourceTables;
    }

    public WorkSourceTable[] SourceTables { get; }

    public async Task<ResultMessage<IEnumerable<ISessionStats>?>> GetSessionsAsync(DateTime workDate)
    {
        var result = await apiClient.GetResultMessageAsync<List<TSession>>($"performance/{kind}/sessions/{workDate:yyyy-MM-dd}");
        return result.Success
            ? ResultMessage<IEnumerable<ISessionStats>?>.Succeed(result.Result.Cast<ISessionStats>().ToList(), result.Message)
            : ResultMessage<IEnumerable<ISessionStats>?>.Fail(result.Message);
    }

    /// <summary>
    /// trimEvents asks the API to leave out each worker's events.
    /// </summary>
    public async Task<ResultMessage<IEnumerable<IPerfWorker>?>> GetSessionDataAsync(WorkSessionVars sessionVars, bool trimEvents = false)
    {
        var result = await apiClient.PostAsync<WorkSessionVars, List<TWorker>>($"performance/{kind}/session/workers?trimEvents={trimEvents.ToString().ToLowerInvariant()}", sessionVars);
        return result.Success
            ? ResultMessage<IEnumerable<IPerfWorker>?>.Succeed(result.Result?.Cast<IPerfWorker>().ToList() ?? [], result.Message)
            : ResultMessage<IEnumerable<IPerfWorker>?>.Fail(result.Message);
    }

    public async Task<ResultMessage<IEnumerable<SessionRate>?>> GetRatesAsync(WorkSessionVars sessionVars)
    {
        var result = await apiClient.PostAsync<WorkSessionVars, List<SessionRate>>($"performance/{kind}/session/rates", sessionVars);
        return result.Success
            ? ResultMessage<IEnumerable<SessionRate>?>.Succeed(result.Result ?? [], result.Message)
            : ResultMessage<IEnumerable<SessionRate>?>.Fail(result.Message);
    }
}

/// <summary>
/// Picking sessions, from pick records and team picks.
/// </summary>
public class PickSessionWebQuery(YummyWebApiClient apiClient)
    : SessionWebQuery<Yummy.Picking.PickSession, Yummy.Picking.PerfPicker>(apiClient, "pick", WorkSourceTable.PickRecord, WorkSourceTable.TeamPick);

/// <summary>
/// Punnet packing sessions.
/// </summary>
public class PackPunnetSessionWebQuery(YummyWebApiClient apiClient)
    : SessionWebQuery<PackSession, PerfPacker>(apiClient, "packpunnet", WorkSourceTable.PackingPunnet);

/// <summary>
/// Tray packing sessions.
/// </summary>
public class PackTraySessionWebQuery(YummyWebApiClient apiClient)
    : SessionWebQuery<PackSession, PerfPacker>(apiClient, "packtray", WorkSourceTable.PackingTray);

/// <summary>
/// Piece work sessions.
/// </summary>
public class PieceSessionWebQuery(YummyWebApiClient apiClient)
    : SessionWebQuery<WorkSession, PerfWorker>(apiClient, "piece", WorkSourceTable.Piecework);

/// <summary>
/// Hourly (timesheet) sessions.
/// </summary>
public class HourlySessionWebQuery(YummyWebApiClient apiClient)
    : SessionWebQuery<WorkSession, PerfWorker>(apiClient, "hourly", WorkSourceTable.Timesheet);

/// <summary>
/// The light sessions of every kind of work over a date range.
/// </summary>
public class LightSessionWebQuery(YummyWebApiClient apiClient) : ILightSessionQuery
{
    public async Task<ResultMessage<IEnumerable<LightSession>>> GetSessionsAsync(DateTime startDate, DateTime endDate)
    {
        var result = await apiClient.GetResultMessageAsync<List<LightSession>>($"performance/sessions/light/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
        return result.Success
            ? ResultMessage<IEnumerable<LightSession>>.Succeed(result.Result, result.Message)
            : ResultMessage<IEnumerable<LightSession>>.Fail(result.Message);
    }
}
