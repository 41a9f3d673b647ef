/*
 * Exercises the Work and Setup reads the way the app composes them: local queries over the
 * session's database plus web queries on its client. Changes reach the server in two ways. Send
 * posts an enveloped command straight through CommandWebClient and fails the test if the server
 * rejects it. Farm builds a Mediator stream whose events are queued and then pushed over Service
 * Bus by AzureEventStoreSyncer.SyncAllNow. Each test reads the state back after its changes, and
 * because a FarmApiSession is started per test, ids and counts assume that session's seed data
 * plus the changes made earlier in the same test.
 */
using NorraRel.Farm.Contracts;
using Xunit;
using Yummy.App;
using Azure.Messaging.ServiceBus;
using Talredex.Client.Azure;
using Yummy.Client.App;
using Yummy.Client.EventStore;
using Yummy.Employees;
using Yummy.Packing.PunnetIssue;
using Yummy.Serialisation;
using ZensaRix.Work.WorkReports;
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
using Yummy.Agronomy;
using Yummy.List;
using Yummy.Packing;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Work.Timesheet;

namespace Program.Tests;

/// <summary>
/// The Work and Setup screens' 001 queries as FarmAppService composes them, against the farm API
/// stand-in: timesheets, piece work, work details, live pay items, punnet issue (the local store
/// that the packing punnet syncer fills) and the setup lists.
/// </summary>
public class WorkAreaTests
{
    /// <summary>
    /// Activities come from a datastore and a memory store, and timesheets from a datastore with a
    /// 28-day window plus the web query; the stores all share the session's database path.
    /// </summary>
    static WorkLocalQuery Work(FarmApiSession api) =>
        new(new SimpleLocalQuery<TimesheetActivity, int>(new ActivitiesDatastore(api.DbPath, api.Logger), new ActivitiesMemoryStore()),
            new TimesheetDatastore(api.DbPath, api.Logger, TimeSpan.FromDays(28)), new TimesheetWebQuery(api.Client));

