using Xunit;
using Yummy.Agronomy;
using Yummy.Client.Agronomy;
using Yummy.Client.Lists;
using Yummy.Client.Packing;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Client.Performance;
using Yummy.Client.Picking;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The Performance, Harvest and Production pages' 001 queries, as FarmAppService composes them,
/// against the farm API stand-in's seeded sessions and harvest: yesterday's pick session of Ana,
/// Cal and Dee, the punnet and tray packers, the cages, and the season windows split on today.
/// </summary>
public class PerformanceHarvestQueryTests
{
    static readonly DateTime Yesterday = DateTime.Today.AddDays(-1);

    [Fact]
    public async Task PickSessionOfADay_HasItsPickersWeighInsClockTimesAndStoredRecords()
    {
        await using var api = await FarmApiSession.StartAsync();
        var picking = new PickingWebQuery(api.Client);

        var session = Assert.Single((await new PickSessionWebQuery(api.Client).GetSessionsAsync(Yesterday)).Result!);
        var pickers = (await new PickSessionWebQuery(api.Client).GetSessionDataAsync(session.GetVars())).Result!.Cast<PerfPicker>().ToArray();
        Assert.Equal(["Ana Lopez", "Cal Moss", "Dee Park"], pickers.Select(p => p.EmployeeName));
        Assert.Equal(pickers.Sum(p => p.Events.Count()), (await picking.GetWeighInStatsAsync(Yesterday)).Count());
        Assert.Equal([31, 33, 34], (await picking.GetPickerTimesAsync(Yesterday)).Select(t => t.EmployeeId));

        var records = new PickRecordWebQuery(api.Client, api.Logger);
        var cal = pickers[1];
        var weighIn = cal.Events.First();
        Assert.Equal((float)weighIn.KgsPicked, (await records.GetOne(weighIn.RecordId)).Result!.NetWeight);
        var transfer = (await records.GetWorkerDayTransferPreviewAsync(session.SessionId!.Value, Yesterday, cal.EmployeeId)).Result!;
        Assert.Equal((3, 1), (transfer.PickRecords.Count, transfer.TimeRecords.Count));
        Assert.False((await records.GetOne(1)).Success);
    }

    [Fact]
    public async Task PunnetPackingSession_HasItsPackersIssuesAndTheirPreviousClosings()
    {
        await using var api = await FarmApiSession.StartAsync();
        var sessions = new PackPunnetSessionWebQuery(api.Client);
        var session = Assert.Single((await sessions.GetSessionsAsync(Yesterday)).Result!);
        var punnets = new PunnetIssueWebQuery(api.Client);

        var issues = (await punnets.GetPackingPunnetsAsync(session.GetVars())).Result!.ToArray();
        Assert.Equal([33, 34], issues.Select(i => i.EmployeeId).Distinct().Order());
        Assert.Equal(672, issues.Where(i => i.EmployeeId == 34 && i.IsIssue()).Sum(i => i.Quantity));
        var closing = Assert.Single((await punnets.GetPreviousClosingsAsync(session.GetVars())).Result!);
        Assert.Equal((34, 34, DateTime.Today.AddDays(-2)), (closing.EmployeeId, closing.Quantity, closing.WorkDate));
    }

