using NorraRel.Farm.Contracts;
using Xunit;
using Yummy.App;
using Yummy.Client;
using Yummy.Central;
using Yummy.Client.Agronomy;
using Yummy.Client.Central;
using Yummy.Client.DataStore;
using Yummy.Client.Lists;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Client.Payroll;
using Yummy.Payroll;
using Yummy.Client.Performance;
using Yummy.Client.Sync;
using Yummy.Client.Work;
using Yummy.Types;
using Yummy.Work;

namespace Program.Tests;

/// <summary>
/// The Work and Setup screens' 001 queries as FarmAppService composes them, against the farm API
/// stand-in: timesheets, piece work, work details, live pay items, punnet issue (the local store
/// that the packing punnet syncer fills) and the setup lists.
/// </summary>
public class WorkAreaTests
{
    static WorkLocalQuery Work(FarmApiSession api) =>
        new(new SimpleLocalQuery<TimesheetActivity, int>(new ActivitiesDatastore(api.DbPath, api.Logger), new ActivitiesMemoryStore()),
            new TimesheetDatastore(api.DbPath, api.Logger, TimeSpan.FromDays(28)), new TimesheetWebQuery(api.Client));

    [Fact]
    public async Task Timesheets_AreListedFilteredDeletedAndMatchedAcrossMidnight()
    {
        await using var api = await FarmApiSession.StartAsync();
        var work = Work(api);
        var (yesterday, today) = (DateTime.Today.AddDays(-1), DateTime.Today);

        Assert.Equal([8001, 8002, 8005], (await work.GetTimesheetAsync(yesterday, today, null, null)).Select(t => t.TimesheetRecordId).Order());
        Assert.Equal([8001, 8005], (await work.GetTimesheetAsync(yesterday, today, 31, null)).Select(t => t.TimesheetRecordId).Order());
        Assert.Equal(8002, Assert.Single(await work.GetTimesheetAsync(yesterday, today, null, 1, "field")).TimesheetRecordId);
        Assert.Equal(8006, Assert.Single(await work.GetTimesheetDeletedAsync(new DateTime(2026, 1, 1), new DateTime(2026, 2, 1))).TimesheetRecordId);
        Assert.Equal([1, 2], await new LocationWebQuery(api.Client).GetActiveAsync(today.AddDays(-30), today.AddDays(1)));
        await new CommandWebClient(api.Client).ExecuteAsync(CommandRecord.FromEnvelope(new SetLunchTimeCommand(Guid.NewGuid(), 0.75f, [8001]).Envelop("BERRY1", "grower@farm.test", "office")));
        Assert.Equal(0.75f, (await work.GetTimesheetAsync(yesterday, today, 31, null)).First().LunchTime);

        // Ana's night shift left open at 22:00 meets her open record at 02:30 within eight hours, not two.
        Assert.Equal([8004, 8005], (await work.GetPossibleMidnightClockOffMatchesAsync(today.AddDays(-2), 8)).Select(t => t.TimesheetRecordId));
        Assert.Empty(await work.GetPossibleMidnightClockOffMatchesAsync(today.AddDays(-2), 2));
    }

    [Fact]
    public async Task PieceworkWeek_ListsItsBatches_AndAnAddedBatchReadsBack()
    {
        await using var api = await FarmApiSession.StartAsync();
        var work = Work(api);

        var week = (await work.GetCustomPiecemealBatchesForWeekAsync(new DateTime(2026, 1, 5))).ToArray();
        Assert.Equal(["Netting", "Pruning rows 1-12"], week.Select(b => b.Description).Order());
        Assert.Equal([31, 34], (await work.GetCustomPiecemealBatchAsync(week.Single(b => b.IsApproved).BatchId)).Records.Select(r => r.EmployeeId));

        var batch = new PieceworkBatch(Guid.NewGuid(), "Weeding", new DateTime(2026, 1, 8), "row", 3m, 0m, 2, true, DateTimeOffset.Now, DateTimeOffset.Now, "grower@farm.test", "office", DateTimeOffset.Now,
            [new CustomPieceworkRecord(0, Guid.Empty, null, 31, "Rows 1-3", 3m, null)], 1);
        var sent = await new CommandWebClient(api.Client).ExecuteAsync(CommandRecord.FromEnvelope(new AddPiecemealBatchCommand(Guid.NewGuid(), batch).Envelop("BERRY1", "grower@farm.test", "office")));
        Assert.True(sent.Success, sent.Message);
        Assert.Equal("Rows 1-3", Assert.Single((await work.GetCustomPiecemealBatchAsync(batch.BatchId)).Records).Description);
        Assert.Equal(3, (await work.GetCustomPiecemealBatchesForWeekAsync(new DateTime(2026, 1, 5))).Count());
    }