    [Fact]
    public async Task Timesheets_AreListedFilteredDeletedAndMatchedAcrossMidnight()
    {
        await using var api = await FarmApiSession.StartAsync();
        var work = Work(api);
        var (yesterday, today) = (DateTime.Today.AddDays(-1), DateTime.Today);

        // With no filters the two days hold three records.
        Assert.Equal([8001, 8002, 8005], (await work.GetTimesheetAsync(yesterday, today, null, null)).Select(t => t.TimesheetRecordId).Order());
        // Filtering on employee 31 keeps two of them.
        Assert.Equal([8001, 8005], (await work.GetTimesheetAsync(yesterday, today, 31, null)).Select(t => t.TimesheetRecordId).Order());
        // Passing 1 and "field" narrows the two days to record 8002 alone.
        Assert.Equal(8002, Assert.Single(await work.GetTimesheetAsync(yesterday, today, null, 1, "field")).TimesheetRecordId);
        // Record 8006 is the only deleted record in the fixed range.
        Assert.Equal(8006, Assert.Single(await work.GetTimesheetDeletedAsync(new DateTime(2026, 1, 1), new DateTime(2026, 2, 1))).TimesheetRecordId);
        Assert.Equal([1, 2], await new LocationWebQuery(api.Client).GetActiveAsync(today.AddDays(-30), today.AddDays(1)));
        // The lunch change is sent as a command straight to the server, with no stream or syncer
        // involved.
        await new CommandWebClient(api.Client).ExecuteAsync(CommandRecord.FromEnvelope(new SetLunchTimeCommand(Guid.NewGuid(), 0.75f, [8001]).Envelop("BERRY1", "grower@farm.test", "office")));
        // The next read of employee 31's records shows the new lunch time.
        Assert.Equal(0.75f, (await work.GetTimesheetAsync(yesterday, today, 31, null)).First().LunchTime);

        // Ana's night shift left open at 22:00 meets her open record at 02:30 within eight hours, not two.
        Assert.Equal([8004, 8005], (await work.GetPossibleMidnightClockOffMatchesAsync(today.AddDays(-2), 8)).Select(t => t.TimesheetRecordId));
        // From 22:00 to 02:30 is four and a half hours, within an eight-hour window but beyond a
        // two-hour one.
        Assert.Empty(await work.GetPossibleMidnightClockOffMatchesAsync(today.AddDays(-2), 2));

        // Matched, the night shift finishes when the 02:30 record started, and that record goes; a restored row is back;
        // a submitted batch gives each of its workers a row.
        await Send(api, new MatchMidnightClockOffsCommand(Guid.NewGuid(), today.AddDays(-2), 8));
        // Record 8004 now finishes at 02:30 on the following day, which is yesterday plus 2.5
        // hours.
        Assert.Equal(today.AddDays(-1).AddHours(2.5), Assert.Single(await work.GetTimesheetAsync(today.AddDays(-2), yesterday, 31, null), t => t.TimesheetRecordId == 8004).FinishTime?.DateTime);
        // The open 02:30 record was absorbed into 8004 and now reads as deleted.
        Assert.Equal(8005, Assert.Single(await work.GetTimesheetDeletedAsync(yesterday, today)).TimesheetRecordId);
        // A row edited and another deleted on the screen reach the farm server as events over the bus.
        var farm = await Farm(api);
        // The event sets record 8001's start and finish times, lunch 0.25, activity 1 and location
        // 2, as the tuple assertion below reads them back.
        await farm.Stream.SendAsync(new WorkRecordChangedEvent(Guid.NewGuid(), 8001, yesterday.AddHours(6), yesterday.AddHours(14), 0.25f, 1, 2));
        await farm.Stream.SendAsync(new WorkRecordDeletedEvent(Guid.NewGuid(), 8002));
        // The events stay queued until SyncAllNow sends them, so the server sees neither change
        // before this call.
        Assert.True((await farm.Syncer.SyncAllNow()).Success);
        // With 8002 deleted and 8005 absorbed, only 8001 remains over these two days.
        var edited = Assert.Single(await work.GetTimesheetAsync(yesterday, today, null, null));
        Assert.Equal((8001, yesterday.AddHours(14), 0.25f, 1, 2), (edited.TimesheetRecordId, edited.FinishTime?.DateTime, edited.LunchTime, edited.ActivityId, edited.LocationId));
        // Both the bus deletion and the midnight match now show as deleted.
        Assert.Equal([8002, 8005], (await work.GetTimesheetDeletedAsync(yesterday, today)).Select(t => t.TimesheetRecordId).Order());
        await Send(api, new RestoreWorkRecordCommand(Guid.NewGuid(), 8006));
        // Restoring 8006 empties the deleted list for the range where it was the only entry.
        Assert.Empty(await work.GetTimesheetDeletedAsync(new DateTime(2026, 1, 1), new DateTime(2026, 2, 1)));
        // One submission from 07:00 to 12:00 today names three employees.
        await Send(api, new SubmitTimesheetRecordsCommand(Guid.NewGuid(), 2, today.AddHours(7), today.AddHours(12), 0.5, [31, 33, 34], 1));
        // The submission reads back as one record for each employee it named.
        Assert.Equal([31, 33, 34], (await work.GetTimesheetAsync(today, today.AddDays(1), null, null)).Select(t => t.EmployeeId).Order());
    }