    [Fact]
    public async Task TrayPackersWarningsAndDoubleScans_OfADay()
    {
        await using var api = await FarmApiSession.StartAsync();
        var performance = new PerformanceWebQuery(api.Client);

        var packers = Yummy.Alg.Performance.AssembleTrayPackerPerformance((await new PunnetTypeWebQuery(api.Client).GetAllAsync()).ToArray(),
            await performance.GetEmptyTrayPackersAsync(Yesterday), await performance.GetTrayPackerDetailAsync(Yesterday))!;
        Assert.Equal([("Dee Park", 3, 1), ("Ana Lopez", 2, 0)], packers.Select(p => (p.EmployeeName, Assert.Single(p.Punnets).TrayCount, p.WarningsReceived)));
        Assert.Equal(1.2, packers[1].WasteKgs);

        Assert.Equal([33, 34], (await performance.GetWarningsAsync(Yesterday)).Select(w => w.EmployeeId).Order());
        Assert.Equal(31, Assert.Single(await performance.GetWarningsAsync(new DateTime(2026, 1, 5))).EmployeeId);
        var doubleScans = await new TrayPackingWebQuery(api.Client).GetDoubleScansAsync(Yesterday, Yesterday);
        Assert.Equal([104, 104], doubleScans.Select(t => t.SequenceNumber ?? 0));
        Assert.Equal(5, (await new TrayPackingWebQuery(api.Client).GetPeriodAsync(Yesterday, Yesterday)).Result.Count());
    }

    [Fact]
    public async Task Tracking_ReadsTheCagesAndTheScansOfThePeriod()
    {
        await using var api = await FarmApiSession.StartAsync();
        var cages = new CageWebQuery(api.Client, api.Logger);

        var packet = (await cages.GetCagesAsync()).Result!;
        Assert.Equal((3, 2), (packet.Cages!.Length, packet.CageTypes!.Length));
        var scans = (await cages.GetScansAsync(Yesterday, Yesterday.AddDays(1).AddTicks(-1))).Result!;
        Assert.Equal([11, 11, 11, 12], scans.GetScans().Select(s => s.CageNumber));
        Assert.Equal(181.0m, Assert.Single(scans.Weighs!).GrossWeight);
    }

    [Fact]
    public async Task HarvestWindow_SplitsTheSeasonsFieldDaysIntoHistoryRecentAndToday()
    {
        await using var api = await FarmApiSession.StartAsync();
        var production = new ProductionWebQuery(api.Client);
        var season = YummySeason.FromDate(DateTime.Today, 7);

        var window = await production.GetHarvestSeasonWindowAsync(season);
        Assert.Empty(window.Warnings);
        Assert.Equal(season.StartDate, window.SeasonStartDate);
        Assert.Equal([-9], window.ColdHistory.Rows.Select(r => (season.GetDateFromDayNumber(r.Day) - DateTime.Today).Days));
        Assert.Equal([-5, -2, -1], window.WarmRecent.Rows.Select(r => (season.GetDateFromDayNumber(r.Day) - DateTime.Today).Days));
        Assert.Equal(131.5, Assert.Single(window.HotToday.Rows).Weight);
        Assert.Equal(3, (await production.GetHarvestSeasonWindowBandAsync(season, SeasonWindowBandKind.WarmRecent, refresh: true)).RowCount);

        // A past season is all history; its recent and today bands are empty.
        var past = await production.GetBlockUnitProductionSeasonWindowAsync(new YummySeason(new YummyYear(2025), 7));
        Assert.Equal(420.5m, past.ColdHistory.Rows.Where(r => r.WorkDate == new DateTime(2026, 1, 5) && !r.IsRubbish).Sum(r => r.Kgs));
        Assert.False(past.WarmRecent.HasRange || past.HotToday.HasRange);
        Assert.Equal([100], (await new FieldWebQuery(api.Client).GetFieldsAsync(new YummySeason(new YummyYear(2025), 7))).Select(f => f.FieldNumber));
    }

    [Fact]
    public async Task PackingSeasonWindow_HasEachPackersPunnetPackingDays()
    {
        await using var api = await FarmApiSession.StartAsync();

        var window = (await new PunnetIssueWebQuery(api.Client).GetPunnetPackingSeasonPerformanceWindowAsync(YummySeason.FromDate(DateTime.Today, 7)))!;

        var dee = window.WarmRecent.Rows.Single(r => r.WorkDate == Yesterday && r.EmployeeId == 34);
        Assert.Equal((84m, 56m, 672m, 235.2m), (dee.KgsPacked, dee.OuterCount, dee.InnerCount, dee.RawPieceAmount));
        Assert.Equal(5, window.Rows.Count());
    }
}
