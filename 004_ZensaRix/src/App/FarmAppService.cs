/*
 * Opens one farm organisation in the desktop client, wires its data, sync and screens together,
 * and later tears them down again. ComposeQueriesAndSyncers pairs each SQLite datastore with a
 * memory store, and the local query and the syncer that fills it share that pair. The resulting
 * policy items feed a PolicySyncMaster. Compose then builds an event syncer that sends over Azure
 * Service Bus, registers message consumers, hands the queries to the Blazor host state, loads the
 * performance screen settings and builds the permission-gated screens into a MainViewModel. Most
 * screens come back as Lazy factories: the outer view model is created on first use, while many
 * inner sheets are built at compose time. Dispose undoes the wiring in a fixed order and may be
 * called more than once.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using Punfai.Report;
using Punfai.Report.Wpf;
using NorraRel;
using Yummy;
using Yummy.Alg;
using Yummy.Client;
using Yummy.Client.Central;
using Yummy.Client.DataStore;
using Yummy.Client.EventStore;
using Yummy.Client.Payroll;
using Yummy.Client.Sync;
using deepberry;
using Yummy.Client.Employees;
using Yummy.Client.Work;
using Yummy.App;
using Yummy.Client.Lists;
using Yummy.Client.UI;
using Yummy.Client.Agronomy;
using Yummy.Client.Picking;
using Yummy.Client.Packing;
using Yummy.Client.Performance;
using Yummy.Client.Sales;
using Yummy.Contractors;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Barcodes;
using ZensaRix.Home;
using ZensaRix.Agronomy;
using ZensaRix.Payroll;
using ZensaRix.Shed;
using ZensaRix.Work;
using ZensaRix.Work.WorkReports;
using ZensaRix.People;
using ZensaRix.Performance;
using ZensaRix.Performance.Track;
using ZensaRix.Performance.PerfPeriod;
using ZensaRix.Printing;
using ZensaRix.Quality;
using ZensaRix.Financial;
using ZensaRix.Sales;
using ZensaRix.Setup;
using Yummy.Central;
using Yummy.Client.App;
using Yummy.Payroll;
using Yummy.Equipment;
using Yummy.Employees;
using Talredex.Client;
using Talredex.Super;
using Talredex.Worker;
using Talredex.Workplace;
using ZensaRix.Shell;
using ZensaRix.Blazor;
using static ZensaRix.Home.HomeViewModel;
using Yummy.Sales;


namespace ZensaRix.App
{
    /// <summary>
    /// Every constructor argument is copied into a field of the same or a similar name, and the
    /// field initialisers run in declaration order when the object is built. Web queries that need
    /// only apiClient are created right then. The local queries, syncer handles, event syncer, sync
    /// master and main view model stay null until Compose runs. The two null checks on
    /// tokenProvider and dashboardCompositionService throw ArgumentNullException during
    /// construction.
    /// </summary>
    public class FarmAppService(OrgUser ou, ConnectionManager connectionManager, string outputFolder,
        YummyWebApiClient apiClient, Organisation organisation, IOrganisationQuery orgQuery,
        Commander commander,IWorkerQuery workerQuery, IWorkplaceQueryFactory workplaceQueryFactory,
        YummyUser yu, IEventAggregator eventAggregator, IMessageStream messageStream, FarmAppSettings farmApp, IAppConfig localUserConfig,
         ILoggerFacade logger, string localAppFolder, string localDBPath, string[] pcPermissions,
         IYummyApiTokenProvider tokenProvider, FmsBlazorHostState blazorHostState, DashboardCompositionService dashboardCompositionService,
         string logFilePath) : IDisposable
    {
        ILoggerFacade logger = logger;
        private readonly string localAppFolder = localAppFolder;
        private readonly IAppConfig localUserConfig = localUserConfig;
        /// <summary>
        /// Set from the pallet factory in ComposeQueriesAndSyncers and passed to the shed screen.
        /// The shed Lazy reads the field inside its factory, so the screen gets the value the field
        /// holds when it is first opened.
        /// </summary>
        private Yummy.Central.IClientCentralPalletNumberStore centralNumberStore;
        /// <summary>
        /// Consulted only by ComposeShedScreen, which looks for "shed.pallets" in it.
        /// </summary>
        private string[] pcPermissions = pcPermissions;
        private readonly Yummy.Central.IOrganisationQuery orgQuery = orgQuery;
        private readonly IWorkerQuery workerQuery = workerQuery;
        private readonly Commander commander = commander;
        private readonly IWorkplaceQueryFactory workplaceQueryFactory = workplaceQueryFactory;
        private readonly Yummy.Central.OrgUser ou = ou;
        private readonly ConnectionManager connectionManager = connectionManager;
        private readonly string outputFolder = outputFolder;
        private readonly string dbPath = localDBPath;
        private readonly YummyWebApiClient apiClient = apiClient;
        private readonly Yummy.Central.Organisation organisation = organisation;
        private readonly Yummy.Central.YummyUser yu = yu;
        private readonly IEventAggregator eventAggregator = eventAggregator;
        private readonly IMessageStream messageStream = messageStream;
        private readonly FarmAppSettings farmApp = farmApp;
        /// <summary>
        /// Checked here because CreateReleaseManifestQuery builds a second API client with this
        /// provider, so a null provider fails during construction.
        /// </summary>
        private readonly IYummyApiTokenProvider tokenProvider = tokenProvider ?? throw new ArgumentNullException(nameof(tokenProvider));
        /// <summary>
        /// These web query fields are built from the apiClient constructor argument as the object
        /// is created. They hold no local store, and the same instance goes to every screen that
        /// receives them.
        /// </summary>
        private readonly Yummy.List.IFruitGradeQuery gradeQuery = new FruitGradeWebQuery(apiClient);
        private readonly Yummy.List.IFruitSizeQuery sizeQuery = new FruitSizeWebQuery(apiClient);
        /// <summary>
        /// activityQuery, cultivarQuery and divisionQuery are assigned in ComposeQueriesAndSyncers;
        /// any screen composed before that call would receive null for them.
        /// </summary>
        private Yummy.Work.IActivityQuery activityQuery;
        private Yummy.List.ICultivarQuery cultivarQuery;
        private Yummy.List.IDivisionQuery divisionQuery;
        private readonly Yummy.List.IPunnetTypeQuery punnetQuery = new PunnetTypeWebQuery(apiClient);
        private Yummy.Types.IBasicQuery<Yummy.Equipment.Vehicle, Guid> vehicleQuery;
        private Yummy.Packing.PunnetIssue.IPunnetIssueQuery punnetIssueQuery;
        private readonly Yummy.Packing.ITrayPackingQuery trayPackingQuery = new TrayPackingWebQuery(apiClient);
        /// <summary>
        /// Declared as IEmployeeClient but filled with an EmployeeLocalQuery. The barcode screen
        /// casts it back with as, and the Blazor host receives it cast to IEmployeeQuery.
        /// </summary>
        private Yummy.Employees.IEmployeeClient employeeQuery;
        /// <summary>
        /// After ComposeQueriesAndSyncers, one WorkLocalQuery object sits here and also in
        /// workQuery and activityQuery, so all three fields refer to the same instance.
        /// </summary>
        private Yummy.Client.Work.WorkLocalQuery timesheetQuery;
        private Yummy.Client.Packing.PalletLocalQuery palletQuery;
        private Yummy.Client.Sales.SaleLocalQuery saleQuery;
        private readonly Yummy.List.ICustomerQuery customerQuery = new CustomerWebQuery(apiClient);
        private readonly Yummy.Contractors.IContractorQuery contractorQuery = new Yummy.Client.Contractors.ContractorWebQuery(apiClient);
        private readonly Yummy.Agronomy.IFieldQuery fieldQuery = new FieldWebQuery(apiClient);
        /// <summary>
        /// A separate FieldWebQuery instance from fieldQuery. The fields setup page uses this one,
        /// while the harvest, agronomy, financial and picking units screens use fieldQuery.
        /// </summary>
        private readonly Yummy.Agronomy.IFieldQuery fieldWebQuery = new FieldWebQuery(apiClient);
        /// <summary>
        /// The SQLite-backed field summary query, keyed by field number. The field and row barcode
        /// sheets read from it rather than from the web field queries.
        /// </summary>
        private SimpleLocalQuery<Yummy.Agronomy.FieldSummary, int> fieldLocalQuery;
        private Yummy.Client.Agronomy.BlockLocalQuery blockQuery;
        private TrayDefinitionLocalQuery trayDefinitionLocalQuery;
        private readonly Yummy.List.ILocationQuery locationQuery = new LocationWebQuery(apiClient);
        private readonly Yummy.List.IRunnerGrowerQuery runnerGrowerQuery = new RunnerGrowersWebQuery(apiClient);
        private readonly Yummy.Performance.IPerformanceQuery performanceQuery = new PerformanceWebQuery(apiClient);
        private readonly Yummy.Agronomy.IProductionQuery productionQuery = new ProductionWebQuery(apiClient);
        private readonly Yummy.Sales.ISalesReportingQuery salesReportingQuery = new SalesReportingWebQuery(apiClient);
        private readonly Yummy.Picking.IPickingQuery pickingQuery = new PickingWebQuery(apiClient);
        private readonly Yummy.Client.Picking.DailyPickingWebQuery pickStatsQuery = new DailyPickingWebQuery(apiClient);
        private readonly IPayrunQuery payrunQuery = new PayrunWebQuery(apiClient);
        private readonly IPayslipQuery payslipQuery = new PayslipWebQuery(apiClient);
        private readonly ISuperQuery superQuery = new SuperWebQuery(apiClient);
        private readonly IOrgConfigQuery orgConfigQuery = new OrgConfigWebQuery(apiClient);
        private readonly Yummy.Client.Employees.BSBValidationQuery bsbQuery = new BSBValidationQuery(apiClient);

        private Yummy.Work.IWorkQuery workQuery;
        private readonly Yummy.Picking.ICageQuery cageQuery = new CageWebQuery(apiClient, logger);
        private readonly IPayItemQuery payItemLiveQuery = new PayItemLiveWebQuery(apiClient);
        private readonly IPayItemQuery payItemPayslipQuery = new PayItemPayslipWebQuery(apiClient);
        private readonly Yummy.Client.Work.TagNumberWebQuery tagNumberQuery = new TagNumberWebQuery(apiClient);
        private readonly Yummy.Employees.IEmployeeReportQuery employeeReportQuery = new EmployeeReportWebQuery(apiClient);
        private readonly Yummy.Client.Performance.HourlySessionWebQuery hourlySessionQuery = new HourlySessionWebQuery(apiClient);
        private readonly Yummy.Client.Performance.PackPunnetSessionWebQuery packPunnetSessionQuery = new PackPunnetSessionWebQuery(apiClient);
        private readonly Yummy.Client.Performance.PackTraySessionWebQuery packTraySessionQuery = new PackTraySessionWebQuery(apiClient);
        private readonly Yummy.Client.Performance.PickSessionWebQuery pickSessionQuery = new PickSessionWebQuery(apiClient);
        private readonly Yummy.Client.Performance.PieceSessionWebQuery pieceSessionQuery = new PieceSessionWebQuery(apiClient);
        /// <summary>
        /// Built at the end of ComposeQueriesAndSyncers by combining the five session web queries.
        /// The payroll overview and the Perf Period sheet receive it.
        /// </summary>
        private Yummy.Performance.FullSessionQuery fullSessionQuery;
        private readonly Yummy.Client.Performance.LightSessionWebQuery lightSessionQuery = new LightSessionWebQuery(apiClient);
        /// <summary>
        /// Delegates to a syncer's pull method, captured in ComposeQueriesAndSyncers. Four point at
        /// PullAll and are handed to setup pages. peopleSyncerHandle points at the employee
        /// syncer's PullChanges and goes to the LocalDataRefreshCoordinator.
        /// </summary>
        private Func<Task<Yummy.Types.ResultMessage>> punnetTypeSyncerHandle;
        private Func<Task<Yummy.Types.ResultMessage>> cultivarSyncerHandle;
        private Func<Task<Yummy.Types.ResultMessage>> activitySyncerHandle;
        private Func<Task<Yummy.Types.ResultMessage>> trayDefinitionSyncerHandle;
        private Func<Task<Yummy.Types.ResultMessage>> peopleSyncerHandle;
        private readonly IPayrollCostQuery payrollCostQuery = new PayrollCostWebQuery(apiClient);
        /// <summary>
        /// Created with the local user configuration and the logger, then passed to the shed sale
        /// work sheet.
        /// </summary>
        private readonly SaleNoteLocalGenerator saleNoteGenerator = new SaleNoteLocalGenerator(localUserConfig, logger);
        private readonly CommandWebQuery commandWebQuery = new CommandWebQuery(apiClient);
        /// <summary>
        /// One settings query serves LoadPerformanceScreenConfiguration, the performance pages, the
        /// financial overview, the sale office sheet and the performance screen setup page.
        /// </summary>
        private readonly IAppSettingsQuery settingsQuery = new AppSettingsWebQuery(apiClient, messageStream, logger);
        /// <summary>
        /// Compose creates eventSyncer and syncMaster, and Dispose stops or disposes them and then
        /// clears them. The pallet factory and the refresh coordinator receive a lambda that reads
        /// eventSyncer when it is called, not the value at the time they are built.
        /// </summary>
        private IEventSyncer eventSyncer;
        private ISyncMaster syncMaster;
        /// <summary>
        /// Kept so Dispose can end the block DataChanged subscription, which asks the Blazor host
        /// to refresh its block setup page.
        /// </summary>
        private IDisposable blockSyncRefreshSubscription;
        private LocalDataRefreshCoordinator localDataRefreshCoordinator;
        private MainViewModel mainVM;
        /// <summary>
        /// Set at the start of Dispose so that a second call returns at once.
        /// </summary>
        private bool isDisposed;

        private readonly FmsBlazorHostState blazorHostState = blazorHostState;
        private readonly DashboardCompositionService dashboardCompositionService = dashboardCompositionService ?? throw new ArgumentNullException(nameof(dashboardCompositionService));
        private readonly string logFilePath = logFilePath;
        /// <summary>
        /// Default brush name. ComposeAppScreens overwrites it from the organisation code before
        /// any screen is built.
        /// </summary>
        private string commonIcon = "strawberryBrush";

        /// <summary>
        /// Lists the sync domains the client keeps locally and when each one runs. SmallRequired
        /// reference lists (division, activity, cultivar, punnet type, field summary) are full
        /// clean lists needed before work starts. SmallOptional lists (grade, size, tray
        /// definition) are also full lists. Employees, timesheets and packed trays run in the
        /// WindowRequired phase with their own window kinds, and so do the packing punnets (mutable
        /// records of the last 28 days). Blocks, pallets and sales are mutable
        /// records synced in the background over long windows. The window kind strings are passed
        /// on as given.
        /// </summary>
        private static IEnumerable<PolicySyncItem> CreateFmsPolicySyncItems(
            ISyncSlave divSyncSlave,
            ISyncSlave gradeSyncSlave,
            ISyncSlave sizeSyncSlave,
            ISyncSlave punnetTypeSyncSlave,
            ISyncSlave activitySyncSlave,
            ISyncSlave cultSyncSlave,
            ISyncSlave employeeSyncSlave,
            ISyncSlave timesheetSyncSlave,
            ISyncSlave packedTraySyncSlave,
            ISyncSlave fieldSummarySyncSlave,
            ISyncSlave trayDefSyncSlave,
            ISyncSlave palletSyncSlave,
            ISyncSlave saleSyncSlave,
            ISyncSlave blockSyncSlave,
            ISyncSlave packingPunnetSyncSlave)
        {
            // All fifteen items go through CreatePolicySyncItem, so each line here sets only the
            // domain, shape, window kind and phase. Adding a domain takes a new parameter, a
            // syncer argument at the call site and a line in this list.
            return
            [
                CreatePolicySyncItem(divSyncSlave, "division", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
                CreatePolicySyncItem(activitySyncSlave, "activity", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
                CreatePolicySyncItem(cultSyncSlave, "cultivar", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
                CreatePolicySyncItem(punnetTypeSyncSlave, "punnet-type", SyncShape.CleanList, "all", SyncPhase.SmallRequired),
                CreatePolicySyncItem(fieldSummarySyncSlave, "field-summary", SyncShape.CleanList, "all/current-summary", SyncPhase.SmallRequired),
                CreatePolicySyncItem(gradeSyncSlave, "fruit-grade", SyncShape.CleanList, "all", SyncPhase.SmallOptional),
                CreatePolicySyncItem(sizeSyncSlave, "fruit-size", SyncShape.CleanList, "all", SyncPhase.SmallOptional),
                CreatePolicySyncItem(trayDefSyncSlave, "tray-definition", SyncShape.CleanList, "all", SyncPhase.SmallOptional),
                CreatePolicySyncItem(employeeSyncSlave, "employee", SyncShape.MixedLiveReferenceList, "modified-time-fresh", SyncPhase.WindowRequired),
                CreatePolicySyncItem(timesheetSyncSlave, "timesheet", SyncShape.AppendEvidence, "28-day-window-after-sequence", SyncPhase.WindowRequired),
                CreatePolicySyncItem(packedTraySyncSlave, "packed-tray", SyncShape.AppendEvidence, "28-day-window-after-sequence", SyncPhase.WindowRequired),
                CreatePolicySyncItem(packingPunnetSyncSlave, "packing-punnet", SyncShape.MutableRecord, "28-day-window", SyncPhase.WindowRequired),
                CreatePolicySyncItem(blockSyncSlave, "block", SyncShape.MutableRecord, "20-year-window", SyncPhase.Background),
                CreatePolicySyncItem(palletSyncSlave, "pallet", SyncShape.MutableRecord, "2-year-window", SyncPhase.Background),
                CreatePolicySyncItem(saleSyncSlave, "sale", SyncShape.MutableRecord, "20-year-window", SyncPhase.Background)
            ];
        }

        private static PolicySyncItem CreatePolicySyncItem(
            ISyncSlave syncer,
            string domain,
            SyncShape shape,
            string windowKind,
            SyncPhase phase)
        {
            // AllowsFutureHorizon, the Normal retry class and DefaultEnabled are fixed for every
            // domain. The refresh period and maximum offline time are copied from the syncer, so
            // they follow whatever each syncer was constructed with in ComposeQueriesAndSyncers.
            var domainInfo = new SyncDomainInfo(domain, syncer.Title, shape, windowKind, AllowsFutureHorizon: false);
            var policy = new AppSyncPolicy(domain, phase, syncer.RefreshPeriod, syncer.MaxTimeOffline, RetryClass: "Normal", DefaultEnabled: true);
            return new PolicySyncItem(syncer, domainInfo, policy);
        }
        /// <summary>
        /// Prepares the SQLite farm database at dbPath, which every local datastore and the client
        /// event store open. The context is disposed when the method returns.
        /// </summary>
        public async Task EnsureFarmDBCreatedAsync()
        {
            logger.LogInfo("FMS farm DB: ensuring database {0}", dbPath);
            using var db = new ClientDataStoreContext(dbPath);
            // If the DB already exists but predates EF migration history,
            // wipe it and let migrations recreate it.
            if (db.DatabaseExists() && !await db.IsCreatedWithMigrations())
            {
                db.WipeTheDatabase();
                await db.Database.MigrateAsync();
                logger.LogInfo("FMS farm DB: legacy database wiped and migrated {0}", dbPath);
            }
            else
            {
                // EF Core's MigrateAsync creates the database when the file does not exist and
                // applies any pending migrations. This branch therefore covers both a new database
                // and one already under migration history.
                await db.Database.MigrateAsync();
                logger.LogInfo("FMS farm DB: database migrated {0}", dbPath);
            }
        }
        private Yummy.Client.Central.AppReleaseManifestWebQuery CreateReleaseManifestQuery()
        {
            // A separate API client is built from the current connections' ApiRoot with the same
            // logger, message stream and token provider. The release manifest query gets that
            // client and the "agrapi" value as written.
            var clientCloudConnections = connectionManager.Connections;
            var clientCloudClient = new YummyWebApiClient(new Uri(clientCloudConnections.ApiRoot), logger, messageStream, tokenProvider);
            return new AppReleaseManifestWebQuery(clientCloudClient, "agrapi");
        }
        /// <summary>
        /// Builds the farm's local queries with the syncers that fill them, starts the policy sync
        /// master, builds the event syncer (SyncStatusViewModel starts it), hands the farm to the
        /// Blazor host, loads the performance screen settings and composes the screens into the main
        /// view model. The main view model runs the first sync when it is initialised.
        /// </summary>
        public async Task<MainViewModel> Compose()
        {
            logger.LogInfo("FMS farm open: composing queries and syncers for {0}", organisation.Code);
            // This must run first, because it assigns the local query fields, the syncer handles
            // and blockQuery. SetFarm, the refresh coordinator and the screens below all read
            // those fields.
            var syncItems = this.ComposeQueriesAndSyncers();
            this.syncMaster = new PolicySyncMaster(syncItems, connectionManager, logger);

            // The client event store opens the same database file as the farm datastores.
            var eventStore = new ClientEventStore(dbPath, logger);
            // As AzureEventStoreSyncer.UpdateAzureMessenger: AMQP over web sockets, so port 443 suffices.
            var busOptions = new Azure.Messaging.ServiceBus.ServiceBusClientOptions { TransportType = Azure.Messaging.ServiceBus.ServiceBusTransportType.AmqpWebSockets };
            // The FieldBusSender connection string and the FieldAppQueueName queue name are read
            // from connectionManager once, when Compose runs.
            var busSender = new Azure.Messaging.ServiceBus.ServiceBusClient(connectionManager.Connections.FieldBusSender, busOptions).CreateSender(connectionManager.Connections.FieldAppQueueName);
            var busClient = new Talredex.Client.Azure.AzureServiceBusClientV2(Yummy.Serialisation.Utils.GetSerializer(), busSender, logger);
            // The event syncer is tagged with the running version, process id, organisation code,
            // user name and station name. It keeps connectionManager itself rather than a snapshot
            // of its connections.
            this.eventSyncer = new AzureEventStoreSyncer(busClient, farmApp.CurrentVersion.ToString(), eventStore, messageStream, logger,
                Environment.ProcessId, organisation.Code, yu.Username, farmApp.StationName, connectionManager);
            // Consumers are registered after eventSyncer is assigned, so the registration receives
            // the live syncer instance.
            MessageConfig.RegisterMainStreamConsumers(messageStream, eventStore, eventSyncer, organisation, new CommandWebClient(apiClient), logger);
            // peopleSyncerHandle is passed as a value, so ComposeQueriesAndSyncers must already
            // have set it. eventSyncer is passed as a lambda and read whenever the coordinator
            // calls it.
            this.localDataRefreshCoordinator = new LocalDataRefreshCoordinator(messageStream, () => this.eventSyncer, this.peopleSyncerHandle, logger);

            // Awaited before SetFarm because the host state receives the dashboard composition
            // together with the farm's queries.
            var dashboardComposition = await dashboardCompositionService.ComposeAsync(farmApp, workerQuery);
            // The Blazor host gets the same query instances the WPF screens use, including the
            // block query whose syncer triggers its block page refresh. employeeQuery is cast with
            // as, so SetFarm would receive null if that object were not an IEmployeeQuery.
            blazorHostState.SetFarm(farmApp, apiClient, lightSessionQuery, productionQuery, punnetIssueQuery, syncMaster,
                employeeQuery as Yummy.Employees.IEmployeeQuery, contractorQuery, messageStream, commander, connectionManager.Connections,
                blockQuery, locationQuery, cultivarQuery, runnerGrowerQuery, dashboardComposition);

            // Awaited before ComposeAppScreens because ComposePerformanceScreen reads
            // performanceScreenConfiguration when it builds its pages. Without this call the field
            // keeps the defaults resolved with no user.
            await this.LoadPerformanceScreenConfiguration();
            var screens = this.ComposeAppScreens();
            // The updater gets the process architecture in lower case from
            // RuntimeInformation.ProcessArchitecture, for example "x64" or "arm64".
            var updater = new FMSUpdateService(farmApp, connectionManager.Connections, logger,
                System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant(), this.CreateReleaseManifestQuery());

            // Kept in a field so that Dispose can dispose it first.
            this.mainVM = new MainViewModel(syncMaster, eventSyncer, screens, updater, messageStream, logger, logFilePath);
            return this.mainVM;
        }

        /// <summary>
        /// Each reference list is kept in the farm database and answered from a memory store that
        /// its syncer refreshes, so the local query and the syncer share the store pair. The keep
        /// windows are the ones the sync policy names: 28 days of timesheets and packed trays, two
        /// years of pallets, twenty years of blocks and sales.
        /// </summary>
        private IEnumerable<PolicySyncItem> ComposeQueriesAndSyncers()
        {
            // Three timing pairs are set here. Reference lists refresh every 30 minutes and allow
            // 30 days offline, window data uses 5 minutes and 1 day, and background data uses 10
            // minutes and 7 days. twentyYears is 365 × 20 = 7,300 days with no leap days, about
            // five days short of twenty calendar years.
            var listRefresh = TimeSpan.FromMinutes(30);
            var listOffline = TimeSpan.FromDays(30);
            var windowRefresh = TimeSpan.FromMinutes(5);
            var windowOffline = TimeSpan.FromDays(1);
            var backgroundRefresh = TimeSpan.FromMinutes(10);
            var backgroundOffline = TimeSpan.FromDays(7);
            var twentyYears = TimeSpan.FromDays(365 * 20);

            // The datastore and memory store are keyed by DivisionCode. The same two instances go
            // to both DivisionLocalQuery and DivisionSyncSlave, so whatever the syncer writes into
            // them is what divisionQuery reads.
            var divStore = new SqliteBasicDatastore<Yummy.List.Division, string>(dbPath, logger, a => a.DivisionCode);
            var divMemory = new BasicMemoryStore<Yummy.List.Division, string>(a => a.DivisionCode);
            this.divisionQuery = new DivisionLocalQuery(divStore, divMemory);
            var divSyncer = new DivisionSyncSlave(divStore, divMemory, apiClient, new DivisionWebQuery(apiClient), logger, listOffline, listRefresh, "Divisions");

            // The grade, size and punnet type syncers each get their own new stores, which no
            // local query built here reads. The screens use the web query fields for these lists.
            var gradeSyncer = new FruitGradeSyncSlave(new FruitGradeDataStore(dbPath, logger), new FruitGradeMemoryStore(), apiClient, new FruitGradeWebQuery(apiClient), logger, listOffline, listRefresh, "Fruit grades");
            var sizeSyncer = new FruitSizeSyncSlave(new FruitSizeDataStore(dbPath, logger), new FruitSizeMemoryStore(), apiClient, new FruitSizeWebQuery(apiClient), logger, listOffline, listRefresh, "Fruit sizes");
            var punnetTypeSyncer = new PunnetTypeSyncSlave(new PunnetTypeDataStore(dbPath, logger), new PunnetTypeMemoryStore(), apiClient, new PunnetTypeWebQuery(apiClient), logger, listOffline, listRefresh, "Punnet types");
            // The packing price setup page receives this PullAll delegate.
            this.punnetTypeSyncerHandle = punnetTypeSyncer.PullAll;

            var cultStore = new SqliteBasicDatastore<Yummy.List.Cultivar, Guid>(dbPath, logger, a => a.CultivarGuid);
            var cultMemory = new BasicMemoryStore<Yummy.List.Cultivar, Guid>(a => a.CultivarGuid);
            this.cultivarQuery = new CultivarLocalQuery(cultStore, cultMemory);
            var cultSyncer = new CultivarSyncSlave(cultStore, cultMemory, apiClient, new CultivarWebQuery(apiClient), logger, listOffline, listRefresh, "Cultivars");
            this.cultivarSyncerHandle = cultSyncer.PullAll;

            // Keyed by FieldNumber, an int, which matches the SimpleLocalQuery type the barcode
            // sheets read.
            var fieldSummaryStore = new SqliteBasicDatastore<Yummy.Agronomy.FieldSummary, int>(dbPath, logger, a => a.FieldNumber);
            var fieldSummaryMemory = new BasicMemoryStore<Yummy.Agronomy.FieldSummary, int>(a => a.FieldNumber);
            this.fieldLocalQuery = new SimpleLocalQuery<Yummy.Agronomy.FieldSummary, int>(fieldSummaryStore, fieldSummaryMemory);
            var fieldSummarySyncer = new FieldSummarySyncSlave(fieldSummaryStore, fieldSummaryMemory, apiClient, new FieldWebQuery(apiClient), logger, listOffline, listRefresh, "Fields");

            var trayDefStore = new TrayDefinitionDatastore(dbPath, logger);
            var trayDefMemory = new BasicMemoryStore<Yummy.Picking.TrayDefinition, int>(a => a.Id);
            this.trayDefinitionLocalQuery = new TrayDefinitionLocalQuery(trayDefStore, trayDefMemory);
            var trayDefSyncer = new TrayDefinitionSyncSlave(trayDefStore, trayDefMemory, apiClient, new TrayDefinitionWebQuery(apiClient), logger, listOffline, listRefresh, "Tray definitions");
            this.trayDefinitionSyncerHandle = trayDefSyncer.PullAll;

            var vehicleStore = new SqliteBasicDatastore<Yummy.Equipment.Vehicle, Guid>(dbPath, logger, a => a.VehicleGuid);
            this.vehicleQuery = new SimpleLocalQuery<Yummy.Equipment.Vehicle, Guid>(vehicleStore, new BasicMemoryStore<Yummy.Equipment.Vehicle, Guid>(a => a.VehicleGuid));

            // The activity datastore and memory store are shared by ActivitiesSyncSlave and by the
            // SimpleLocalQuery nested inside WorkLocalQuery.
            var activityStore = new ActivitiesDatastore(dbPath, logger);
            var activityMemory = new ActivitiesMemoryStore();
            var activitySyncer = new ActivitiesSyncSlave(activityStore, activityMemory, apiClient, new TimesheetActivityWebQuery(apiClient), logger, listOffline, listRefresh, "Activities");
            this.activitySyncerHandle = activitySyncer.PullAll;
            // The timesheet datastore, memory store and syncer each take the same 28-day span, in
            // step with the "28-day-window-after-sequence" label in the policy list. Keep the
            // three values equal when changing the span.
            var timesheetStore = new TimesheetDatastore(dbPath, logger, TimeSpan.FromDays(28));
            var timesheetMemory = new TimesheetMemoryStore(TimeSpan.FromDays(28));
            var timesheetWebQuery = new TimesheetWebQuery(apiClient);
            // WorkLocalQuery gets the timesheet datastore and web query but not timesheetMemory,
            // which only the syncer holds.
            this.timesheetQuery = new WorkLocalQuery(new SimpleLocalQuery<Yummy.Work.TimesheetActivity, int>(activityStore, activityMemory), timesheetStore, timesheetWebQuery);
            this.workQuery = this.timesheetQuery;
            this.activityQuery = this.timesheetQuery;
            var timesheetSyncer = new TimesheetSyncSlave(timesheetStore, timesheetMemory, apiClient, timesheetWebQuery, logger, windowOffline, windowRefresh, TimeSpan.FromDays(28), "Timesheets");

            var employeeStore = new EmployeeDataStore(dbPath, logger);
            var employeeMemory = new EmployeeMemoryStore();
            // The photo client reads the AzurePhotoBlobStorage connection and is scoped by
            // organisation code. Subscribing it to messageStream routes
            // UploadEmployeePhotoOperation messages to it.
            var employeePhotos = new Yummy.Client.Azure.EmployeeAzureClient(connectionManager.Connections.Get(ConnectionKeys.AzurePhotoBlobStorage), organisation.Code, logger);
            messageStream.Subscribe<UploadEmployeePhotoOperation>(employeePhotos);
            var employees = new EmployeeLocalQuery(employeeStore, employeeMemory, new EmployeeWebQuery(apiClient), employeePhotos);
            // EmployeeLocalQuery is subscribed to five message types, so deactivation, activation,
            // express creation, contractor and summary messages reach the local employee query as
            // they are published.
            messageStream.Subscribe<DeactivateEmployeeCommand>(employees);
            messageStream.Subscribe<EmployeeActivatedEvent>(employees);
            messageStream.Subscribe<ExpressEmployeeCreatedOperation>(employees);
            messageStream.Subscribe<NotifyContractorChangedOperation>(employees);
            messageStream.Subscribe<NotifySummaryChangedOperation>(employees);
            this.employeeQuery = employees;
            // This syncer pulls through a batch employee summary web query. Its PullChanges, not a
            // full pull, becomes peopleSyncerHandle.
            var employeeSyncer = new FreshEmployeeSyncSlave(employeeStore, employeeMemory, apiClient, new EmployeeSummarySyncBatchWebQuery(apiClient), logger, windowOffline, windowRefresh, "Employees");
            this.peopleSyncerHandle = employeeSyncer.PullChanges;

            // trayPackingQuery is cast to TrayPackingWebQuery; the cast holds because the field
            // was created as that type. The memory store is keyed by PackingTrayId and also takes
            // PackedAt and EmployeeId selectors along with the 28-day span.
            var packedTraySyncer = new PackedTraySyncSlave(new PackedTrayDatastore(dbPath, logger, TimeSpan.FromDays(28)),
                new SeriousMemoryStore<Yummy.Packing.PackedTray>(a => a.PackingTrayId, a => a.PackedAt, a => a.EmployeeId, TimeSpan.FromDays(28)), apiClient, (TrayPackingWebQuery)trayPackingQuery, logger, windowOffline, windowRefresh, TimeSpan.FromDays(28), "Packed trays");

            // The factory returns the local query and the syncer as a pair. The cast to
            // BlockLocalQuery throws InvalidCastException if the factory returns any other type.
            var (blocks, blockSyncer) = new BlockDataFactory(dbPath, apiClient, logger, backgroundOffline, backgroundRefresh, twentyYears).Create();
            this.blockQuery = (BlockLocalQuery)blocks;
            // Blazor's block setup page shows blocks from the local store, so it reloads after each
            // block sync that changed them.
            this.blockSyncRefreshSubscription = blockSyncer.DataChanged.Subscribe(_ => blazorHostState.RequestBlocksSetupRefresh());

            // Both pallet spans are 365 × 2 = 730 days. Create receives a lambda for eventSyncer
            // because Compose assigns eventSyncer only after this method returns.
            var palletFactory = new PalletDataFactory(dbPath, apiClient, logger, backgroundOffline, backgroundRefresh, TimeSpan.FromDays(365 * 2), TimeSpan.FromDays(365 * 2), organisation.Code);
            var (pallets, palletSyncer) = palletFactory.Create(messageStream, farmApp, () => this.eventSyncer);
            // RegisterEvents is given messageStream. The CentralNumberStore the factory exposes is
            // kept for the shed screen.
            palletFactory.RegisterEvents(messageStream);
            this.palletQuery = pallets;
            this.centralNumberStore = palletFactory.CentralNumberStore;

            // Sales have no SQLite store here. SaleLocalQuery sits on the central sale web query
            // and a memory store, and the syncer is built over that query instead of a separate
            // datastore.
            this.saleQuery = new SaleLocalQuery(new CentralSaleWebQuery(apiClient), new MemorySaleStore(), this.customerQuery);
            var saleSyncer = new SaleSyncSlave(this.saleQuery, backgroundOffline, backgroundRefresh, "Sales");

            // The packing punnet store, memory store and syncer share the 28-day span.
            // PunnetIssueLocalQuery and PackingPunnetSyncSlave receive the same store and memory
            // instances.
            var punnetStore = new Yummy.Client.Packing.PunnetIssue.PackingPunnetDatastore(dbPath, logger, TimeSpan.FromDays(28));
            var punnetMemory = new Yummy.Client.Packing.PunnetIssue.PackingPunnetMemStore(TimeSpan.FromDays(28));
            var punnetWebQuery = new Yummy.Client.Packing.PunnetIssue.PunnetIssueWebQuery(apiClient);
            var punnets = new Yummy.Client.Packing.PunnetIssue.PunnetIssueLocalQuery(punnetStore, punnetWebQuery, punnetMemory);
            // Subscribed to the balance opened, punnets issued and balance closed events, so those
            // messages reach the punnet query as they are published.
            messageStream.Subscribe<Yummy.Packing.PunnetIssue.PunnetBalanceOpenedEvent>(punnets);
            messageStream.Subscribe<Yummy.Packing.PunnetIssue.PunnetsIssuedEvent>(punnets);
            messageStream.Subscribe<Yummy.Packing.PunnetIssue.PunnetBalanceClosedEvent>(punnets);
            this.punnetIssueQuery = punnets;
            var packingPunnetSyncer = new PackingPunnetSyncSlave(punnetStore, punnetMemory, apiClient, punnetWebQuery, logger, windowOffline, windowRefresh, TimeSpan.FromDays(28), "Packing punnets");
            this.fullSessionQuery = new Yummy.Performance.FullSessionQuery(hourlySessionQuery, packPunnetSessionQuery, packTraySessionQuery, pickSessionQuery, pieceSessionQuery);

            // The fifteen arguments fill fifteen parameters of the same ISyncSlave type by
            // position. The compiler cannot catch two swapped syncers, and a swap would attach a
            // syncer to the wrong domain and phase, so keep this order matched to the parameter
            // list.
            return CreateFmsPolicySyncItems(divSyncer, gradeSyncer, sizeSyncer, punnetTypeSyncer, activitySyncer, cultSyncer, employeeSyncer,
                timesheetSyncer, packedTraySyncer, fieldSummarySyncer, trayDefSyncer, palletSyncer, saleSyncer, blockSyncer, packingPunnetSyncer);
        }
        /// <summary>
        /// Builds the menu list that MainViewModel receives. Home is added first with no filter.
        /// The entries in the local screens list go in only when ou.HasPermission passes for their
        /// Permission. Work, people, performance, setup, barcodes and the page lab are appended
        /// after that, each only when its compose method returned a screen. Menu order is the order
        /// of the Add calls.
        /// </summary>
        List<IScreen> ComposeAppScreens( )
        {
            // Three listed organisation codes get the blueberry brush and every other code gets
            // the strawberry brush. The result is stored in the field and used for each Screen
            // built here.
            var commonIcon = organisation.Code switch
            {
                "velnezo" => "blueberryBrush",
                "zallatia" => "blueberryBrush",
                "evvalia" => "blueberryBrush",
                _ => "strawberryBrush",
            };
            this.commonIcon = commonIcon;
            var screens = new List<IScreen>();
            var menu = new List<IScreen>();

            menu.Add(new Screen(1, "home", "Manage", "Home", commonIcon, "finance", this.ComposeHomeScreen()));
            screens.Add(new Screen(12, "financial", "Manage", "Financial", commonIcon, "finance", this.ComposeFinancialScreen()));
            screens.Add(new Screen(71, "harvest", "Manage", "Harvest", commonIcon, "agronomy", this.ComposeHarvestScreen()));
            screens.Add(new Screen(72, "production", "Manage", "Production", commonIcon, "shed", this.ComposeProductionScreen()));

            
            // ComposePayrollScreen returns null without the "payroll" permission, so a payroll
            // entry must pass both that check and the Permission filter below.
            var payScreen = this.ComposePayrollScreen( ou );
            if (payScreen != null)
                screens.Add(new Screen(40, "payroll", "Payroll", "Payroll", commonIcon, "payroll", payScreen));

            screens.Add(new Screen(30, "sales", "Sales", "Sales", commonIcon, "sales", this.ComposeSalesScreen()));
            screens.Add(new Screen(90, "shed", "Sales", "Shed", commonIcon, "shed", this.ComposeShedScreen()));

            // Where is lazy, but AddRange enumerates it straight away, so the filter runs against
            // ou's permissions at this point.
            var standardScreens = screens.Where(x => ou.HasPermission(x.Permission));
            menu.AddRange(standardScreens);

            var workScreen = this.ComposeWorkScreen(ou);
            if (workScreen != null)
                menu.Add(new Screen(20, "work", "Payroll", "Work", commonIcon, "work", workScreen));
            var personScreen = this.ComposePeopleScreen(ou);
            if (personScreen != null)
                menu.Add(new Screen(15, "people", "Payroll", "People", commonIcon, "people", personScreen));

            var performanceScreen = this.ComposePerformanceScreen(ou);
            if (performanceScreen != null)
                menu.Add(new Screen(80, "performance", "Payroll", "Performance", commonIcon, "agronomy", performanceScreen));

            var qualityScreen = this.ComposeQualityScreen(ou);
          
            var setupScreen = this.ComposeSetupScreen();
            if (setupScreen != null)
                menu.Add(new Screen(400, "setup", "Settings", "Setup", commonIcon, "setup", setupScreen));

            var barcodeScreen = this.ComposeBarcodeScreen(ou);
            if (barcodeScreen != null)
                menu.Add(new Screen(350, "barcodes", "Settings", "Barcodes", commonIcon, "setup", barcodeScreen));

            // Both conditions are needed: the FMS_ENABLE_PAGE_SHELL_LAB variable set to "1" and
            // ou.HasPermission("setup").
            if (IsPageShellWalkthroughEnabled() && ou.HasPermission("setup"))
            {
                menu.Add(new Screen(360, "page-lab", "Settings", "Page Lab", commonIcon, "setup", ComposePageWalkthroughScreen()));
            }

            return menu;
        }
        /// <summary>
        /// Tears down in this order: main view model, event syncer, block refresh subscription,
        /// Blazor farm state, sync master. A failure in any try-wrapped step is logged at info
        /// level with the exception, and the later steps still run. Each field is set to null after
        /// its step.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Set before any teardown, so a second call returns at the check above even if an
            // unwrapped step below throws.
            isDisposed = true;
            logger.LogInfo("FMS farm close: disposing farm service for {0}", organisation.Code);
            try
            {
                mainVM?.Dispose();
                logger.LogInfo("FMS farm close: main view model disposed for {0}", organisation.Code);
            }
            catch (Exception ex)
            {
                logger.LogInfo("FMS farm close: main view model cleanup failed for {0}: {1}", organisation.Code, ex);
            }
            finally
            {
                mainVM = null;
                try
                {
                    eventSyncer?.Stop();
                    logger.LogInfo("FMS farm close: event syncer stopped for {0}", organisation.Code);
                }
                catch (Exception ex)
                {
                    logger.LogInfo("FMS farm close: event syncer stop failed for {0}: {1}", organisation.Code, ex);
                }
                eventSyncer = null;
                localDataRefreshCoordinator = null;
                blockSyncRefreshSubscription?.Dispose();
                blockSyncRefreshSubscription = null;
                // ClearFarm runs before the sync master is disposed; Compose handed the host state
                // this syncMaster.
                blazorHostState?.ClearFarm();
                try
                {
                    // The property pattern skips a null sync master and one already disposed, so
                    // this method does not dispose it twice.
                    if (syncMaster is { IsDisposed: false })
                    {
                        syncMaster.Dispose();
                        logger.LogInfo("FMS farm close: sync master disposed for {0}", organisation.Code);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogInfo("FMS farm close: sync master dispose failed for {0}: {1}", organisation.Code, ex);
                }
                syncMaster = null;
                logger.LogInfo("FMS farm close: farm service disposed for {0}", organisation.Code);
            }
        }
        /// <summary>
        /// The home view model is created on the first read of the Lazy's Value and receives the
        /// Blazor host state.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeHomeScreen()
        {
            return new Lazy<INavigationAware>(() =>
            {
                var home = new HomeViewModel(this.farmApp, this.localUserConfig, blazorHostState);
                return home;
            });
        }
        Lazy<Yummy.Client.UI.INavigationAware> ComposeReportScreen()
        {
            return null;
        }
        /// <summary>
        /// Returns null without the "payroll" permission, and ComposeAppScreens then adds no
        /// payroll entry. All seven page view models are constructed here at compose time, and only
        /// the PayrollViewModel holding them waits for the Lazy. Each PaygWebQuery is a separate
        /// new instance.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposePayrollScreen(OrgUser ou )
        {
            if (!ou.HasPermission("payroll"))
                return null;

            var pgp = new PayrollOverViewModel(farmApp, messageStream, payrunQuery, contractorQuery, commandWebQuery, fullSessionQuery, locationQuery);
            var singleSheet = new PaymentSummaryViewModel(new PaygWebQuery(this.apiClient),  contractorQuery, messageStream,logger, farmApp);
            var paSheet = new BrowsePayslipsViewModel(farmApp,  messageStream, contractorQuery,employeeQuery, payslipQuery, orgConfigQuery, logger, workQuery, locationQuery, orgQuery, divisionQuery);
            var singleTouchSheet = new SingleTouchViewModel(farmApp, messageStream, contractorQuery, employeeQuery, payrunQuery, payslipQuery, logger, orgConfigQuery, new PaygWebQuery(this.apiClient));
            var superSheet = new SuperPageViewModel(farmApp, superQuery, contractorQuery, logger, commander);
            var payrollReportSheet = new PayrollReportingViewModel(
                payslipQuery,
                payItemPayslipQuery,
                activityQuery,
                contractorQuery,
                locationQuery,
                employeeQuery,
                messageStream,
                farmApp,
                divisionQuery,
                orgConfigQuery,
                new PayrollReportingWebQuery(apiClient));
            var payrollStatsSheet = new PayrollStatsViewModel(
                payslipQuery,
                activityQuery,
                contractorQuery,
                locationQuery,
                employeeQuery,
                messageStream,
                farmApp,
                divisionQuery,
                orgConfigQuery);

            // PayrollViewModel receives the pages in this order: overview, payslip browser,
            // payment summary, Single Touch, super, reporting, stats.
            List<INavigationAware> pages = new ();
            pages.Add(pgp);
            pages.Add(paSheet);
            pages.Add(singleSheet);
            pages.Add(singleTouchSheet);
            pages.Add(superSheet);
            pages.Add(payrollReportSheet);
            pages.Add(payrollStatsSheet);
             
            if (pages.Count <= 0)
                return null;

            var pay = new Lazy<INavigationAware>(() =>
            {
                
                var payroll = new PayrollViewModel(pages);
                return payroll;
            });
            
            return pay;
        }
        /// <summary>
        /// Every sheet is constructed before any permission is checked; the permissions only decide
        /// which sheets go into pages. "work.reports" adds three sheets at once. For example, a
        /// user with only "work.timeclock" and no hosted-work access gets one page and no loaders.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeWorkScreen( OrgUser ou )
        {
            var tsSheet = new ZensaRix.Work.Timesheet.TimesheetViewModel(messageStream, workQuery,employeeQuery, contractorQuery , farmApp, this.localUserConfig, locationQuery, logger);
            var cpSheet = new CustomPieceworkBatchEditVM(workQuery,employeeQuery, locationQuery,messageStream, farmApp, orgConfigQuery);
            var piSheet = new ZensaRix.Work.PunnetIssue.PackingPunnetIssueViewModel(punnetIssueQuery, employeeQuery, punnetQuery, messageStream, farmApp, contractorQuery, locationQuery);
            var hostedWorkQuery = new ZensaRix.Work.Hosts.HostedWorkScreenQuery(orgQuery, workerQuery, workplaceQueryFactory, farmApp);
            var queuedCommandQuery = new Talredex.Client.QueuedCommandWebQuery(commander.ApiClient);
            // The hosted sessions page is not built here. createHostedWorkPage makes a new
            // HostedSessionsViewModel each time the loader finds home employers.
            Func<INavigationAware> createHostedWorkPage = () => new ZensaRix.Work.Hosts.HostedSessionsViewModel(messageStream, hostedWorkQuery, commander, queuedCommandQuery, farmApp);
            var reportSheet = new WorkReportsViewModel(messageStream, payItemLiveQuery, workQuery, divisionQuery, employeeQuery, contractorQuery, farmApp, this.localUserConfig, locationQuery, pickingQuery, trayDefinitionLocalQuery, performanceQuery, trayPackingQuery, punnetIssueQuery, punnetQuery, cultivarQuery);
            var workReporterSheet = new WorkReporterViewModel(
                new Yummy.Work.IWorkSource[]
                {
                    new Yummy.Client.Work.PickPayWorkSource(apiClient),
                    new Yummy.Client.Work.HourlyWorkSource(apiClient),
                    new Yummy.Client.Work.PieceWorkSource(apiClient)
                },
                messageStream,
                farmApp,
                divisionQuery,
                locationQuery,
                employeeQuery,
                activityQuery,
                contractorQuery);
            var labourReportsSheet = new ZensaRix.Work.LabourReports.LabourReportsViewModel(
                new Yummy.Client.Work.RecordedWorkReportWebQuery(apiClient, organisation.Code),
                contractorQuery,
                workerQuery,
                farmApp);

            List<INavigationAware> pages = new();
            if (ou.HasPermission("work.timeclock")) pages.Add(tsSheet);
            if (ou.HasPermission("work")) pages.Add(cpSheet);
            if (ou.HasPermission("work.punnetissue")) pages.Add(piSheet);
            if (ou.HasPermission("work.reports")) pages.Add(reportSheet);
            if (ou.HasPermission("work.reports")) pages.Add(workReporterSheet);
            if (ou.HasPermission("work.reports")) pages.Add(labourReportsSheet);
            // Loaders are kept apart from pages. The Host Farms loader's delegate calls
            // LoadHostedWorkPageAsync with the hosted work query and the page factory.
            var pageLoaders = new List<ZensaRix.Work.IWorkPageLoader>();
            if (this.CanPossiblyAccessHostedWork(ou))
                pageLoaders.Add(new ZensaRix.Work.WorkPageLoader("Host Farms", () => this.LoadHostedWorkPageAsync(hostedWorkQuery, createHostedWorkPage)));

            // The screen is dropped only when there are neither pages nor loaders, so a user whose
            // only access is hosted work still gets a Work screen.
            if (pages.Count <= 0 && pageLoaders.Count <= 0)
                return null;

            var work = new Lazy<INavigationAware>(() =>
            {
                var workVM = new WorkViewModel(pages, pageLoaders, logger);
                return workVM;
            });

            return work;
        }
        /// <summary>
        /// A local pre-check with no network call: it needs the "payroll" permission and at least
        /// one employer id from farmApp.AppInfo.User. Passing it only adds the loader, and
        /// LoadHostedWorkPageAsync makes the server check.
        /// </summary>
        bool CanPossiblyAccessHostedWork(OrgUser ou)
        {
            if (!ou.HasPermission("payroll"))
                return false;

            return this.farmApp.AppInfo.User.GetEmployerIds().Length > 0;
        }
        /// <summary>
        /// Returns null in two cases. One is a GetHomeEmployers result that is FailedOrNull, which
        /// is logged with the user name, organisation code and message. The other is a Value that
        /// is null or empty. The == true comparison turns a null Value into false.
        /// </summary>
        async Task<INavigationAware> LoadHostedWorkPageAsync(
            ZensaRix.Work.Hosts.IHostedWorkScreenQuery hostedWorkQuery,
            Func<INavigationAware> createPage)
        {
            var employers = await hostedWorkQuery.GetHomeEmployers();
            if (employers.FailedOrNull)
            {
                logger.LogInfo("FMS work screen: hosted work access check failed for {0}/{1}: {2}", this.farmApp.YummyUser.Username, this.farmApp.Org.Code, employers.Message);
                return null;
            }

            return employers.Value?.Any() == true
                ? createPage()
                : null;
        }
        /// <summary>
        /// Builds the agronomy overview lazily with the organisation's season start month. Its
        /// queries are read from fields when Value is first requested.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeAgronomyScreen()
        {
            return new Lazy<INavigationAware>(() =>
            {
                var agVM = new AgronomyOverViewModel(fieldQuery, this.locationQuery, productionQuery, organisation.SeasonStartMonth, localUserConfig, farmApp, cultivarQuery, divisionQuery);
                return agVM;
            });
        }

        /// <summary>
        /// The harvest grid combines blockQuery, the local block query kept by the background block
        /// syncer, with the web field and production queries.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeHarvestScreen()
        {
            return new Lazy<INavigationAware>(() =>
            {
                var hgVM = new ZensaRix.Agronomy.HarvestGridViewModel(
                    blockQuery,
                    fieldQuery,
                    locationQuery,
                    productionQuery,
                    organisation.SeasonStartMonth,
                    localUserConfig,
                    farmApp,
                    cultivarQuery,
                    divisionQuery);
                return hgVM;
            });
        }

        Lazy<Yummy.Client.UI.INavigationAware> ComposeProductionScreen()
        {
            // The production page view model takes no arguments here.
            return new Lazy<INavigationAware>(() => new ZensaRix.Blazor.ProductionPageViewModel());
        }

        Lazy<Yummy.Client.UI.INavigationAware> ComposeWeatherScreen()
        {
            return null;
        }
        /// <summary>
        /// Starts as a configuration resolved from an empty PerformanceScreenConfiguration with a
        /// null user. LoadPerformanceScreenConfiguration replaces it with one resolved for ou.
        /// </summary>
        ResolvedPerformanceScreenConfiguration performanceScreenConfiguration = PerformanceScreenConfigurationResolver.Resolve(new Yummy.App.PerformanceScreenConfiguration(), null);
        /// <summary>
        /// Builds every performance sheet, then adds them by permission in a fixed order: picking,
        /// pack punnets, pack trays, piece work, old picking units, the PerfPackTrayViewModel
        /// sheet, warnings, hourly stats, Perf Period, track. Page options and the picking and
        /// component settings come from performanceScreenConfiguration as it stands when this runs.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposePerformanceScreen(OrgUser ou)
        {

            var pageOptions = this.performanceScreenConfiguration.PageOptions;
            
            var pickRecordQuery = new PickRecordWebQuery(apiClient, logger);
            var hourlyStatsSheet = new FarmStatsViewModel(pickStatsQuery, contractorQuery, workQuery, this.farmApp,messageStream,this.localUserConfig);
            var pickUnitsSheet = new PickingUnitsViewModel(messageStream, performanceQuery, pickStatsQuery, pickingQuery, fieldQuery, this.cultivarQuery, this.employeeQuery, contractorQuery, orgConfigQuery, this.farmApp, this.localUserConfig, locationQuery, divisionQuery, this.trayDefinitionLocalQuery);
            var packPunnetSheet = new PerfPackTrayViewModel(performanceQuery, trayPackingQuery, punnetQuery, farmApp);

            var warnSheet = new PerfWarningViewModel(performanceQuery, this.employeeQuery, contractorQuery, farmApp, messageStream);
            var perfSheet = PerfPageViewModel.CreatePickingPage(
                "Picking", 
                messageStream,
                farmApp, 
                settingsQuery,
                orgConfigQuery,
                pickSessionQuery, 
                lightSessionQuery, 
                activityQuery, 
                blockQuery,
                divisionQuery,
                locationQuery,
                this.cultivarQuery,
                this.trayDefinitionLocalQuery,
                workQuery,
                contractorQuery,
                pickRecordQuery,
                punnetQuery,
                employeeQuery,
                runnerGrowerQuery,
                performanceScreenConfiguration.Configuration.Picking,
                performanceScreenConfiguration.Configuration.Components,
                pageOptions);
            var packPunnetPage = PerfPageViewModel.CreatePackPunnetPage(
                "Pack punnets",
                messageStream, 
                farmApp, 
                settingsQuery,
                orgConfigQuery, 
                packPunnetSessionQuery, 
                lightSessionQuery, 
                activityQuery, 
                locationQuery, 
                workQuery, 
                contractorQuery, 
                punnetIssueQuery, 
                punnetQuery,
                employeeQuery,
                performanceScreenConfiguration.Configuration.Components,
                pageOptions);
            var packTrayPage = PerfPageViewModel.CreatePackTrayPage(
                "Pack trays", 
                messageStream, 
                farmApp, 
                settingsQuery,
                orgConfigQuery, 
                this.packTraySessionQuery, 
                activityQuery, 
                locationQuery, 
                workQuery, 
                contractorQuery,
                trayPackingQuery,
                punnetQuery,
                performanceScreenConfiguration.Configuration.Components,
                pageOptions);
            var pieceWorkPage = PerfPageViewModel.CreatePiecePage(
                "Piece work", 
                messageStream, 
                farmApp, 
                settingsQuery,
                orgConfigQuery,
                pieceSessionQuery, 
                lightSessionQuery,
                activityQuery, 
                locationQuery, 
                workQuery,
                employeeQuery,
                contractorQuery,
                performanceScreenConfiguration.Configuration.Components,
                pageOptions);
            var perfPeriodSheet = new ZensaRix.Performance.PerfPeriod.PerfPeriodViewModel("Perf Period", messageStream, farmApp, settingsQuery, fullSessionQuery, activityQuery, contractorQuery, lightSessionQuery, orgConfigQuery);
            var trackSheet = new TrackViewModel(cageQuery,farmApp,messageStream, locationQuery, divisionQuery, trayDefinitionLocalQuery);
            // "perf.pack" grants both packing flags, while "perf.packpunnets" or "perf.packtrays"
            // grants one each. For example, a user holding only "perf.packtrays" gets the pack
            // trays page and the sheet held in packPunnetSheet, a PerfPackTrayViewModel, but not
            // the pack punnets page.
            var canPackPunnets = ou.HasPermission("perf.pack") || ou.HasPermission("perf.packpunnets");
            var canPackTrays = ou.HasPermission("perf.pack") || ou.HasPermission("perf.packtrays");
            List<INavigationAware> pages = new();
            // The picking page accepts either an explicit "perf.pickabilly" check or an ordinary
            // "perf.pick" check. The old picking units sheet needs an explicit "perf.pickold".
            if (ou.HasPermissionExplicit("perf.pickabilly") || ou.HasPermission("perf.pick")) pages.Add(perfSheet);
            if (canPackPunnets) pages.Add(packPunnetPage);
            if (canPackTrays) pages.Add(packTrayPage);
            if (ou.HasPermission("perf")) pages.Add(pieceWorkPage);
            if (ou.HasPermissionExplicit("perf.pickold")) pages.Add(pickUnitsSheet);
            if (canPackTrays) pages.Add(packPunnetSheet);
            if (ou.HasPermission("perf.warn")) pages.Add(warnSheet);
            if (ou.HasPermission("perf")) pages.Add(hourlyStatsSheet);
            if (ou.HasPermission("perf")) pages.Add(perfPeriodSheet);
            if (ou.HasPermission("perf")) pages.Add(trackSheet);

            // Null when no permission matched, and ComposeAppScreens then adds no Performance
            // entry.
            if (pages.Count <= 0)
                return null;

            var perf = new Lazy<INavigationAware>(() =>
            {

                var perfVM = new PerformanceOverViewModel(pages);
                return perfVM;
            });

            return perf;
        }
        /// <summary>
        /// The assembler is built at compose time from new payroll cost and live wage web queries,
        /// the shared field queries and a set of static functions passed as delegates. Only the
        /// FinancialOverViewModel waits for the Lazy.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeFinancialScreen( )
        {
            var wageQuery = new PayrollCostWebQuery(apiClient);
            var liveWageQuery = new LiveWageCostWebQuery(apiClient);
            var payrunQuery = this.payrunQuery;
            var contractorQuery = this.contractorQuery;
            var fieldQuery = this.fieldQuery;
            var productionQuery = this.productionQuery;
            var salesQuery = this.salesReportingQuery;
            var punnetQuery = this.punnetQuery;
            var saleQuery = this.saleQuery;
            var orgConfigQuery = this.orgConfigQuery;
            var pwAss = new Yummy.Financial.ProductionWeeksAssembler(wageQuery, liveWageQuery, payrunQuery, contractorQuery, fieldQuery, productionQuery, salesQuery, punnetQuery,
                saleQuery,orgConfigQuery,
                logger,
                Yummy.Alg.Agronomy.FillMissingPlantsWithAverage, Yummy.Alg.Agronomy.FieldProductionDaysToWeeks, Yummy.Alg.Agronomy.FieldProductionWeeksToMatrix,
                Yummy.Alg.SalesReporting.UsedPunnetTypes, Yummy.Alg.SalesReporting.PunnetSaleDaysToWeeks, Yummy.Alg.SalesReporting.PunnetSaleWeeksToMatrix,
                Yummy.Alg.PayrollContractorFunctions.PayrollContractorWeeklyCostsToBusinessPayrollCosts,Yummy.Alg.FsPayrollCosts.ToExpenseCosts,Yummy.Alg.Finance.ExpandToStandardSet,
                Yummy.Alg.SalesReporting.BreakPackoutWeekly, Yummy.Alg.SalesReporting.CalculateWeeklyCharges, Yummy.Alg.SalesReporting.CalculateKgs);
            return new Lazy<INavigationAware>(() =>
            {
                // FinancialOverViewModel receives a factory rather than one query, so a new
                // FinancialWebQuery is created for each value it passes in.
                var cropSheet = new FinancialOverViewModel(
                    w => new Yummy.Client.Finance.FinancialWebQuery(apiClient, w), 
                    this.pickStatsQuery,
                    this.punnetQuery, 
                    salesQuery, 
                    this.saleQuery,
                    this.payrollCostQuery,
                    localUserConfig, 
                    pwAss, 
                    this.farmApp, 
                    this.pickingQuery,
                    this.contractorQuery,
                    this.divisionQuery,
                    this.locationQuery,
                    this.settingsQuery);
                return cropSheet;
            });
        }
        Lazy<Yummy.Client.UI.INavigationAware> ComposeShedScreen( )
        {
            // isPalletMaster needs both yu.HasPermission("shed") and "shed.pallets" in
            // pcPermissions. The flag goes to the shed config sheet and to ShedViewModel.
            var isPalletMaster = yu.HasPermission("shed") && pcPermissions.Contains("shed.pallets");

            // Sheet level functional components

            // Pallet management
            var palletBlade = new PalletSearchBladeModel(this.palletQuery, this.messageStream, farmApp.Org.SeasonStartMonth);
            // The pallet sheets share palletQuery, the local query from the pallet factory. The
            // pallet blade and shed pallets sheet also take the season start month from
            // farmApp.Org.
            var shedPallets = new ShedPalletsViewModel(this.palletQuery, this.punnetQuery, this.cultivarQuery, this.gradeQuery, farmApp.Org.SeasonStartMonth);
            var palletInShed = new PalletInShedViewModel(this.messageStream, this.punnetQuery, this.cultivarQuery, this.gradeQuery, this.palletQuery, farmApp);
            var palletBuild = new PalletBuildViewModel(this.messageStream, this.punnetQuery, this.cultivarQuery, this.gradeQuery, this.sizeQuery, this.customerQuery, this.farmApp, this.palletQuery);
            var palletFix = new PalletFixViewModel(this.messageStream, this.punnetQuery, this.cultivarQuery, this.gradeQuery, this.sizeQuery, this.customerQuery, this.farmApp, this.palletQuery);

            // Sale management
            var saleSearchBlade = new SaleSearchBladeModel(this.saleQuery, this.messageStream, organisation.SeasonStartMonth);
            var shedSalesSheet = new ShedSalesViewModel(this.saleQuery, organisation);
            var saleOpenSheet = new SaleOpenViewModel(this.customerQuery, this.farmApp, this.messageStream, this.saleQuery);
            var saleWorkSheet = new SaleWorkViewModel(this.messageStream, this.punnetQuery, this.cultivarQuery, this.palletQuery, this.farmApp, this.saleNoteGenerator);
            var shedConfigSheet = new ShedConfigViewModel(this.messageStream, this.palletQuery, this.farmApp, 10000, 50, isPalletMaster);
           
            // Factory for better responsiveness
            return new Lazy<INavigationAware>(() =>
            {
                // Do not instantiate sheets here
                var screenVM = new ShedViewModel(this.eventAggregator, this.messageStream, saleQuery, centralNumberStore, 
                    palletBlade, shedPallets, palletInShed, palletBuild, palletFix,
                    this.farmApp, saleSearchBlade, shedSalesSheet, saleOpenSheet, saleWorkSheet, shedConfigSheet, isPalletMaster);
                return screenVM;
            });
        }
        Lazy<Yummy.Client.UI.INavigationAware> ComposeSalesScreen( )
        {
            // Sheet level functional components
            var summarySheet = new SummarySheetViewModel(saleQuery, messageStream, punnetQuery, cultivarQuery, this.farmApp);
            // The summary and sale office sheets are built at compose time and passed into
            // SalesViewModel when the Lazy is first read.
            var saleOfficeSheet = new SaleOfficeViewModel(messageStream, punnetQuery, cultivarQuery, farmApp, settingsQuery, palletQuery);

            // Factory for better responsiveness
            return new Lazy<INavigationAware>(() => 
            {
               
                var screenVM = new SalesViewModel(messageStream, saleQuery, farmApp, summarySheet, saleOfficeSheet);
                return screenVM;
            });
        }

        /// <summary>
        /// Every people page is gated on the same "people" permission, so the result is either all
        /// eight pages or null. Six sheets are built before the check; the groups and employment
        /// pages are created only after it passes.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposePeopleScreen(OrgUser ou)
        {
            var empSheet = new EmployeesViewModel(messageStream, commander, orgQuery, employeeQuery, workerQuery, workplaceQueryFactory, employeeReportQuery, payslipQuery, activityQuery, contractorQuery, bsbQuery, tagNumberQuery, farmApp, logger);
            var fastDongasSheet = new FastIdsViewModel(farmApp, commander, employeeQuery, contractorQuery, workerQuery, messageStream);
            var expSheet = new ExpressViewModel(farmApp, messageStream, employeeQuery, contractorQuery);
            // contractorQuery is cast with as to three interfaces. Each cast gives null when the
            // contractor query does not implement that interface.
            var contSheet = new ContractorVM(messageStream, contractorQuery, bsbQuery, farmApp, contractorQuery as IContractorPaydaySuperStatusQuery, contractorQuery as IContractorPaydaySuperVerificationClient, contractorQuery as IContractorPaydaySuperSetupClient);
            var dongaSheet = new DongasPageViewModel(messageStream, employeeQuery, new DongasWebQuery(apiClient), logger, localUserConfig, farmApp);
            var tagNumbSheet = new TagNumberSetupVM(farmApp, messageStream, tagNumberQuery, locationQuery, employeeQuery);

            List<IPeoplePage> screens = new ();
            if (ou.HasPermission("people")) screens.Add(empSheet);
            if (ou.HasPermission("people")) screens.Add(new GroupsPageViewModel(blazorHostState));
            if (ou.HasPermission("people")) screens.Add(new EmploymentPageViewModel(blazorHostState));
            if (ou.HasPermission("people")) screens.Add(fastDongasSheet);
            if (ou.HasPermission("people")) screens.Add(expSheet);
            if (ou.HasPermission("people")) screens.Add(contSheet);
            if (ou.HasPermission("people")) screens.Add(dongaSheet);
            if (ou.HasPermission("people")) screens.Add(tagNumbSheet);

            if (screens.Count <= 0)
                return null;

            return new Lazy<INavigationAware>(() =>
            {
                var screenVM = new PeopleViewModel(screens, messageStream);
                return screenVM;
            });
        }
        /// <summary>
        /// Returns null without "setup". One RegularPrinter instance serves the printer-based
        /// sheets. One PlainBarcodeGenerator, which wraps that same printer, serves the plain,
        /// control, cultivar and field sheets.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeBarcodeScreen(OrgUser ou)
        {
            if (!ou.HasPermission("setup"))
                return null;

            var prov = new RegularPrinter("PlainBarcodePrinter", localUserConfig, logger);
            var plainBarcodeGenerator = new PlainBarcodeGenerator(prov);

            PlainBarcodeVM plainBarcodeSheet = new(plainBarcodeGenerator);
            var boxSheet = new BoxLabelVM(prov, punnetQuery, localUserConfig);
            // Worker tags and punnet QR codes need the local employee store. The "as" gives
            // null for any other employee client.
            var workersBarcodeSheet = new WorkerTagVM(prov, employeeQuery as EmployeeLocalQuery, localUserConfig);
            var punnetQR = new PunnetQRVM(prov, this.employeeQuery as EmployeeLocalQuery, this.punnetQuery, this.localUserConfig);
            var controlBarcodeSheet = new ControlBarcodeVM(plainBarcodeGenerator);
            var cultivarQRSheet = new CultivarBarcodeVM(plainBarcodeGenerator, cultivarQuery);
            // The field and row sheets read field summaries from fieldLocalQuery, the
            // SQLite-backed store.
            var fieldBarcodeSheet = new FieldBarcodeVM(plainBarcodeGenerator, fieldLocalQuery, cultivarQuery);
            var rowBarcodeSheet = new RowBarcodeVM(prov, fieldLocalQuery);
            var plantingBoxSheet = new PlantingBoxVM(prov, cultivarQuery, runnerGrowerQuery, farmApp);
            var cageBarcodeSheet = new PickingTrayBarcodeVM(prov, trayDefinitionLocalQuery, this.farmApp);
            var containerSheet = new ContainerQuantityVM(prov, punnetQuery, trayDefinitionLocalQuery);

            List<IBarcodeModule> screens = new();
            screens.Add(plainBarcodeSheet);
            screens.Add(boxSheet);
            screens.Add(workersBarcodeSheet);
            screens.Add(punnetQR);
            screens.Add(controlBarcodeSheet);
            screens.Add(cultivarQRSheet);
            screens.Add(fieldBarcodeSheet);
            screens.Add(rowBarcodeSheet);
            screens.Add(plantingBoxSheet);
            screens.Add(cageBarcodeSheet);
            screens.Add(containerSheet);

            if (screens.Count <= 0)
                return null;

            return new Lazy<INavigationAware>(() =>
            {
                var screenVM = new BarcodeViewModel(screens);
                return screenVM;
            });
        }
        Lazy<Yummy.Client.UI.INavigationAware> ComposeQualityScreen( OrgUser ou )
        {
            // QualityWebQuery is created with no arguments, unlike the other web queries here,
            // which take apiClient.
            var qualityQuery = new deepberry.QualityWebQuery();
            // Factory
            return new Lazy<INavigationAware>(() =>
            {
                var screenQC = new QualityViewModel(this.localUserConfig, this.farmApp, qualityQuery);
                return screenQC;
            });
        }
        Lazy<Yummy.Client.UI.INavigationAware> ComposeConfigUserScreen()
        {
            return null;
        }
        /// <summary>
        /// Returns null when ComposeSetupPages finds no permitted page, and then no Setup entry is
        /// added.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposeSetupScreen()
        {
            var pages = this.ComposeSetupPages();
            if (pages.Count <= 0)
                return null;

            return new Lazy<INavigationAware>(() =>
            {
                var screen = new ZensaRix.Setup.PageShell.SetupPageShellViewModel(pages);
                return screen;
            });
        }

        /// <summary>
        /// Customers need "setup.customers" and every other page needs "setup.farm". The activities
        /// and tray definition pages also get an ou.IsInRole("SuperUser") flag. Four pages get a
        /// syncer delegate captured in ComposeQueriesAndSyncers, so this must run after that method
        /// or they receive null.
        /// </summary>
        List<ZensaRix.Setup.ISetupPage> ComposeSetupPages()
        {
            var customerSheet = new CustomersViewModel(messageStream, customerQuery, saleQuery);
            // Blocks setup is a Blazor-backed page reached through blazorHostState, the same state
            // the block syncer subscription asks to refresh.
            var blocksSheet = new ZensaRix.Setup.Blocks.BlocksSetupPageViewModel(blazorHostState);
            var fieldsSheet = new ZensaRix.Agronomy.FieldsSetupViewModel( this.fieldWebQuery, this.runnerGrowerQuery, this.locationQuery, this.cultivarQuery, this.farmApp, messageStream);
            var activitiesSheet = new ZensaRix.Work.ActivitiesSetupViewModel(this.workQuery, this.divisionQuery, this.messageStream, this.ou.IsInRole("SuperUser"), this.activitySyncerHandle);
            var warningSheet = new ZensaRix.Setup.WarningsSetupViewModel(this.performanceQuery, this.messageStream);
            var cultivarsSheet = new CultivarsSetupViewModel(this.cultivarQuery, this.divisionQuery, this.messageStream, this.cultivarSyncerHandle);
            var darSheet = new PackingPriceSetupViewModel(punnetQuery, divisionQuery, this.farmApp, this.messageStream, this.punnetTypeSyncerHandle);
            var trayDefScreen = new TrayDefinitionsSetupViewModel(trayDefinitionLocalQuery, divisionQuery, punnetQuery, messageStream, trayDefinitionSyncerHandle, this.ou.IsInRole("SuperUser"),this.farmApp);
            var payTypeSheet = new PayTypeSetupVM(payslipQuery, messageStream);
            var locationSheet = new LocationSetupVM(this.locationQuery, this.messageStream);
            var performanceScreenSetup = new PerformanceScreenSetupViewModel(this.settingsQuery, this.messageStream);

            List<ZensaRix.Setup.ISetupPage> screens = [];
            if (this.ou.HasPermission("setup.customers")) screens.Add(customerSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(blocksSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(fieldsSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(activitiesSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(warningSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(cultivarsSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(darSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(trayDefScreen);
            if (this.ou.HasPermission("setup.farm")) screens.Add(payTypeSheet); // This fits under payrates
            if (this.ou.HasPermission("setup.farm")) screens.Add(locationSheet);
            if (this.ou.HasPermission("setup.farm")) screens.Add(performanceScreenSetup);
            return screens;
        }

        /// <summary>
        /// Falls back to an empty configuration resolved for ou on both failure paths. An
        /// unsuccessful result logs its message, and any exception logs its message. Settings are
        /// requested for DateTime.Today, the local date at the moment of the call.
        /// </summary>
        async Task LoadPerformanceScreenConfiguration()
        {
            try
            {
                var settings = await this.settingsQuery.GetFMSSettings(DateTime.Today);
                if (settings.SuccessWithValue)
                {
                    // settings.Result is read only after SuccessWithValue passes, so a result with
                    // no value takes the fallback branch.
                    this.performanceScreenConfiguration = PerformanceScreenConfigurationResolver.Resolve(settings.Result.PerformanceScreens, this.ou);
                }
                else
                {
                    logger.Error("Could not load performance screen settings; using established defaults. " + settings.Message);
                    this.performanceScreenConfiguration = PerformanceScreenConfigurationResolver.Resolve(new Yummy.App.PerformanceScreenConfiguration(), this.ou);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Could not load performance screen settings; using established defaults. " + ex.Message);
                this.performanceScreenConfiguration = PerformanceScreenConfigurationResolver.Resolve(new Yummy.App.PerformanceScreenConfiguration(), this.ou);
            }
        }

        /// <summary>
        /// The page lab view model is built on first open and takes only the Blazor host state.
        /// </summary>
        Lazy<Yummy.Client.UI.INavigationAware> ComposePageWalkthroughScreen()
        {
            return new Lazy<INavigationAware>(() =>
            {
                return new ZensaRix.Shell.PageWalkthrough.PageWalkthroughViewModel(blazorHostState);
            });
        }

        /// <summary>
        /// Reads the variable on every call. Only the value "1" enables the lab: an unset variable
        /// gives null and false, and values such as "true" also give false. The ignore-case
        /// comparison has no effect on a single digit.
        /// </summary>
        static bool IsPageShellWalkthroughEnabled()
        {
            return string.Equals(
                Environment.GetEnvironmentVariable("FMS_ENABLE_PAGE_SHELL_LAB"),
                "1",
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