    /// <summary>
    /// The farm's message stream as FarmAppService composes it: commands to the farm server's app command path, events
    /// kept in the event store and sent by the syncer to the farm's Service Bus namespace.
    /// </summary>
    static async Task<(Mediator Stream, AzureEventStoreSyncer Syncer)> Farm(FarmApiSession api)
    {
        // The organisation, user and "office" values match those that Send puts on its envelopes.
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        // The organisation's connections supply the bus sender connection and the queue name.
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("BERRY1");
        // AmqpWebSockets carries the Service Bus traffic over WebSockets.
        var sender = new ServiceBusClient(connections.FieldBusSender, new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets }).CreateSender(connections.FieldAppQueueName);
        // Events are kept in the same session database that the local stores use.
        var eventStore = new ClientEventStore(api.DbPath, api.Logger);
        var syncer = new AzureEventStoreSyncer(new AzureServiceBusClientV2(Utils.GetSerializer(), sender, api.Logger), "2.1.0", eventStore, stream, api.Logger, 1, "BERRY1", "grower@farm.test", "office", null!);
        // Consumers are registered on the stream before it is handed back, so the tests can send
        // on it right away.
        ZensaRix.MessageConfig.RegisterMainStreamConsumers(stream, eventStore, syncer, new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], ""), new CommandWebClient(api.Client), api.Logger);
        return (stream, syncer);
    }

    static async Task Send(FarmApiSession api, IYummyCommand command)
    {
        // Every command is enveloped the same way as the stream's messages.
        var sent = await new CommandWebClient(api.Client).ExecuteAsync(CommandRecord.FromEnvelope(command.Envelop("BERRY1", "grower@farm.test", "office")));
        // Failing here stops the test at the command the server rejected, with its message, before
        // any read-back.
        Assert.True(sent.Success, sent.Message);
    }

    [Fact]
    public async Task PieceworkWeek_ListsItsBatches_AndAnAddedBatchReadsBack()
    {
        await using var api = await FarmApiSession.StartAsync();
        var work = Work(api);

        // The week of the fixed date starts with two batches.
        var week = (await work.GetCustomPiecemealBatchesForWeekAsync(new DateTime(2026, 1, 5))).ToArray();
        Assert.Equal(["Netting", "Pruning rows 1-12"], week.Select(b => b.Description).Order());
        // The approved batch holds records for employees 31 and 34, in that order.
        Assert.Equal([31, 34], (await work.GetCustomPiecemealBatchAsync(week.Single(b => b.IsApproved).BatchId)).Records.Select(r => r.EmployeeId));

        var batchId = Guid.NewGuid();
        // Every call builds the same batch id with the records it is given, so the add, edit,
        // approve and delete below all address one batch.
        PieceworkBatch Weeding(params CustomPieceworkRecord[] records) => new(batchId, "Weeding", new DateTime(2026, 1, 8), "row", 3m, 0m, 2, true, DateTimeOffset.Now, DateTimeOffset.Now, "grower@farm.test", "office", DateTimeOffset.Now, records, 1);
        // The record id -1 and an empty batch id are left for the server to fill.
        await Send(api, new AddPiecemealBatchCommand(Guid.NewGuid(), Weeding(new CustomPieceworkRecord(-1, Guid.Empty, null, 31, "Rows 1-3", 3m, null))));
        var added = Assert.Single((await work.GetCustomPiecemealBatchAsync(batchId)).Records);
        // The server gave the record id 5 and the batch's id.
        Assert.Equal(("Rows 1-3", 5, batchId), (added.Description, added.Id, added.BatchId));
        // The added batch makes three in the week.
        Assert.Equal(3, (await work.GetCustomPiecemealBatchesForWeekAsync(new DateTime(2026, 1, 5))).Count());

        // An edit keeps its new record under its own id, so one record can then be deleted; an approval and a
        // deleted batch read back.
        await Send(api, new EditPiecemealBatchCommand(Guid.NewGuid(), Weeding(added, new CustomPieceworkRecord(0, batchId, null, 34, "Rows 4-6", 3m, null))));
        Assert.Equal([5, 6], (await work.GetCustomPiecemealBatchAsync(batchId)).Records.Select(r => r.Id));
        // Deleting the first record leaves only employee 34's.
        await Send(api, new DeletePiecemealRecordCommand(Guid.NewGuid(), batchId, added));
        Assert.Equal(34, Assert.Single((await work.GetCustomPiecemealBatchAsync(batchId)).Records).EmployeeId);
        // Approval and deletion carry no records; the batch id is what they act on.
        await Send(api, new ApprovePiecemealBatchCommand(Guid.NewGuid(), Weeding()));
        Assert.True((await work.GetCustomPiecemealBatchAsync(batchId)).IsApproved);
        await Send(api, new DeletePiecemealBatchCommand(Guid.NewGuid(), Weeding()));
        // With the added batch deleted, the week is back to its two batches.
        Assert.Equal(2, (await work.GetCustomPiecemealBatchesForWeekAsync(new DateTime(2026, 1, 5))).Count());
    }

    [Fact]
    public async Task WorkDetailsAndLivePayItems_AreThePeriodsAndCollapseAsAsked()
    {
        await using var api = await FarmApiSession.StartAsync();
        var week = YummyWeek.FromDate(new DateTime(2026, 1, 5));
        var piece = new PieceWorkSource(api.Client);

        // Uncollapsed, the week reads one detail per employee, in the order 31, 34, 33.
        Assert.Equal([31, 34, 33], (await piece.GetWorkDetail(week)).Select(d => d.EmployeeId));
        // Collapsing period, employee and rate merges everything into a single row.
        var collapsed = Assert.Single(await piece.GetWorkDetail(week, collapsePeriod: true, collapseEmployeeId: true, collapseRate: true));
        // Collapsing employees leaves EmployeeId at 0 and the hours summed to 19.
        Assert.Equal((19m, 0), (collapsed.Hours, collapsed.EmployeeId));
        // With rates collapsed, each unit keeps its summed quantity and a null rate.
        Assert.Equal([("row", 12m, (decimal?)null), ("bay", 4m, null)], collapsed.Units.Select(u => (u.UnitName, u.Quantity, u.Rate)));

        var payItems = new PayItemLiveWebQuery(api.Client);
        Assert.Equal(5, (await payItems.GetPayItemsAsync(week.StartDate, week.EndDate)).Count());
        // Passing 8 narrows the week's five pay items to two, with amounts 41.8 and 48.0.
        Assert.Equal([41.8m, 48.0m], (await payItems.GetPayItemsAsync(week.StartDate, week.EndDate, 8)).Select(p => p.Amount));
    }

    [Fact]
    public async Task PunnetIssue_ReadsRecentWeeksFromTheStoreThatItsSyncerFills_AndOlderWeeksFromTheServer()
    {
        await using var api = await FarmApiSession.StartAsync();
        // The datastore and memory store both keep a 28-day window, the window the syncer is given
        // too.
        var (store, memory, web) = (new PackingPunnetDatastore(api.DbPath, api.Logger, TimeSpan.FromDays(28)), new PackingPunnetMemStore(TimeSpan.FromDays(28)), new PunnetIssueWebQuery(api.Client));
        var punnets = new PunnetIssueLocalQuery(store, web, memory);
        var syncer = new PackingPunnetSyncSlave(store, memory, api.Client, web, api.Logger, TimeSpan.FromDays(1), TimeSpan.FromMinutes(5), TimeSpan.FromDays(28), "Packing punnets");
        // The seeded movements of the last days: nine a day ago, nine two days ago, one three and five five days ago.
        var current = YummyWeek.FromDate(DateTime.Today.AddDays(-1));
        // Counts only the seeded days on or after the current week's date; if that date were three
        // days back, this gives 9 + 9 + 1 = 19.
        var expected = new[] { (-1, 9), (-2, 9), (-3, 1), (-5, 5) }.Where(d => DateTime.Today.AddDays(d.Item1) >= current.Date).Sum(d => d.Item2);

        // Before any sync the recent week is empty, so recent weeks are read from the local store,
        // not the server.
        Assert.Empty(await punnets.GetPackingPunnetsAsync(current));
        // Running PullChanges after PullAll must leave the count unchanged, so a second round adds
        // no duplicates.
        foreach (var round in new[] { syncer.PullAll, syncer.PullChanges })
        {
            var result = await round();
            Assert.True(result.Success, result.Message);
            Assert.Equal(expected, (await punnets.GetPackingPunnetsAsync(current)).Count());
        }

        var old = YummyWeek.FromDate(new DateTime(2026, 1, 5));
        // A week well before the store's window still comes back, with its 9 movements read from
        // the server.
        Assert.Equal(9, (await punnets.GetPackingPunnetsAsync(old)).Count());
        // The week's pay run state; a week with none is unknown.
        Assert.Equal((PayRunState.Finalised, PayRunState.Unknown), (await punnets.GetPayRunStateAsync(old), await punnets.GetPayRunStateAsync(YummyWeek.FromDate(new DateTime(2026, 3, 2)))));
        // Ana: 12 opening + 660 issued - 22 closing; Dee: 24 + 444 - 34. 1000 sold.
        dynamic row = Assert.Single(await punnets.GetPackedVsSoldAsync(old));
        // Packed is 650 + 434 = 1084, the two packers' opening plus issued minus closing.
        Assert.Equal((1084L, 1000L), (Convert.ToInt64(row.Packed), Convert.ToInt64(row.Sold)));
        // Per-packer totals match the same arithmetic: 12 + 660 - 22 = 650 and 24 + 444 - 34 =
        // 434.
        Assert.Equal([(31, 650), (34, 434)], (await punnets.GetPackerTotalsAsync(old.StartDate, old.EndDate)).Select(t => (t.EmployeeId, Assert.Single(t.PunnetPackTotals).Count)));

        // Ana's Tuesday issues typed over on the sheet (660 to 700) go over the bus as an issue of 40, which the farm
        // server's totals and packed against sold then count.
        var farm = await Farm(api);
        // The config covers the old week's seven days, its single punnet type and employee 31.
        var config = new PunnetIssuePayRunConfig(old.StartDate, [Assert.Single(await new PunnetTypeWebQuery(api.Client).GetAllAsync())], [new EmployeeSummary(31, "Ana", "Lopez", "Ana", true, 7)],
            Enumerable.Range(0, 7).Select(d => old.StartDate.AddDays(d)).ToArray());
        // Builds employee 31's issue week from the movements read for the old week.
        var ana = Assert.Single(EmployeePunnetIssueWeek.FromEvents(config, await punnets.GetPackingPunnetsAsync(old), [], "grower@farm.test", "office", "BERRY1"));
        var changes = new List<IEnvelope<IYummyEvent>>();
        // The subscription lives only across the override, so it captures exactly the one event
        // that the change raises.
        using (ana.Changed.Subscribe(changes.Add)) ana.IssueDays[1].Issues[0].Override = 700;
        // The captured event is cast to its issued type and queued on the stream; SyncAllNow then
        // sends it.
        await farm.Stream.SendAsync((IEnvelope<PunnetsIssuedEvent>)Assert.Single(changes));
        Assert.True((await farm.Syncer.SyncAllNow()).Success);
        // 650 plus the extra 40 issued gives 690.
        Assert.Equal((31, 690), (await punnets.GetPackerTotalsAsync(old.StartDate, old.EndDate)).Select(t => (t.EmployeeId, Assert.Single(t.PunnetPackTotals).Count)).First());
        dynamic after = Assert.Single(await punnets.GetPackedVsSoldAsync(old));
        // Packed rises by the same 40, from 1084 to 1124.
        Assert.Equal(1124L, Convert.ToInt64(after.Packed));
        // The punnet dashboard and Tuesday's packing session (the Pack punnets daily functions) show it too.
        Assert.Equal([(31, 690m), (34, 434m)], (await punnets.GetPunnetPackingDashboardAsync(new PunnetPackingDashboardRequest(old.StartDate, old.EndDate))).Select(r => (r.EmployeeId, r.Quantity)));
        var tuesday = Assert.Single((await new PackPunnetSessionWebQuery(api.Client).GetSessionsAsync(old.StartDate.AddDays(1))).Result!);
        // Tuesday's issues for employee 31 now total the 700 typed on the sheet.
        Assert.Equal(700, (await punnets.GetPackingPunnetsAsync(tuesday.GetVars())).Result!.Where(p => p.EmployeeId == 31 && p.IsIssue()).Sum(p => p.Quantity));
    }

    [Fact]
    public async Task MyobMappings_SaveOverTheBus_VerifyAndLoadAgain()
    {
        await using var api = await FarmApiSession.StartAsync();
        var farm = await Farm(api);
        // The settings query reads through the client and shares the stream.
        var settings = new AppSettingsWebQuery(api.Client, farm.Stream, api.Logger);
        // As the Work reports screen composes it; between reads the syncer sends the queued event, as its loop does once woken.
        var persistence = new MyobExportTemplatePersistence(e => farm.Stream.SendAsync(e),
            async asOf => await settings.GetFMSSettings(asOf) is { SuccessWithValue: true } read ? ResultMessage<MyobExportTemplate>.Succeed(read.Result.MyobExportTemplate) : ResultMessage<MyobExportTemplate>.Fail("no settings"),
            delay: _ => farm.Syncer.SyncAllNow());
        var template = new MyobExportTemplate("Pick {0}", "Pack {0}", "Piece {0}", "Hours {0}", "{1}", "{\"1\":\"NTH\"}", "{}", "{}", "{}");

        // The setting string passed alongside the template comes from SettingTool for the same
        // template.
        var saved = await persistence.SaveAndVerifyAsync(template, SettingTool.ToSettingString(template));
        Assert.True(saved.Success, saved.Message);
        // A fresh read of today's settings returns a template equal to the saved one.
        Assert.Equal(template, (await settings.GetFMSSettings(DateTime.Today)).Result.MyobExportTemplate);
    }

    [Fact]
    public async Task SetupChanges_ReadBackAsTheirScreensFindThem()
    {
        await using var api = await FarmApiSession.StartAsync();
        // Reads the fields of a given year's season with 7 as its second argument.
        Task<IEnumerable<Field>> Fields(int year) => new FieldWebQuery(api.Client).GetFieldsAsync(new YummySeason(new YummyYear(year), 7));

        // Fields: added, renamed, migrated to the next season, deleted.
        await Send(api, new AddFieldCommand(Guid.NewGuid(), new Field(2026, 102, null, null, 10, null, 1, "North 3")));
        await Send(api, new EditFieldCommand(Guid.NewGuid(), new Field(2026, 102, null, null, 10, null, 1, "North 3"), new Field(2026, 102, null, null, 12, null, 1, "North Three")));
        // The renamed field lists beside the existing one.
        Assert.Equal(["North 1", "North Three"], (await Fields(2026)).Select(f => f.Name));
        await Send(api, new MigrateFieldsCommand(Guid.NewGuid(), 2026, [102]));
        // After migration to the next year, deleting field 102 from the current year leaves it
        // only in the next.
        await Send(api, new DeleteFieldCommand(Guid.NewGuid(), new Field(2026, 102, null, null, 12, null, 1, "North Three")));
        Assert.Equal((100, 102), (Assert.Single(await Fields(2026)).FieldNumber, Assert.Single(await Fields(2027)).FieldNumber));

        // Each add is found again by its description (or name) with the next id; edits, archives and deletes hold.
        await Send(api, new AddCultivarCommand(Guid.NewGuid(), new Cultivar(Guid.NewGuid(), -1, null, "Duke", "DUK", "B", false)));
        var duke = Assert.Single(await new CultivarWebQuery(api.Client).GetAllAsync(), c => c.Description == "Duke");
        await Send(api, new EditCultivarCommand(Guid.NewGuid(), duke, duke with { Archived = true }));
        // Duke got id 2, and the edit's archived flag holds on a fresh read matched by guid.
        Assert.Equal((2, true), (duke.CultivarId, Assert.Single(await new CultivarWebQuery(api.Client).GetAllAsync(), c => c.CultivarGuid == duke.CultivarGuid).Archived));

        var activities = new TimesheetActivityWebQuery(api.Client);
        await Send(api, new AddActivityCommand(Guid.NewGuid(), new TimesheetActivity(-1, null, "Weeding", 3, "B", null, true, false, "Maintenance", false)));
        var weeding = Assert.Single((await activities.PullAllAsync()).Result, a => a.Description == "Weeding");
        await Send(api, new DeleteActivityCommand(Guid.NewGuid(), weeding));
        Assert.Equal([1, 2, 3, 4], (await activities.PullAllAsync()).Result.Select(a => a.Id));
        // Weeding got id 5, and after its deletion ids 1 to 4 remain.
        Assert.Equal(5, weeding.Id);

        var warnings = new PerformanceWebQuery(api.Client);
        await Send(api, new AddWarningTypeCommand(Guid.NewGuid(), new WarningType(-1, "Bruised fruit")));
        var bruised = Assert.Single(await warnings.GetWarningTypesAsync(), w => w.Description == "Bruised fruit");
        await Send(api, new EditWarningTypeCommand(Guid.NewGuid(), bruised, new WarningType(bruised.Id, "Soft fruit")));
        Assert.Equal("Soft fruit", Assert.Single(await warnings.GetWarningTypesAsync(), w => w.Id == bruised.Id).Description);
        await Send(api, new DeleteWarningTypeCommand(Guid.NewGuid(), new WarningType(bruised.Id, "Soft fruit")));
        // Added, renamed and deleted, the warning type list is back to its three entries.
        Assert.Equal(3, (await warnings.GetWarningTypesAsync()).Count());

        var locations = new LocationWebQuery(api.Client);
        await Send(api, new CreateLocationCommand(Guid.NewGuid(), "Top paddock", null, null, null, null, null));
        var paddock = Assert.Single(await locations.GetAllAsync(), l => l.LocationName == "Top paddock");
        await Send(api, new UpdateLocationCommand(Guid.NewGuid(), paddock.Id, "Top block", null, "QLD", null, null, "CC1"));
        await Send(api, new ArchiveLocationCommand(Guid.NewGuid(), paddock.Id));
        // The "is var" pattern always matches, so the tuple compared is always the location's
        // name, state and archived flag.
        Assert.Equal(("Top block", "QLD", true), Assert.Single(await locations.GetAllAsync(), l => l.Id == paddock.Id) is var top ? (top.Name, top.State, top.Archived) : default);
        await Send(api, new ExhumeLocationCommand(Guid.NewGuid(), paddock.Id));
        // Exhuming undoes the archive.
        Assert.False(Assert.Single(await locations.GetAllAsync(), l => l.Id == paddock.Id).Archived);

        var payTypes = new PayslipWebQuery(api.Client);
        await Send(api, new AddCustomDeductionCommand(Guid.NewGuid(), "Boots"));
        var boots = Assert.Single((await payTypes.GetPayslipItemTypes()).Result, t => t.Description == "Boots");
        await Send(api, new RenameAccountCommand(Guid.NewGuid(), boots.Id, "Boots", "Work boots"));
        await Send(api, new ArchiveAccountCommand(Guid.NewGuid(), boots.Id, true));
        // The record comparison checks that only the description and archived flag changed.
        Assert.Equal(boots with { Description = "Work boots", Archived = true }, Assert.Single((await payTypes.GetPayslipItemTypes()).Result, t => t.Id == boots.Id));

        var punnetTypes = new PunnetTypeWebQuery(api.Client);
        await Send(api, new CreatePunnetTypeCommand(Guid.NewGuid(), new PunnetType(-1, "250g punnet", "250g", 250, 10, false, 2), 0m));
        var big = Assert.Single(await punnetTypes.GetAllAsync(), p => p.Description == "250g punnet");
        // The base rate is set effective from today.
        await Send(api, new SetPunnetTypeBaseRateCommand(Guid.NewGuid(), big.PunnetTypeId, 0.5m, DateTime.Today));
        await Send(api, new UpdatePunnetTypeInfoCommand(Guid.NewGuid(), big, big with { PayslipDesc = "250 g" }));
        Assert.Equal("250 g", Assert.Single(await punnetTypes.GetAllAsync(), p => p.PunnetTypeId == big.PunnetTypeId).PayslipDesc);
        // The new type's base rate reads back as 0.5.
        Assert.Equal(0.5m, Assert.Single((await punnetTypes.GetBaseRatesAsync()).Result, r => r.PunnetTypeId == big.PunnetTypeId).Rate);
        await Send(api, new DeletePunnetTypeCommand(Guid.NewGuid(), big));
        // Deleting the added type leaves only the seeded one.
        Assert.Single(await punnetTypes.GetAllAsync());

        var trays = new TrayDefinitionWebQuery(api.Client);
        var bucket = Assert.Single((await trays.PullAllAsync()).Result);
        await Send(api, new UpdateTrayDefinitionCommand(Guid.NewGuid(), new TrayDefinition(bucket.Id, 1, 5999, "Bucket", "Bucket", 0.4f, false, 8, null, null, 6.5m, "B", "bucket", false)));
        // The single tray definition now ends its range at 5999.
        Assert.Equal(5999, Assert.Single((await trays.PullAllAsync()).Result).RangeEnd);
    }

    [Fact]
    public async Task SetupLists_AreTheFarmsOwn()
    {
        await using var api = await FarmApiSession.StartAsync();
        // A second client rooted at the other organisation's path, sharing the session's tokens.
        var hill = new YummyWebApiClient(new Uri(api.StandIns.ApiBase, "farm/HILL2/"), api.Logger, new PrePostFailMediator("HILL2", "grower@farm.test", "office", api.Logger), api.Tokens);

        // Each type's rate in effect today: not the one starting in 2099.
        Assert.Equal(0.35m, Assert.Single((await new PunnetTypeWebQuery(api.Client).GetBaseRatesAsync()).Result).Rate);
        // Each organisation's runner growers are its own: two here, one on the other client.
        Assert.Equal(["Coastal Runners", "Tablelands Nursery"], (await new RunnerGrowersWebQuery(api.Client).GetAllAsync()).Select(g => g.Description));
        Assert.Equal("Hill Propagation", Assert.Single(await new RunnerGrowersWebQuery(hill).GetAllAsync()).Description);
        Assert.Equal(3, (await new PerformanceWebQuery(api.Client).GetWarningTypesAsync()).Count());

        // Moving the North 2 / North 1 boundary to mid June would take block 100's January records, but the blocks are in different fields.
        var preview = (await new BlockBoundaryAdjustmentWebQuery(api.Client, api.Logger).GetPreviewAsync(101, 100, new DateTime(2025, 6, 15))).Result;
        // The preview's counts are one pick and one piece record.
        Assert.Equal((100, 101, 1, 1), (preview.SourceBlockId, preview.DestinationBlockId, preview.PickRecordCount, preview.PieceRecordCount));
        Assert.False(preview.CanApply);
        // An unknown block id makes the preview fail.
        Assert.False((await new BlockBoundaryAdjustmentWebQuery(api.Client, api.Logger).GetPreviewAsync(101, 999, new DateTime(2025, 6, 15))).Success);
    }

    [Fact]
    public async Task BlocksSetup_APlannedPeriodAndAMovedBoundaryShowInTheBlockReads()
    {
        await using var api = await FarmApiSession.StartAsync();
        // Central consumers on this stream pass the host's commands to the command client.
        var stream = new Mediator("BERRY1", "grower@farm.test", "office", api.Logger);
        CentralMessageConfig.RegisterConsumers(stream, new CommandWebClient(api.Client));
        var host = new ZensaRix.Blazor.FmsBlazorHostState();
        var org = new Organisation("B1", "BERRY1", "", "Berry Farm", null!, null!, null!, "", 7, null!, [], "");
        // The host holds the farm settings, client and stream that the planner and adjuster below
        // use.
        host.SetFarm(new FarmAppSettings(org, null!, null!, "office", "", null!, null!, "", api.Logger, null!, null!), api.Client, null!, null!, null!, null!, null!, null!, stream, null!, null!, null!, null!, null!, null!, null);
        var (blocks, since, next) = (new BlockWebQuery(api.Client, api.Logger), DateTimeOffset.Now, new DateOnly(2027, 1, 1));
        // Pulls block changes since the test began, looking five years back, ordered by block id.
        async Task<(int, DateTime, DateTime?)[]> Changed() => (await blocks.PullChangesAsync(since, since.AddYears(-5))).Result!.Select(b => (b.BlockId, b.EffectiveDate, b.ExpiryDate)).OrderBy(b => b.BlockId).ToArray();

        // North 1 ends where next year's North 1 starts, with its plant count; then that boundary moves a month earlier, once.
        var plan = new BlocksSetupPlanRequest(new(2025, 1, 1), null, next, null, [new(100, 100, new("North 1 next", 1, Guid.NewGuid(), null, null, null, null))]);
        Assert.True((await new ZensaRix.Blazor.FmsBlocksSetupPeriodPlanner(host, api.Logger).ApplyAsync(plan)).Success);
        // The plan ends block 100 at next and opens block 201 there with no expiry.
        Assert.Equal([(100, new DateTime(2025, 1, 1), new DateTime(2027, 1, 1)), (201, new DateTime(2027, 1, 1), null)], await Changed());

        var adjuster = new ZensaRix.Blazor.FmsBlocksSetupBoundaryAdjuster(host, api.Logger);
        // Moves the boundary between blocks 100 and 201 from next to a month earlier.
        var move = new BlocksSetupBoundaryRequest(100, 201, next, next.AddMonths(-1));
        Assert.True((await adjuster.PreviewAsync(move))!.CanApply);
        Assert.True((await adjuster.ApplyAsync(move)).Success);
        // A second apply of the same move fails, as that boundary is no longer at next.
        Assert.False((await adjuster.ApplyAsync(move)).Success);
        // Block 100 now expires, and block 201 starts, one month before next.
        Assert.Equal([(100, new DateTime(2025, 1, 1), new DateTime(2026, 12, 1)), (201, new DateTime(2026, 12, 1), null)], await Changed());
    }
}
