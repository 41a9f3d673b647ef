/*
 * Integration tests for the Performance, Harvest and Production client queries, each run against
 * its own farm API session. The read tests load yesterday's pick and punnet sessions, tray
 * packing, cage scans and season windows, and compare them with fixed values. The write tests send
 * commands through a Mediator whose consumers CentralMessageConfig registers with a command web
 * client, then reload the same session or records to see the change. The final test builds the
 * full main stream instead: an event store on the session's database, and a Service Bus syncer
 * that carries events to the server when SyncAllNow runs.
 */
using Azure.Messaging.ServiceBus;
using Talredex.Client.Azure;
using Xunit;
using Yummy.Agronomy;
using Yummy.Client;
using Yummy.Client.Central;
using Yummy.Client.EventStore;
using Yummy.Client.Agronomy;
using Yummy.Client.Lists;
using Yummy.Client.Packing;
using Yummy.Client.Packing.PunnetIssue;
using Yummy.Client.Performance;
using Yummy.Client.Picking;
using Yummy.List;
using Yummy.Packing;
using Yummy.Packing.PunnetIssue;
using Yummy.Packing.TrayPacking;
using Yummy.Payroll;
using Yummy.Payroll.Sessions;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;
using Yummy.Work;

namespace Program.Tests;

/// <summary>
/// The Performance, Harvest and Production pages' 001 queries, as FarmAppService composes them,
/// against the farm API stand-in's seeded sessions and harvest: yesterday's pick session of Ana,
/// Cal and Dee, the punnet and tray packers, the cages, and the season windows split on today.
/// </summary>
public class PerformanceHarvestQueryTests
{
    /// <summary>
    /// Read once, so the session lookups and time offsets in these tests all work from the same
    /// day.
    /// </summary>
    static readonly DateTime Yesterday = DateTime.Today.AddDays(-1);

    /// <summary>The farm's message stream with its command client, as FarmAppService registers it.</summary>
    static Mediator Stream(FarmApiSession api)
    {
        // Commands sent on this mediator reach the server through the command web client that the
        // consumers are registered with.
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        return stream;
    }

    /// <summary>
    /// Takes the send task itself, so the callers below can wrap stream.SendAsync directly. Uses
    /// the result's message as the assertion text on failure.
    /// </summary>
    static async Task Sent(Task<ResultMessage> send)
    {
        var sent = await send;
        Assert.True(sent.Success, sent.Message);
    }

    [Fact]
    public async Task PickSessionOfADay_HasItsPickersWeighInsClockTimesAndStoredRecords()
    {
        await using var api = await FarmApiSession.StartAsync();
        var picking = new PickingWebQuery(api.Client);

        var session = Assert.Single((await new PickSessionWebQuery(api.Client).GetSessionsAsync(Yesterday)).Result!);
        // The session data is cast to PerfPicker so that each picker's weigh-in events and times
        // can be read.
        var pickers = (await new PickSessionWebQuery(api.Client).GetSessionDataAsync(session.GetVars())).Result!.Cast<PerfPicker>().ToArray();
        Assert.Equal(["Ana Lopez", "Cal Moss", "Dee Park"], pickers.Select(p => p.EmployeeName));
        // The day's weigh-in stats hold one row for each weigh-in event across all pickers.
        Assert.Equal(pickers.Sum(p => p.Events.Count()), (await picking.GetWeighInStatsAsync(Yesterday)).Count());
        Assert.Equal([31, 33, 34], (await picking.GetPickerTimesAsync(Yesterday)).Select(t => t.EmployeeId));

        var records = new PickRecordWebQuery(api.Client, api.Logger);
        // The second picker in name order, employee 33.
        var cal = pickers[1];
        var weighIn = cal.Events.First();
        // The record's net weight is a float, so the weigh-in's kilograms are cast to float before
        // they are compared.
        Assert.Equal((float)weighIn.KgsPicked, (await records.GetOne(weighIn.RecordId)).Result!.NetWeight);
        var transfer = (await records.GetWorkerDayTransferPreviewAsync(session.SessionId!.Value, Yesterday, cal.EmployeeId)).Result!;
        // Employee 33's day would move three pick records and one time record.
        Assert.Equal((3, 1), (transfer.PickRecords.Count, transfer.TimeRecords.Count));
        // No pick record has id 1, so GetOne reports a failure instead of returning a null result.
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
        // The two packers are de-duplicated and sorted, because each packer has several issue
        // rows.
        Assert.Equal([33, 34], issues.Select(i => i.EmployeeId).Distinct().Order());
        // Only issue rows count toward the 672, not openings or closings.
        Assert.Equal(672, issues.Where(i => i.EmployeeId == 34 && i.IsIssue()).Sum(i => i.Quantity));
        var closing = Assert.Single((await punnets.GetPreviousClosingsAsync(session.GetVars())).Result!);
        // The previous closing belongs to employee 34, with a quantity of 34 punnets, two days
        // ago.
        Assert.Equal((34, 34, DateTime.Today.AddDays(-2)), (closing.EmployeeId, closing.Quantity, closing.WorkDate));
    }