    [Fact]
    public async Task WorkDetailsAndLivePayItems_AreThePeriodsAndCollapseAsAsked()
    {
        await using var api = await FarmApiSession.StartAsync();
        var week = YummyWeek.FromDate(new DateTime(2026, 1, 5));
        var piece = new PieceWorkSource(api.Client);

        Assert.Equal([31, 34, 33], (await piece.GetWorkDetail(week)).Select(d => d.EmployeeId));
        var collapsed = Assert.Single(await piece.GetWorkDetail(week, collapsePeriod: true, collapseEmployeeId: true, collapseRate: true));
        Assert.Equal((19m, 0), (collapsed.Hours, collapsed.EmployeeId));
        Assert.Equal([("row", 12m, (decimal?)null), ("bay", 4m, null)], collapsed.Units.Select(u => (u.UnitName, u.Quantity, u.Rate)));

        var payItems = new PayItemLiveWebQuery(api.Client);
        Assert.Equal(5, (await payItems.GetPayItemsAsync(week.StartDate, week.EndDate)).Count());
        Assert.Equal([41.8m, 48.0m], (await payItems.GetPayItemsAsync(week.StartDate, week.EndDate, 8)).Select(p => p.Amount));
    }

    [Fact]
    public async Task PunnetIssue_ReadsRecentWeeksFromTheStoreThatItsSyncerFills_AndOlderWeeksFromTheServer()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (store, memory, web) = (new PackingPunnetDatastore(api.DbPath, api.Logger, TimeSpan.FromDays(28)), new PackingPunnetMemStore(TimeSpan.FromDays(28)), new PunnetIssueWebQuery(api.Client));
        var punnets = new PunnetIssueLocalQuery(store, web, memory);
        var syncer = new PackingPunnetSyncSlave(store, memory, api.Client, web, api.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), TimeSpan.FromDays(28), "Packing punnets");
        // The seeded movements of the last days: nine a day ago, nine two days ago, one three and five five days ago.
        var current = YummyWeek.FromDate(DateTime.Today.AddDays(-1));
        var expected = new[] { (-1, 9), (-2, 9), (-3, 1), (-5, 5) }.Where(d => DateTime.Today.AddDays(d.Item1) >= current.Date).Sum(d => d.Item2);

        Assert.Empty(await punnets.GetPackingPunnetsAsync(current));
        foreach (var round in new[] { syncer.PullAll, syncer.PullChanges })
        {
            var result = await round();
            Assert.True(result.Success, result.Message);
            Assert.Equal(expected, (await punnets.GetPackingPunnetsAsync(current)).Count());
        }

        var old = YummyWeek.FromDate(new DateTime(2026, 1, 5));
        Assert.Equal(9, (await punnets.GetPackingPunnetsAsync(old)).Count());
        // The week's pay run state; a week with none is unknown.
        Assert.Equal((PayRunState.Finalised, PayRunState.Unknown), (await punnets.GetPayRunStateAsync(old), await punnets.GetPayRunStateAsync(YummyWeek.FromDate(new DateTime(2026, 3, 2)))));
        // Ana: 12 opening + 660 issued - 22 closing; Dee: 24 + 444 - 34. 1000 sold.
        dynamic row = Assert.Single(await punnets.GetPackedVsSoldAsync(old));
        Assert.Equal((1084L, 1000L), (Convert.ToInt64(row.Packed), Convert.ToInt64(row.Sold)));
        Assert.Equal([(31, 650), (34, 434)], (await punnets.GetPackerTotalsAsync(old.StartDate, old.EndDate)).Select(t => (t.EmployeeId, Assert.Single(t.PunnetPackTotals).Count)));
    }

    [Fact]
    public async Task SetupLists_AreTheFarmsOwn()
    {
        await using var api = await FarmApiSession.StartAsync();
        var hill = new YummyWebApiClient(new Uri(api.StandIns.ApiBase, "farm/HILL2/"), api.Logger, new PrePostFailMediator("HILL2", "grower@farm.test", "office", api.Logger), api.Tokens);

        // Each type's rate in effect today: not the one starting in 2099.
        Assert.Equal(0.35m, Assert.Single((await new PunnetTypeWebQuery(api.Client).GetBaseRatesAsync()).Result).Rate);
        Assert.Equal(["Coastal Runners", "Tablelands Nursery"], (await new RunnerGrowersWebQuery(api.Client).GetAllAsync()).Select(g => g.Description));
        Assert.Equal("Hill Propagation", Assert.Single(await new RunnerGrowersWebQuery(hill).GetAllAsync()).Description);
        Assert.Equal(3, (await new PerformanceWebQuery(api.Client).GetWarningTypesAsync()).Count());

        // Moving the North 2 / North 1 boundary to mid June would take block 100's January records, but the blocks are in different fields.
        var preview = (await new BlockBoundaryAdjustmentWebQuery(api.Client, api.Logger).GetPreviewAsync(101, 100, new DateTime(2025, 6, 15))).Result;
        Assert.Equal((100, 101, 1, 1), (preview.SourceBlockId, preview.DestinationBlockId, preview.PickRecordCount, preview.PieceRecordCount));
        Assert.False(preview.CanApply);
        Assert.False((await new BlockBoundaryAdjustmentWebQuery(api.Client, api.Logger).GetPreviewAsync(101, 999, new DateTime(2025, 6, 15))).Success);
    }

    [Fact]
    public async Task BlocksSetup_APlannedPeriodAndAMovedBoundaryShowInTheBlockReads()
    {
        await using var api = await FarmApiSession.StartAsync();
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        var host = new ZensaRix.Blazor.FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        host.SetFarm(new FarmAppSettings(org, null!, null!, "office", "", null!, null!, "", api.Logger, null!, null!), api.Client, null!, null!, null!, null!, null!, null!, stream, null!, null!, null!, null!, null!, null!, null);
        var (blocks, since, next) = (new BlockWebQuery(api.Client, api.Logger), DateTimeOffset.Now, new DateOnly(2027, 1, 1));
        async Task<(int, DateTime, DateTime?)[]> Changed() => (await blocks.PullChangesAsync(since, since.AddYears(-5))).Result!.Select(b => (b.BlockId, b.EffectiveDate, b.ExpiryDate)).OrderBy(b => b.BlockId).ToArray();

        // North 1 ends where next year's North 1 starts, with its plant count; then that boundary moves a month earlier, once.
        var plan = new BlocksSetupPlanRequest(new(2025, 1, 1), null, next, null, [new(100, 100, new("North 1 next", 1, Guid.NewGuid(), null, null, null, null))]);
        Assert.True((await new ZensaRix.Blazor.FmsBlocksSetupPeriodPlanner(host, api.Logger).ApplyAsync(plan)).Success);
        Assert.Equal([(100, new DateTime(2025, 1, 1), new DateTime(2027, 1, 1)), (102, new DateTime(2027, 1, 1), null)], await Changed());

        var adjuster = new ZensaRix.Blazor.FmsBlocksSetupBoundaryAdjuster(host, api.Logger);
        var move = new BlocksSetupBoundaryRequest(100, 102, next, next.AddMonths(-1));
        Assert.True((await adjuster.PreviewAsync(move))!.CanApply);
        Assert.True((await adjuster.ApplyAsync(move)).Success);
        Assert.False((await adjuster.ApplyAsync(move)).Success);
        Assert.Equal([(100, new DateTime(2025, 1, 1), new DateTime(2026, 12, 1)), (102, new DateTime(2026, 12, 1), null)], await Changed());
    }
}
