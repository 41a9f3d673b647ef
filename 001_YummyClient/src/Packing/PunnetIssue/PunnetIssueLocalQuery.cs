/*
 * Answers punnet issue queries and keeps local punnet records in step with punnet events. A
 * week-based read uses the local datastore when the whole week starts after the locally kept
 * window. Otherwise it goes to the web query. Session, report, dashboard and pay run queries
 * always go to the web. Each event handler writes to the datastore first and then applies the same
 * change to the memory store. Deletion events first look up local records by period and then
 * remove them by id from both stores.
 */
using Yummy.Client.DataStore;
using Yummy.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Client.Packing.PunnetIssue;

public class PunnetIssueLocalQuery(PackingPunnetDatastore datastore, PunnetIssueWebQuery webQuery, PackingPunnetMemStore memstore)
    : SeriousLocalQuery<PackingPunnet, Guid>(datastore, memstore),
        IPunnetIssueQuery,
        IAsyncMessageConsumer<PunnetBalanceOpenedEvent>,
        IAsyncMessageConsumer<PunnetBalanceClosedEvent>,
        IAsyncMessageConsumer<PunnetsIssuedEvent>,
        IAsyncMessageConsumer<PunnetPackerDeletedEvent>,
        IAsyncMessageConsumer<PissuePunnetErasedEvent>,
        IAsyncMessageConsumer<BalancesRolledOverEvent>
{
    /// <summary>
    /// Kept as the concrete store type so that punnet-specific calls such as GetLatestQuantityAsync
    /// and the employee-filtered GetPeriodAsync can be made.
    /// </summary>
    private readonly PackingPunnetDatastore fullDatastore = datastore;
    private readonly PackingPunnetMemStore? fullMemstore = memstore;
    private readonly PunnetIssueWebQuery webQuery = webQuery;

    public Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPackingPunnetsAsync(WorkSessionVars sessionVars)
    {
        return webQuery.GetPackingPunnetsAsync(sessionVars);
    }

    public Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPreviousClosingsAsync(WorkSessionVars sessionVars)
    {
        return webQuery.GetPreviousClosingsAsync(sessionVars);
    }

    public Task<ResultMessage<IEnumerable<PackingPunnet>>> GetDuplicatesAsync(WorkSessionVars sessionVars)
    {
        return webQuery.GetDuplicatesAsync(sessionVars);
    }

    public async Task<IEnumerable<PackingPunnet>> GetClosingsAsync(YummyWeek week)
    {
        // Awaited before the branch is chosen, so it runs even when the web path is taken.
        await initMemstore();

        DateTimeOffset start = week.Date;
        // The range runs from this week's start date to the next week's start date.
        DateTimeOffset end = week.GetNextWeek().Date;
        IEnumerable<PackingPunnet> result;

        // The comparison is strict: a week starting exactly at KeepLocalWindowStart is read from
        // the web, because local data may not cover it fully.
        if (KeepLocalWindowStart < start)
        {
            // The local period holds every record kind, so it is filtered down to closings; the
            // web closings endpoint returns only closings already.
            result = (await fullDatastore.GetPeriodAsync(start, end)).Where(
                candidate => candidate.IsClosing()
            );
        }
        else
        {
            result = await webQuery.GetClosingsAsync(week);
        }

        return result;
    }

    public Task<int?> GetLatestQuantityAsync(int punnetTypeId)
    {
        return fullDatastore.GetLatestQuantityAsync(punnetTypeId);
    }

    public Task<IEnumerable<object>> GetPackedVsSoldAsync(YummyWeek week)
    {
        return webQuery.GetPackedVsSoldAsync(week);
    }

    public Task<IEnumerable<PackerTotal>> GetPackerTotalsAsync(DateTime start, DateTime end)
    {
        return webQuery.GetPackerTotalsAsync(start, end);
    }

    public Task<IEnumerable<PunnetPackingDashboardRow>> GetPunnetPackingDashboardAsync(PunnetPackingDashboardRequest request)
    {
        return webQuery.GetPunnetPackingDashboardAsync(request);
    }

    public Task<IEnumerable<PunnetPackingDashboardDetailRow>> GetPunnetPackingDashboardDetailAsync(PunnetPackingDashboardRequest request)
    {
        return webQuery.GetPunnetPackingDashboardDetailAsync(request);
    }

    public Task<IEnumerable<PunnetPackingSeasonPerformanceDay>> GetPunnetPackingSeasonPerformanceAsync(PunnetPackingSeasonPerformanceRequest request)
    {
        return webQuery.GetPunnetPackingSeasonPerformanceAsync(request);
    }

    public Task<PunnetPackingSeasonPerformanceWindowRead> GetPunnetPackingSeasonPerformanceWindowAsync(YummySeason season)
    {
        return webQuery.GetPunnetPackingSeasonPerformanceWindowAsync(season);
    }

    /// <summary>
    /// Uses the same local-or-web split as GetClosingsAsync, but with no filter and without
    /// awaiting initMemstore first.
    /// </summary>
    public async Task<IEnumerable<PackingPunnet>> GetPackingPunnetsAsync(YummyWeek week)
    {
        DateTimeOffset start = week.Date;
        DateTimeOffset end = week.GetNextWeek().Date;
        IEnumerable<PackingPunnet> result;

        if (KeepLocalWindowStart < start)
        {
            result = await fullDatastore.GetPeriodAsync(start, end);
        }
        else
        {
            result = await webQuery.GetPackingPunnetsAsync(week);
        }

        return result;
    }

    public Task<PayRunState> GetPayRunStateAsync(YummyWeek week)
    {
        return webQuery.GetPayRunStateAsync(week);
    }

    public async Task ConsumeAsync(IEnvelope<PunnetsIssuedEvent> envelope)
    {
        // From yields a collection, which InsertManyAsync and AddOrUpdate both take; if the insert
        // throws, the memory store is left unchanged.
        var thingToInsert = PackingPunnet.From(envelope);

        await fullDatastore.InsertManyAsync(thingToInsert);
        fullMemstore.AddOrUpdate(thingToInsert);
    }

    public async Task ConsumeAsync(IEnvelope<PunnetBalanceOpenedEvent> envelope)
    {
        var thingToInsert = PackingPunnet.From(envelope);
        await fullDatastore.InsertManyAsync(thingToInsert);
        fullMemstore.AddOrUpdate(thingToInsert);
    }

    public async Task ConsumeAsync(IEnvelope<PunnetBalanceClosedEvent> envelope)
    {
        var thingToInsert = PackingPunnet.From(envelope);
        await fullDatastore.InsertManyAsync(thingToInsert);
        fullMemstore.AddOrUpdate(thingToInsert);
    }

    public async Task ConsumeAsync(IEnvelope<PunnetPackerDeletedEvent> envelope)
    {
        var msg = envelope.TBody;
        // Selects every locally held record for this employee in the seven days from WeekStart;
        // records outside the local window are not touched here.
        IEnumerable<PackingPunnet> localRecords = await fullDatastore.GetPeriodAsync(
            msg.WeekStart,
            msg.WeekStart.AddDays(7),
            msg.EmployeeId
        );
        // The ids are gathered once so that the same set is deleted from both the datastore and
        // the memory store.
        Guid[] guids = localRecords.Select(record => record.PackingPunnetId).ToArray();
        await fullDatastore.DeleteAsync(guids);
        fullMemstore.Delete(guids);
    }

    public async Task ConsumeAsync(IEnvelope<PissuePunnetErasedEvent> envelope)
    {
        var msg = envelope.TBody;

        // A null employee means all packers; the one-day span from PackDate is then narrowed to
        // the erased punnet type.
        var dbRecords = (await fullDatastore.GetPeriodAsync(msg.PackDate, msg.PackDate.AddDays(1), null)).Where(
            candidate => candidate.PunnetTypeId == msg.PunnetTypeId
        );

        var dels = new List<Guid>();

        // With a target type, balances of the erased type are deleted and issues are moved to the
        // target type. Without one, only balances are deleted and issues stay as they are.
        if (msg.TargetPunnetTypeId != null)
        {
            dels.AddRange((from dbRecord in dbRecords where dbRecord.IsBalance select dbRecord.PackingPunnetId));

            var issues = dbRecords.Where(dbRecord => dbRecord.IsIssue()).ToList();

            foreach (PackingPunnet db in issues)
            {
                // The cast is safe because the enclosing branch checked that TargetPunnetTypeId is
                // not null.
                db.SwitchPunnetType((int)msg.TargetPunnetTypeId);
            }

            // The re-typed issues keep their ids, so they are merged rather than inserted.
            await fullDatastore.MergeAsync(issues);
            fullMemstore.Merge(issues);
        }
        else
        {
            dels.AddRange((from dbRecord in dbRecords where dbRecord.IsBalance select dbRecord.PackingPunnetId));
        }

        // dels may be empty when the day has no balances of this type.
        await fullDatastore.DeleteAsync(dels);
        fullMemstore.Delete(dels);
    }

    public async Task ConsumeAsync(IEnvelope<BalancesRolledOverEvent> envelope)
    {
    }
}