    [Fact]
    public async Task TrayPackersWarningsAndDoubleScans_OfADay()
    {
        await using var api = await FarmApiSession.StartAsync();
        var performance = new PerformanceWebQuery(api.Client);

        // The tray packer rows are put together client-side from the punnet types, the packers
        // with empty trays and the day's tray detail.
        var packers = Yummy.Alg.Performance.AssembleTrayPackerPerformance((await new PunnetTypeWebQuery(api.Client).GetAllAsync()).ToArray(),
            await performance.GetEmptyTrayPackersAsync(Yesterday), await performance.GetTrayPackerDetailAsync(Yesterday))!;
        // Each packer has exactly one punnet line, with a tray count, and the count of warnings
        // each packer received.
        Assert.Equal([("Dee Park", 3, 1), ("Ana Lopez", 2, 0)], packers.Select(p => (p.EmployeeName, Assert.Single(p.Punnets).TrayCount, p.WarningsReceived)));
        // The second packer in the assembled order has 1.2 kg of waste.
        Assert.Equal(1.2, packers[1].WasteKgs);

        Assert.Equal([33, 34], (await performance.GetWarningsAsync(Yesterday)).Select(w => w.EmployeeId).Order());
        // Warnings are read by date, so 5 January 2026 has its own single warning, for employee
        // 31.
        Assert.Equal(31, Assert.Single(await performance.GetWarningsAsync(new DateTime(2026, 1, 5))).EmployeeId);
        var doubleScans = await new TrayPackingWebQuery(api.Client).GetDoubleScansAsync(Yesterday, Yesterday);
        // Both double scans carry sequence number 104. A null number would show as 0.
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
        // The end is one tick before midnight, so the range covers all of yesterday and nothing
        // after.
        var scans = (await cages.GetScansAsync(Yesterday, Yesterday.AddDays(1).AddTicks(-1))).Result!;
        // GetScans flattens the packet into scan rows: three for cage 11 and one for cage 12.
        Assert.Equal([11, 11, 11, 12], scans.GetScans().Select(s => s.CageNumber));
        // Yesterday has a single weighing, at 181.0 gross.
        Assert.Equal(181.0m, Assert.Single(scans.Weighs!).GrossWeight);
    }

    [Fact]
    public async Task HarvestWindow_SplitsTheSeasonsFieldDaysIntoHistoryRecentAndToday()
    {
        await using var api = await FarmApiSession.StartAsync();
        var production = new ProductionWebQuery(api.Client);
        // The season holding today; the 7 is passed as given.
        var season = YummySeason.FromDate(DateTime.Today, 7);

        var window = await production.GetHarvestSeasonWindowAsync(season);
        Assert.Empty(window.Warnings);
        Assert.Equal(season.StartDate, window.SeasonStartDate);
        // Each row's day number is turned back into a date and then into days from today. The
        // history band holds only the day nine days ago.
        Assert.Equal([-9], window.ColdHistory.Rows.Select(r => (season.GetDateFromDayNumber(r.Day) - DateTime.Today).Days));
        // The recent band holds the days five, two and one days back.
        Assert.Equal([-5, -2, -1], window.WarmRecent.Rows.Select(r => (season.GetDateFromDayNumber(r.Day) - DateTime.Today).Days));
        Assert.Equal(131.5, Assert.Single(window.HotToday.Rows).Weight);
        // Refreshing just the recent band returns the same three rows that the whole window held.
        Assert.Equal(3, (await production.GetHarvestSeasonWindowBandAsync(season, SeasonWindowBandKind.WarmRecent, refresh: true)).RowCount);

        // A past season is all history; its recent and today bands are empty.
        var past = await production.GetBlockUnitProductionSeasonWindowAsync(new YummySeason(new YummyYear(2025), 7));
        // The past season's history holds 420.5 kg picked on 5 January 2026, not counting rubbish
        // rows.
        Assert.Equal(420.5m, past.ColdHistory.Rows.Where(r => r.WorkDate == new DateTime(2026, 1, 5) && !r.IsRubbish).Sum(r => r.Kgs));
        // HasRange is false for both the recent and today bands, which is how an empty band is
        // told from a band with no rows.
        Assert.False(past.WarmRecent.HasRange || past.HotToday.HasRange);
        Assert.Equal([100], (await new FieldWebQuery(api.Client).GetFieldsAsync(new YummySeason(new YummyYear(2025), 7))).Select(f => f.FieldNumber));
    }

