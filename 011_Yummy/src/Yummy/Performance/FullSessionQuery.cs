using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Performance;

/// <summary>
/// The sessions of every kind of work at once: a work date's sessions are those of all the given
/// queries together, and a session's workers and rates are read from the query whose source tables
/// hold the session's table.
/// </summary>
public class FullSessionQuery(params ISessionQuery[] queries) : ISessionQuery
{
    public WorkSourceTable[] SourceTables => queries.SelectMany(q => q.SourceTables).Distinct().ToArray();

    /// <summary>
    /// Fails when any of the queries fails, with that query's message.
    /// </summary>
    public async Task<ResultMessage<IEnumerable<ISessionStats>?>> GetSessionsAsync(DateTime workDate)
    {
        var results = await Task.WhenAll(queries.Select(q => q.GetSessionsAsync(workDate)));
        var failed = results.FirstOrDefault(r => !r.Success);
        if (failed is not null)
        {
            return ResultMessage<IEnumerable<ISessionStats>?>.Fail(failed.Message);
        }
        return ResultMessage<IEnumerable<ISessionStats>?>.Succeed(results.SelectMany(r => r.Result ?? []).ToList());
    }

    public Task<ResultMessage<IEnumerable<IPerfWorker>?>> GetSessionDataAsync(WorkSessionVars sessionVars, bool trimEvents = false)
    {
        var query = QueryOf(sessionVars.Table);
        return query is null
            ? Task.FromResult(ResultMessage<IEnumerable<IPerfWorker>?>.Fail(NoQueryMessage(sessionVars.Table)))
            : query.GetSessionDataAsync(sessionVars, trimEvents);
    }

    public Task<ResultMessage<IEnumerable<SessionRate>?>> GetRatesAsync(WorkSessionVars sessionVars)
    {
        var query = QueryOf(sessionVars.Table);
        return query is null
            ? Task.FromResult(ResultMessage<IEnumerable<SessionRate>?>.Fail(NoQueryMessage(sessionVars.Table)))
            : query.GetRatesAsync(sessionVars);
    }

    private ISessionQuery? QueryOf(WorkSourceTable table) => queries.FirstOrDefault(q => q.SourceTables.Contains(table));

    private static string NoQueryMessage(WorkSourceTable table) => $"No session query reads {table} sessions";
}
