/*
 * Builds each syncer of the farm app over one SQLite file and one API client. Each syncer gets a
 * memory store next to its SQLite store. Every syncer is wrapped in a policy item with its domain,
 * shape, window kind and phase, and all the items go to a PolicySyncMaster. The test runs
 * PullChanges twice. After each round it reads every local store straight back, so the second
 * round shows that a changes-only pull leaves the same data in place and reports no message.
 */
using Xunit;
using Yummy.Client.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Client.Lists;
using Yummy.Client.Packing;
using Yummy.Client.Sales;
using Yummy.Client.Sync;
using Yummy.Client.Work;
using Yummy.Employees;
using Yummy.Sync;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The sync round of the farm app: the syncers and policy sync master built as 004's
/// FarmAppService.ComposeQueriesAndSyncers and CreateFmsPolicySyncItems build them, run against the
/// farm API stand-in as the sync status screen runs them (PullChanges, then again).
/// </summary>
public class FarmAppSyncRoundTests
{
    /// <summary>
    /// The policy takes its refresh period and offline limit from the syncer itself, so the two
    /// cannot disagree. Every item uses the Normal retry class, is enabled by default and allows no
    /// future horizon.
    /// </summary>
    static PolicySyncItem Item(ISyncSlave syncer, string domain, SyncShape shape, string windowKind, SyncPhase phase) =>
        new(syncer, new SyncDomainInfo(domain, syncer.Title, shape, windowKind, AllowsFutureHorizon: false),
            new AppSyncPolicy(domain, phase, syncer.RefreshPeriod, syncer.MaxTimeOffline, RetryClass: "Normal", DefaultEnabled: true));