    [Fact]
    public async Task PackingSeasonWindow_HasEachPackersPunnetPackingDays()
    {
        await using var api = await FarmApiSession.StartAsync();

        var window = (await new PunnetIssueWebQuery(api.Client).GetPunnetPackingSeasonPerformanceWindowAsync(YummySeason.FromDate(DateTime.Today, 7)))!;

        // Employee 34's row for yesterday is in the recent band.
        var dee = window.WarmRecent.Rows.Single(r => r.WorkDate == Yesterday && r.EmployeeId == 34);
        // The 672 inners match the quantity issued to employee 34 in the punnet session test, and
        // they come to 56 outers of 12 each.
        Assert.Equal((84m, 56m, 672m, 235.2m), (dee.KgsPacked, dee.OuterCount, dee.InnerCount, dee.RawPieceAmount));
        // The five rows count every band together.
        Assert.Equal(5, window.Rows.Count());
    }

    [Fact]
    public async Task SessionTimesLunchFlagsRatesAndLocation_ReadBackWhenTheSessionReloads()
    {
        await using var api = await FarmApiSession.StartAsync();
        var stream = Stream(api);
        var pick = new PickSessionWebQuery(api.Client);
        // The session's vars are taken once and reused to reload the session after the commands.
        var vars = Assert.Single((await pick.GetSessionsAsync(Yesterday)).Result!).GetVars();

        // The whole session starts at 6:30 with 45 minutes' lunch; then Ana finishes at 14:00, Cal takes an hour's lunch and Dee is paid hourly.
        await Sent(stream.SendAsync(new SnapSessionOnCommand(Guid.NewGuid(), 9103, Yesterday.AddHours(6.5))));
        await Sent(stream.SendAsync(new SetSessionLunchCommand(Guid.NewGuid(), 9103, 0.75f)));
        await Sent(stream.SendAsync(new SnapOffCommand(Guid.NewGuid(), Yesterday.AddHours(14), [1018])));
        await Sent(stream.SendAsync(new SetLunchTimeCommand(Guid.NewGuid(), 1f, [1022])));
        // Setting the piecework flag to false for timesheet 1025 is what marks that worker as paid
        // hourly.
        await Sent(stream.SendAsync(new FlipTimesheetPieceworkFlagCommand(Guid.NewGuid(), false, [1025])));
        await Sent(stream.SendAsync(new SetSessionRatesCommand(Guid.NewGuid(), 9103, [new UnitPayRate("Bucket", 9.99m, 0)], "grower@farm.test", DateTimeOffset.Now, "wet")));
        await Sent(stream.SendAsync(new FixPieceSessionLocationCommand(Guid.NewGuid(), 9402, 2)));

        Assert.Equal(Yesterday.AddHours(6.5), Assert.Single((await pick.GetSessionsAsync(Yesterday)).Result!).StartTime.DateTime);
        var workers = (await pick.GetSessionDataAsync(vars)).Result!.ToArray();
        // The first worker's hours follow from the session start and the finish time: 14:00 − 6:30
        // = 7.5 hours, less the 0.75 lunch = 6.75.
        Assert.Equal([(6.75, false), (7, false), (5.75, true)], workers.Select(w => (w.HoursWorked, w.IsPaidHourly)));
        var rate = Assert.Single((await pick.GetRatesAsync(vars)).Result!);
        // The rate reads back as 9.99. The base rate reads 2.0, not the 0 that was passed in.
        Assert.Equal((9.99m, 2.0m), (rate.Rate, rate.BaseRate));
        // Piece session 9402 is the one two days ago, and its location now reads by name.
        Assert.Equal("Packing shed", Assert.Single((await new PieceSessionWebQuery(api.Client).GetSessionsAsync(DateTime.Today.AddDays(-2))).Result!).LocationName);
        // An unknown session id makes the lunch command fail instead of doing nothing.
        Assert.False((await stream.SendAsync(new SetSessionLunchCommand(Guid.NewGuid(), 9999, 0.5f))).Success);
    }

