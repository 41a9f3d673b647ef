/*
 * Checks FullSessionQuery, which joins several per-kind session queries. A day's sessions are
 * gathered from every kind, in the order the queries were passed. A request for one session's data
 * or rates goes only to the query whose source tables hold that session's table, and a table that
 * no query serves fails. If any kind's day query fails, the whole day fails with that kind's
 * message.
 */
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Types;
using Xunit;

namespace Program.Tests;

public class FullSessionQueryTests
{
    /// <summary>
    /// A fake query for one source table. It returns the prepared sessions for any day, records
    /// each session-data request in Asked, and answers data and rate requests with empty successes.
    /// </summary>
    sealed class KindQuery(WorkSourceTable table, ResultMessage<IEnumerable<ISessionStats>?> sessions) : ISessionQuery
    {
        public List<WorkSessionVars> Asked { get; } = new();
        public WorkSourceTable[] SourceTables => [table];
        public Task<ResultMessage<IEnumerable<ISessionStats>?>> GetSessionsAsync(DateTime workDate) => Task.FromResult(sessions);
        public Task<ResultMessage<IEnumerable<IPerfWorker>?>> GetSessionDataAsync(WorkSessionVars sessionVars, bool trimEvents = false)
        {
            Asked.Add(sessionVars);
            return Task.FromResult(ResultMessage<IEnumerable<IPerfWorker>?>.Succeed([]));
        }
        public Task<ResultMessage<IEnumerable<SessionRate>?>> GetRatesAsync(WorkSessionVars sessionVars) =>
            Task.FromResult(ResultMessage<IEnumerable<SessionRate>?>.Succeed([]));
    }

    static readonly DateTime Day = new(2025, 3, 1);

    /// <summary>
    /// A successful result holding one session with the given id and table, starting seven hours
    /// into the day.
    /// </summary>
    static ResultMessage<IEnumerable<ISessionStats>?> Sessions(WorkSourceTable table, int id) =>
        ResultMessage<IEnumerable<ISessionStats>?>.Succeed([new LightSession(id, "North", Day, "ST", "Strawberries", 1, "Farm", 2, "Work",
            "farm", 3, new DateTimeOffset(Day.AddHours(7)), null, true, null, table)]);

    /// <summary>
    /// These vars differ only in their table, so any routing below can depend only on the table.
    /// </summary>
    static WorkSessionVars Vars(WorkSourceTable table) => new(7, "North", Day, "ST", 1, 2, table);

    [Fact]
    public async Task SessionsOfEveryKindComeTogetherAndWorkersComeFromTheirKindsQuery()
    {
        var pick = new KindQuery(WorkSourceTable.PickRecord, Sessions(WorkSourceTable.PickRecord, 1));
        var piece = new KindQuery(WorkSourceTable.Piecework, Sessions(WorkSourceTable.Piecework, 2));
        var full = new FullSessionQuery(pick, piece);

        var day = await full.GetSessionsAsync(Day);
        // Pick sessions come before piecework ones because the pick query was passed first.
        Assert.Equal(new int?[] { 1, 2 }, day.Result!.Select(a => a.SessionId));

        Assert.True((await full.GetSessionDataAsync(Vars(WorkSourceTable.Piecework))).Success);
        // Only the piecework query was asked, and only once.
        Assert.Single(piece.Asked);
        Assert.Empty(pick.Asked);
        // Neither query serves packing trays, so the rates request fails instead of being passed
        // to either.
        Assert.False((await full.GetRatesAsync(Vars(WorkSourceTable.PackingTray))).Success);
    }

    [Fact]
    public async Task AFailedKindFailsTheDay()
    {
        var pick = new KindQuery(WorkSourceTable.PickRecord, Sessions(WorkSourceTable.PickRecord, 1));
        var piece = new KindQuery(WorkSourceTable.Piecework, ResultMessage<IEnumerable<ISessionStats>?>.Fail("piece down"));

        var day = await new FullSessionQuery(pick, piece).GetSessionsAsync(Day);

        // The pick query succeeded, yet one failed kind fails the whole day, and its message comes
        // through unchanged.
        Assert.False(day.Success);
        Assert.Equal("piece down", day.Message);
    }
}