    [Fact]
    public async Task SyncRound_RunsEveryPhaseAgainstTheFarmApi_AndStoresWhatItsSeedHolds()
    {
        await using var api = await FarmApiSession.StartAsync();
        var (dbPath, apiClient, logger) = (api.DbPath, api.Client, api.Logger);
        // Each pair is a refresh period and a longest time offline. Syncers take them by phase:
        // the lists use the first pair; the employee, timesheet and packed tray syncers the
        // second; blocks, pallets and sales the third. The constructors take the offline limit
        // before the refresh period.
        var (listRefresh, listOffline) = (TimeSpan.FromMinutes(30), TimeSpan.FromDays(30));
        var (windowRefresh, windowOffline) = (TimeSpan.FromMinutes(5), TimeSpan.FromDays(1));
        var (backgroundRefresh, backgroundOffline) = (TimeSpan.FromMinutes(10), TimeSpan.FromDays(7));
        // The 28-day window limits what the timesheet and packed tray stores and their memory
        // stores keep. It matches the 28-day window kind given to those items below.
        var window = TimeSpan.FromDays(28);

        // Generic stores take a key selector, and the memory store handed to the same syncer uses
        // the same key, so both sides agree on identity.
        var divStore = new SqliteBasicDatastore<Yummy.List.Division, string>(dbPath, logger, a => a.DivisionCode);
        var divSyncer = new DivisionSyncSlave(divStore, new BasicMemoryStore<Yummy.List.Division, string>(a => a.DivisionCode), apiClient, new DivisionWebQuery(apiClient), logger, listOffline, listRefresh, "Divisions");
        var gradeStore = new FruitGradeDataStore(dbPath, logger);
        var gradeSyncer = new FruitGradeSyncSlave(gradeStore, new FruitGradeMemoryStore(), apiClient, new FruitGradeWebQuery(apiClient), logger, listOffline, listRefresh, "Fruit grades");
        var sizeStore = new FruitSizeDataStore(dbPath, logger);
        var sizeSyncer = new FruitSizeSyncSlave(sizeStore, new FruitSizeMemoryStore(), apiClient, new FruitSizeWebQuery(apiClient), logger, listOffline, listRefresh, "Fruit sizes");
        var punnetStore = new PunnetTypeDataStore(dbPath, logger);
        var punnetTypeSyncer = new PunnetTypeSyncSlave(punnetStore, new PunnetTypeMemoryStore(), apiClient, new PunnetTypeWebQuery(apiClient), logger, listOffline, listRefresh, "Punnet types");
        var cultStore = new SqliteBasicDatastore<Yummy.List.Cultivar, Guid>(dbPath, logger, a => a.CultivarGuid);
        var cultSyncer = new CultivarSyncSlave(cultStore, new BasicMemoryStore<Yummy.List.Cultivar, Guid>(a => a.CultivarGuid), apiClient, new CultivarWebQuery(apiClient), logger, listOffline, listRefresh, "Cultivars");
        var fieldSummaryStore = new SqliteBasicDatastore<Yummy.Agronomy.FieldSummary, int>(dbPath, logger, a => a.FieldNumber);
        var fieldSummarySyncer = new FieldSummarySyncSlave(fieldSummaryStore, new BasicMemoryStore<Yummy.Agronomy.FieldSummary, int>(a => a.FieldNumber), apiClient, new FieldWebQuery(apiClient), logger, listOffline, listRefresh, "Fields");
        var trayDefStore = new TrayDefinitionDatastore(dbPath, logger);
        var trayDefSyncer = new TrayDefinitionSyncSlave(trayDefStore, new BasicMemoryStore<Yummy.Picking.TrayDefinition, int>(a => a.Id), apiClient, new TrayDefinitionWebQuery(apiClient), logger, listOffline, listRefresh, "Tray definitions");
        var activityStore = new ActivitiesDatastore(dbPath, logger);
        var activitySyncer = new ActivitiesSyncSlave(activityStore, new ActivitiesMemoryStore(), apiClient, new TimesheetActivityWebQuery(apiClient), logger, listOffline, listRefresh, "Activities");
        var timesheetStore = new TimesheetDatastore(dbPath, logger, window);
        // The timesheet syncer also takes the window itself, next to its store and memory store.
        var timesheetSyncer = new TimesheetSyncSlave(timesheetStore, new TimesheetMemoryStore(window), apiClient, new TimesheetWebQuery(apiClient), logger, windowOffline, windowRefresh, window, "Timesheets");
        var employeeStore = new EmployeeDataStore(dbPath, logger);
        var employeeSyncer = new FreshEmployeeSyncSlave(employeeStore, new EmployeeMemoryStore(), apiClient, new EmployeeSummarySyncBatchWebQuery(apiClient), logger, windowOffline, windowRefresh, "Employees");
        var trayStore = new PackedTrayDatastore(dbPath, logger, window);
        var packedTraySyncer = new PackedTraySyncSlave(trayStore, new SeriousMemoryStore<Yummy.Packing.PackedTray>(a => a.PackingTrayId, a => a.PackedAt, a => a.EmployeeId, window), apiClient, new TrayPackingWebQuery(apiClient), logger, windowOffline, windowRefresh, window, "Packed trays");
        // The block factory returns the store and its syncer together. Here 365 * 20 days gives
        // the window named 20-year in the block item.
        var (blocks, blockSyncer) = new BlockDataFactory(dbPath, apiClient, logger, backgroundOffline, backgroundRefresh, TimeSpan.FromDays(365 * 20)).Create();
        var palletFactory = new PalletDataFactory(dbPath, apiClient, logger, backgroundOffline, backgroundRefresh, TimeSpan.FromDays(365 * 2), TimeSpan.FromDays(365 * 2), "BERRY1");
        // The pallet syncer gets a mediator for the BERRY1 organisation, and its store is kept for
        // the pallet checks below.
        var (pallets, palletSyncer) = palletFactory.Create(new PrePostFailMediator("BERRY1", "grower@farm.test", "office", logger), null!, () => null!);
        var sales = new MemorySaleStore();
        // Sales have no SQLite store here. The sale syncer fills the in-memory MemorySaleStore
        // through SaleLocalQuery, and the last assertion reads that store by season.
        var saleSyncer = new SaleSyncSlave(new SaleLocalQuery(new CentralSaleWebQuery(apiClient), sales, new CustomerWebQuery(apiClient)), backgroundOffline, backgroundRefresh, "Sales");

        // Items are listed phase by phase: five small required lists, three small optional lists,
        // three windowed sets and three background record kinds, fourteen in all.
        var master = new PolicySyncMaster(
        [
            Item(divSyncer, "division", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
            Item(activitySyncer, "activity", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
            Item(cultSyncer, "cultivar", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
            Item(punnetTypeSyncer, "punnet-type", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
            Item(fieldSummarySyncer, "field-summary", SyncShape.CleanList, "all/current-summary", SyncPhase.SmallRequired),
            Item(gradeSyncer, "fruit-grade", SyncShape.CleanList, "all", SyncPhase.SmallOptional),
            Item(sizeSyncer, "fruit-size", SyncShape.CleanList, "all", SyncPhase.SmallOptional),
            Item(trayDefSyncer, "tray-definition", SyncShape.CleanList, "all", SyncPhase.SmallOptional),
            Item(employeeSyncer, "employee", SyncShape.MixedLiveReferenceList, "modified-time-fresh", SyncPhase.WindowRequired),
            Item(timesheetSyncer, "timesheet", SyncShape.AppendEvidence, "28-day-window-after-sequence", SyncPhase.WindowRequired),
            Item(packedTraySyncer, "packed-tray", SyncShape.AppendEvidence, "28-day-window-after-sequence", SyncPhase.WindowRequired),
            Item(blockSyncer, "block", SyncShape.MutableRecord, "20-year-window", SyncPhase.Background),
            Item(palletSyncer, "pallet", SyncShape.MutableRecord, "2-year-window", SyncPhase.Background),
            Item(saleSyncer, "sale", SyncShape.MutableRecord, "20-year-window", SyncPhase.Background),
        ], null!, logger);

        // The first round pulls everything; the next asks only for what changed since. A failed
        // pull whose earlier data is still fresh counts as degraded, with a message.
        foreach (var round in new[] { "first", "next" })
        {
            var result = await master.PullChanges();
            // A success with a message counts as degraded, so the message must also be empty. The
            // round name prefixes the failure text to show which pull failed.
            Assert.True(result.Success && result.Message == "", round + ": " + result.Message);

            // Each check reads a store directly, which proves the pulled data was persisted.
            // Values are ordered first because stored order is not asserted.
            Assert.Equal(["B", "S"], (await divStore.GetAllAsync()).Select(a => a.DivisionCode).Order());
            Assert.Equal("Eureka", Assert.Single(await cultStore.GetAllAsync()).Name);
            Assert.Equal(125, Assert.Single(await punnetStore.GetAllAsync()).Weight);
            Assert.Equal("North 1", Assert.Single(await fieldSummaryStore.GetAllAsync()).Name);
            Assert.Equal([1, 2], (await gradeStore.GetAllAsync()).Select(a => a.Id).Order());
            Assert.Equal(["L", "M"], (await sizeStore.GetAllAsync()).Select(a => a.Id).Order());
            Assert.Equal(4999, Assert.Single(await trayDefStore.GetAllAsync()).RangeEnd);
            Assert.Equal(["Clock off", "Packing", "Picking", "Pruning"], (await activityStore.GetAllAsync()).Select(a => a.Description).Order());
            // Employee 32 is stored even though it is inactive, so the employee pull keeps
            // inactive employees.
            Assert.Equal([(31, true), (32, false), (33, true), (34, true)], (await employeeStore.GetAllAsync()).OrderBy(a => a.EmployeeId).Select(a => (a.EmployeeId, a.IsActive)));
            Assert.Equal([301, 302], (await timesheetStore.GetAllAsync()).Select(a => a.SequenceId).Order());
            // The sync version equals the highest stored sequence id, 302, in line with the
            // after-sequence window kind of this item.
            Assert.Equal(302, await timesheetStore.GetSyncVersionAsync());
            // Two trays share sequence number 104 and both are kept, so sequence numbers are not
            // treated as unique here.
            Assert.Equal([101, 102, 103, 104, 104], (await trayStore.GetAllAsync()).Select(a => a.SequenceNumber ?? 0).Order());
            Assert.Equal([100, 101, 102], (await blocks.GetAllAsync()).Select(a => a.BlockId).Order());
            // Both pallets fall in the two-year window, while only 90002 falls in the last two
            // days.
            Assert.Equal([90001, 90002], (await pallets.GetAllAsync()).Select(a => a.CentralNumber ?? 0).Order());
            // The Shed and Sales blades open on the season's sales and the last 48 hours' pallets.
            Assert.Equal([90002], (await pallets.GetSinceAsync(DateTime.Now.AddDays(-2))).Select(a => a.CentralNumber ?? 0));
            // Exactly one sale, INV-5001, lies in the season computed from today.
            Assert.Equal("INV-5001", Assert.Single(sales.GetSeason(YummySeason.FromDate(DateTime.Today, 7))).InvoiceNumber);
        }
    }
}