    [Fact]
    public async Task PickRecordEditsAndADayTransfer_ReadBackInTheSessionAndItsRecords()
    {
        await using var api = await FarmApiSession.StartAsync();
        var stream = Stream(api);
        var (pick, records) = (new PickSessionWebQuery(api.Client), new PickRecordWebQuery(api.Client, api.Logger));
        var vars = Assert.Single((await pick.GetSessionsAsync(Yesterday)).Result!).GetVars();
        // Commands address pick records by guid, so each guid is read from its numeric id before
        // the change.
        async Task<Guid> GuidOf(int id) => (await records.GetOne(id)).Result!.PickRecordGuid;

        // Ana's first weigh-in goes, her second weighs 50 kg in another container and her third was Dee's; then Cal's day was Dee's too.
        await Sent(stream.SendAsync(new ClientDeletePickRecordCommand(Guid.NewGuid(), await GuidOf(1015))));
        await Sent(stream.SendAsync(new UpdatePickRecordWeightCommand(Guid.NewGuid(), await GuidOf(1016), 50f, 4f)));
        await Sent(stream.SendAsync(new UpdatePickRecordContainerTypeCommand(Guid.NewGuid(), await GuidOf(1016), 5000)));
        await Sent(stream.SendAsync(new UpdatePickRecordEmployeeCommand(Guid.NewGuid(), await GuidOf(1017), 34)));
        // Moves employee 33's whole day in session 9103 to employee 34.
        await Sent(stream.SendAsync(new TransferPickingWorkerDayCommand(Guid.NewGuid(), 9103, Yesterday, 33, 34)));

        var pickers = (await pick.GetSessionDataAsync(vars)).Result!.Cast<PerfPicker>().ToArray();
        // Employee 33 no longer appears. Employee 31 keeps only the reweighed record at 50 kg, and
        // employee 34 has six events.
        Assert.Equal([("Ana Lopez", 1, 50m), ("Dee Park", 6, 331m)], pickers.Select(p => (p.EmployeeName, p.Events.Count(), p.Kgs)));
        // Timesheet 1022 is now under employee 34, so the day transfer moved the time records
        // along with the picks.
        Assert.Equal([1025, 1022], pickers[1].Times.Select(t => t.TimesheetConsolidatedId));
        Assert.False((await records.GetOne(1015)).Success);
        var edited = (await records.GetOne(1016)).Result!;
        Assert.Equal((50f, 5000), (edited.NetWeight, edited.UnitId));
        // After the transfer employee 33 has nothing left to move.
        Assert.Empty((await records.GetWorkerDayTransferPreviewAsync(9103, Yesterday, 33)).Result!.PickRecords);
    }

    [Fact]
    public async Task PunnetPackingDay_RollsOverClosesTheAbsentAndLosesARemovedPacker()
    {
        await using var api = await FarmApiSession.StartAsync();
        var stream = Stream(api);
        var day = DateTime.Today.AddDays(-3);
        var (sessions, punnets) = (new PackPunnetSessionWebQuery(api.Client), new PunnetIssueWebQuery(api.Client));
        // Three days ago has a single punnet packing session.
        var vars = Assert.Single((await sessions.GetSessionsAsync(day)).Result!).GetVars();

        // Ana was on the roster but packed nothing: she opens at the 22 she closed with last and closes at what she holds.
        await Sent(stream.SendAsync(new RollOverBalancesCommand(Guid.NewGuid(), day, 2, Hard: true)));
        await Sent(stream.SendAsync(new SetBulkAbsentCommand(Guid.NewGuid(), day, 2)));
        // The rows are sorted by issue time so that the opening comes before the closing.
        Assert.Equal([(PunnetIssueType.Opening, 22), (PunnetIssueType.Closing, 22)], (await punnets.GetPackingPunnetsAsync(vars)).Result!.OrderBy(p => p.IssuedAt).Select(p => (p.IssueType, p.Quantity)));

        await Sent(stream.SendAsync(new RemovePackerCommand(Guid.NewGuid(), 31, 2, day)));
        // With employee 31 removed, the day has no issues at all and no packers in its session
        // data, so employee 31 was the only one.
        Assert.Empty((await punnets.GetPackingPunnetsAsync(vars)).Result!);
        Assert.Empty((await sessions.GetSessionDataAsync(vars)).Result!);
    }

    [Fact]
    public async Task PackedTrays_SwappedAndDeletedAtAScanTime()
    {
        await using var api = await FarmApiSession.StartAsync();
        var stream = Stream(api);
        var trays = new TrayPackingWebQuery(api.Client);

        // Switches type 4 to type 5 for the trays scanned at 8:00 yesterday.
        await Sent(stream.SendAsync(new SwapPackedTrayTypeCommand(Guid.NewGuid(), 4, 5, Yesterday.AddHours(8))));
        // Deletes the type 4 trays scanned at 8:02.
        await Sent(stream.SendAsync(new DeletePackedTraysCommand(Guid.NewGuid(), Yesterday.AddHours(8).AddMinutes(2), 4)));

        // Summarise joins the period's scans with the punnet types to name each scan's punnet
        // type.
        var scans = PackedScanSummary.Summarise((await trays.GetPeriodAsync(Yesterday, Yesterday)).Result, await new PunnetTypeWebQuery(api.Client).GetAllAsync());
        // Four scans remain, one fewer than the five that the tray packers test reads for the same
        // day. The swapped tray is named "#5".
        Assert.Equal(["#5", "125g punnet", "125g punnet", "125g punnet"], scans.Select(s => s.PunnetType));
    }

    [Fact]
    public async Task WeighInsAndCageWeighings_ReachTheSessionAndTrackingOverTheBus()
    {
        await using var api = await FarmApiSession.StartAsync();
        // The farm's message stream, event store and event syncer on its Service Bus, as FarmAppService composes them.
        var org = new Yummy.Central.Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        var stream = new Mediator(org.Code, "grower@farm.test", "office", api.Logger);
        // The field bus connection and queue name are fetched from the server for this farm code.
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync(org.Code);
        // The AMQP-over-WebSockets transport carries Service Bus traffic over a WebSocket
        // connection rather than the plain AMQP port.
        var bus = new ServiceBusClient(connections.FieldBusSender, new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets });
        var eventStore = new ClientEventStore(api.DbPath, api.Logger);
        // The syncer takes events from the local event store and sends them to the field app queue
        // through the Service Bus sender.
        var syncer = new AzureEventStoreSyncer(new AzureServiceBusClientV2(Yummy.Serialisation.Utils.GetSerializer(), bus.CreateSender(connections.FieldAppQueueName), api.Logger), "2.1.0",
            eventStore, stream, api.Logger, 1, org.Code, "grower@farm.test", "office", null!);
        // Registers the consumers that store events and forward commands, so that the events sent
        // below are kept in the event store until the syncer runs.
        ZensaRix.MessageConfig.RegisterMainStreamConsumers(stream, eventStore, syncer, org, new CommandWebClient(api.Client), api.Logger);

        // Cal's bucket entered by hand at 15:00 (20 kg of fruit), and cage 12 weighed at the shed.
        await Sent(stream.SendAsync(new PickerWeighInEvent(Guid.NewGuid(), 33, new DateTimeOffset(Yesterday.AddHours(15)), "office", 100, null, 20.4f, [1], [])));
        await Sent(stream.SendAsync(new CageWeighedEvent(Guid.NewGuid(), 12, 1, new DateTimeOffset(Yesterday.AddHours(15)), 150m, "shed")));
        // Until this sync the weigh-in and the weighing exist only in the local event store; the
        // reads below depend on it.
        await Sent(syncer.SyncAllNow());

        var pick = new PickSessionWebQuery(api.Client);
        var cal = (await pick.GetSessionDataAsync(Assert.Single((await pick.GetSessionsAsync(Yesterday)).Result!).GetVars())).Result!.Cast<PerfPicker>().Single(p => p.EmployeeId == 33);
        // Employee 33 now has four events and 207.5 kg, including the bucket entered by hand.
        Assert.Equal((4, 207.5m), (cal.Events.Count(), cal.Kgs));
        // The new weigh-in is the last of the day's stats, and its net weight reads 20.
        Assert.Equal(20m, (decimal)(await new PickingWebQuery(api.Client).GetWeighInStatsAsync(Yesterday)).Last().NetWeight);
        // The end is midnight itself, so the range still holds yesterday's 15:00 weighing.
        var scans = (await new CageWebQuery(api.Client, api.Logger).GetScansAsync(Yesterday, Yesterday.AddDays(1))).Result!;
        // The new 150 weighing follows the seeded 181.0 one.
        Assert.Equal([181.0m, 150m], scans.Weighs!.Select(w => w.GrossWeight));
    }
}
