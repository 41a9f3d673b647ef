/*
 * Drives a date-based performance page: it loads a day's work sessions, lets the user pick one,
 * and fills rankings, header stats, unit rates, employer filter and action panels from that
 * session's worker records. RunQuery loads the reporter first and then LoadSessions, which fetches
 * sessions and lookup lists together and hands the daily sessions to the session selector. A
 * selection from the selector, or from the overview through the selector, runs
 * HandleSessionChangedAsync and then LoadPerformance. LoadPerformance fetches worker records and
 * rates, builds pay rows and passes them to displayPerfData, which fills the child view models.
 * The static factories assemble the child view models for each page kind before calling the main
 * constructor.
 */
using Talredex.Work.Sessions;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Yummy.Alg;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.List;
using Yummy.Packing;
using Yummy.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Performance.Pack;
using ZensaRix.Shell;

namespace ZensaRix.Performance
{
    public class PerfPageViewModel : NavigationViewModelBase, IPerfPage, ILoadByDate
    {
        private readonly IMessageStream messageStream;
        private readonly FarmAppSettings app;
        private readonly IAppConfig localConfig;
        private readonly IOrgConfigQuery configQuery;
        private readonly ISessionQuery sessionQuery;
        private readonly IAppSettingsQuery settingsQuery;
        private readonly IActivityQuery activityQuery;
        private readonly IContractorQuery contractorQuery;
        /// <summary>
        /// Created by the factory before construction and awaited both by LoadReports and by
        /// ExecuteExport. Each await reuses the one task, so export can work before LoadReports has
        /// run.
        /// </summary>
        private readonly Task<IPerfReporter> reporterFactory;
        private IDisposable[] subscriptions;
        private ObservableCollection<string> reportNames;
        private OrgConfig? config;
        private FMSAppSettings settings;
        private IPayCalculator? payCalculator;
        private List<TimesheetActivity>? allActivities;
        private List<Contractor>? allContractors;
        private Contractor? selectedContractor = null;
        /// <summary>
        /// Sentinel entry placed first in ContractorsList. Its id of -1 is what displayPerfData
        /// treats as "no employer filter", and ResolveSessionContractors only yields ids above
        /// zero, so it cannot clash with a real employer.
        /// </summary>
        private Contractor contractorALL = Contractor.CreateEmpty(-1, "All employers");
        public ObservableCollection<Contractor?> ContractorsList { get; private set; } = new ObservableCollection<Contractor?>();
        /// <summary>
        /// Every pay row built for the selected session, before the employer filter. PerfWorkers
        /// holds the filtered subset. LoadPerformance also reads this list being non-empty as a
        /// sign that an overlapping load for the same session has already finished.
        /// </summary>
        private List<PerfWorkerPay>? allPerfWorkers = null;
        /// <summary>
        /// Evidence snapshot reduced from the current session's records. It is reset on each load
        /// and passed to the snap-time mini action before that action loads the session.
        /// </summary>
        private SessionEvidenceSnapshot? sessionEvidence = null;
        private IEnumerable<IPerfEvent>? perfEvents;
        private IEnumerable<WorkerTime>? workerTimes;
        /// <summary>
        /// Starts as a completed task, so LoadSessions can await it even when no session has been
        /// selected yet. handleSessionChanged replaces it on each selection.
        /// </summary>
        private Task selectedSessionLoadTask = Task.CompletedTask;
        public bool CanHandlePayroll { get; protected set; }
        public bool ShowTimeline { get; }
        public bool ShowReports { get; }
        public bool ShowEmployerFilter { get; }
        public bool ShowUnitPanel { get; }
        public bool ShowSessionActions { get; }
        public bool ShowMiniActions { get; }
        public bool StartWithOverview { get; }
        public double RankingColumnMaxWidth { get; }
        public GridLength MiniActionColumnWidth { get; }
        public double MiniActionColumnMinWidth { get; }
        /// <summary>
        /// PreferOverview is only true when an overview component exists and the display options
        /// ask to start on it. LoadSessions uses it to open on the overview even when sessions were
        /// found.
        /// </summary>
        public bool HasOverview => this.Overview != null;
        public bool PreferOverview => this.HasOverview && this.StartWithOverview;
        public IPerfOverview? Overview { get; }
        public IPerfSessions SessionsSelector { get; }
        public IPerfSessionHeader HeaderStats { get; }
        public IPerfUnitPresenter RateApproval { get; }
        public IPerfRanking Rankings { get; }
        public ObservableCollection<ISessionAction> SessionActions { get; }
        public ObservableCollection<ISessionAction> MiniActions { get; }
        public IPerfReporter? Reporter { get; private set; } = null;
        public ListCollectionView ReportNamesCV { get; private set; }
        public DateTime WorkDate { get; protected set; } = DateTime.Today;
        /// <summary>
        /// lastDate and lastLoaded key the lookup-list cache used by LoadLists. Setting lastLoaded
        /// to null forces the next LoadLists call to fetch again.
        /// </summary>
        private DateTime? lastDate;
        private DateTimeOffset? lastLoaded;
        /// <summary>
        /// Setting an employer refilters the already loaded pay rows through displayPerfData
        /// without fetching again. RebuildEmployerFilter writes the backing field directly so that
        /// resetting the filter does not trigger that refilter.
        /// </summary>
        public Contractor? SelectedContractor
        {
            get { return selectedContractor; }
            set
            {
                selectedContractor = value;
                RaisePropertyChanged(nameof(SelectedContractor));
                this.displayPerfData();
            }
        }
        /// <summary>
        /// CSessions keeps the raw sessions returned by the query. Sessions holds the daily
        /// WorkSessionVM groupings built from them, and it is the list the selector, the matching
        /// and the reloads use.
        /// </summary>
        public ObservableCollection<ISessionStats> CSessions { get; private set; }

        public ObservableCollection<WorkSessionVM> Sessions { get; private set; }
        public ObservableCollection<PerfWorkerPay> PerfWorkers { get; private set; }
        /// <summary>
        /// Always set to an entry of Sessions, or to null when no entry matches, so later code can
        /// rely on it being a WorkSessionVM when it is not null.
        /// </summary>
        public ISessionStats? SelectedSession { get; private set; }
        public ObservableCollection<SessionRate> SessionRates { get; private set; }
        public DelegateCommand GoToOverviewCommand { get; set; }
        public DelegateCommand<string> ExportCommand { get; set; }
        public DelegateCommand<string> ShowFunctionCommand { get; set; }
        public DelegateCommand RetrySessionCommand { get; set; }
        public IEnumerable<IPerfEvent>? PerfEvents
        {
            get => perfEvents;
            set { perfEvents = value; this.OnPropertyChanged(nameof(PerfEvents)); }
        }

        public IEnumerable<WorkerTime>? WorkerTimes
        {
            get => workerTimes;
            set { workerTimes = value; this.OnPropertyChanged(nameof(WorkerTimes)); }
        }
        private string? message = null;
        public string? Message
        {
            get { return message; }
            set { message = value; RaisePropertyChanged(nameof(Message)); }
        }
        public ScreenStates ScreenMode
        {
            get => screenMode;
            set { screenMode = value; RaisePropertyChanged(nameof(ScreenMode)); }
        }
        private ScreenStates screenMode = ScreenStates.GotNothing;

        public SessionBodyMode BodyMode
        {
            get => bodyMode;
            set { bodyMode = value; RaisePropertyChanged(nameof(BodyMode)); }
        }
        private SessionBodyMode bodyMode = SessionBodyMode.RankingState;

        public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } = new();
        private string? sessionBodyErrorTitle;
        public string? SessionBodyErrorTitle
        {
            get => sessionBodyErrorTitle;
            private set { sessionBodyErrorTitle = value; RaisePropertyChanged(nameof(SessionBodyErrorTitle)); }
        }
        private string? sessionBodyErrorMessage;
        public string? SessionBodyErrorMessage
        {
            get => sessionBodyErrorMessage;
            private set { sessionBodyErrorMessage = value; RaisePropertyChanged(nameof(SessionBodyErrorMessage)); }
        }
        private string? sessionBodyErrorDetail;
        public string? SessionBodyErrorDetail
        {
            get => sessionBodyErrorDetail;
            private set { sessionBodyErrorDetail = value; RaisePropertyChanged(nameof(SessionBodyErrorDetail)); }
        }
        private ISessionAction? selectedFunction;
        public ISessionAction? SelectedFunction
        {
            get => selectedFunction;
            set { selectedFunction = value; RaisePropertyChanged(nameof(SelectedFunction)); }
        }
        /// <summary>
        /// Sets only Sessions and the display defaults. The services, child view models, other
        /// collections and commands stay unset, so the loading methods cannot run on an instance
        /// built this way.
        /// </summary>
        public PerfPageViewModel()
        {
            Sessions = new ObservableCollection<WorkSessionVM>();

            // Default page composition in the new-style VM...
            this.ShowTimeline = true;
            this.ShowReports = true;
            this.ShowEmployerFilter = true;
            this.ShowUnitPanel = true;
            this.ShowSessionActions = true;
            this.ShowMiniActions = true;
            this.RankingColumnMaxWidth = 1000d;
            this.MiniActionColumnWidth = new GridLength(10, GridUnitType.Star);
            this.MiniActionColumnMinWidth = 360;
        }

        /// <summary>
        /// All state that depends on the session is created here, and the child view models are
        /// wired to this page through their event streams. The subscriptions are made at the end,
        /// after every collection and command exists, so a callback cannot find them unset.
        /// </summary>
        public PerfPageViewModel(string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery,
            IActivityQuery activityQuery, IContractorQuery contractorQuery,
            IPerfOverview? overviewVM,
            IPerfSessions sessionsVM, IPerfSessionHeader sessionHeaderVM, IPerfUnitPresenter rateApprovalVM, IPerfRanking rankingsVM,
            IEnumerable<ISessionAction> sessionActions, IEnumerable<ISessionAction> miniActions,
            Task<IPerfReporter> reporterFactory, PerformancePageDisplayOptions? displayOptions = null)
        {
            this.Title = title;
            this.messageStream = messageStream;
            this.app = app;
            this.settingsQuery = settingsQuery;
            this.configQuery = configQuery;
            this.sessionQuery = sessionQuery;
            this.activityQuery = activityQuery;
            this.contractorQuery = contractorQuery;

            this.Overview = overviewVM;
            this.SessionsSelector = sessionsVM;
            this.HeaderStats = sessionHeaderVM;
            this.RateApproval = rateApprovalVM;
            this.Rankings = rankingsVM;
            this.SessionActions = new ObservableCollection<ISessionAction>(sessionActions);
            this.MiniActions = new ObservableCollection<ISessionAction>(miniActions);
            // Wire the mini action's session-reload callback to this page's full session-reload path.
            foreach (var miniAction in this.MiniActions.OfType<ZensaRix.Performance.PerfPage.WorkerSnapTimeVM>())
            {
                miniAction.ReloadSessionAsync = () => this.ReloadSelectedPerformanceAsync();
            }
            // A record transfer reloads the whole session list through the path that restores the
            // current selection. The snap-time callback above refreshes only the current session's
            // performance.
            foreach (var recordTransfer in this.MiniActions.OfType<ZensaRix.Performance.Pick.PickingWorkerRecordTransferVM>())
            {
                recordTransfer.ReloadSessionAsync = () => this.ReloadSelectedSessionAsync();
            }

            this.reporterFactory = reporterFactory;

            // When no options are passed, the established defaults apply. Every display flag is
            // then copied once; they are get-only, so the layout is fixed for the life of the
            // page.
            displayOptions ??= PerformancePageDisplayOptions.EstablishedDefault;
            this.ShowTimeline = displayOptions.ShowTimeline;
            this.ShowReports = displayOptions.ShowReports;
            this.ShowEmployerFilter = displayOptions.ShowEmployerFilter;
            this.ShowUnitPanel = displayOptions.ShowUnitPanel;
            this.ShowSessionActions = displayOptions.ShowSessionActions;
            this.ShowMiniActions = displayOptions.ShowMiniActions;
            this.StartWithOverview = displayOptions.StartWithOverview;
            this.RankingColumnMaxWidth = displayOptions.RankingColumnMaxWidth;
            this.MiniActionColumnWidth = displayOptions.MiniActionColumnWidth;
            this.MiniActionColumnMinWidth = displayOptions.MiniActionColumnMinWidth;

            // Payroll handling depends only on the user's role at construction time. Changing the
            // role later does not update the flag.
            this.CanHandlePayroll = app.YummyUser.IsInRole("Payroll");
            this.localConfig = app.LocalConfig;

            // The state is Ready until the first LoadSessions switches it to Loading and then to
            // Overview, GotNothing or Ready.
            this.ScreenMode = ScreenStates.Ready;

            this.BodyMode = SessionBodyMode.RankingState;
            this.Sessions = new();
            this.CSessions = new();
            this.allPerfWorkers = new();
            this.PerfWorkers = new();
            this.SessionRates = new();

            GoToOverviewCommand = new DelegateCommand(ExecuteGoToOverview);
            ExportCommand = new DelegateCommand<string>(this.ExecuteExport);
            ShowFunctionCommand = new DelegateCommand<string>(this.ExecuteShowFunction);
            RetrySessionCommand = new DelegateCommand(ExecuteRetrySession, CanRetrySession);
            // A session selection is the only route into HandleSessionChangedAsync. The overview
            // does not load a body itself; it forwards its choice to the selector.
            this.SessionsSelector.SessionSelected.Subscribe(session => this.handleSessionChanged(session));
            // A rate change is only observed when the unit presenter implements IPerfRateApprover.
            // For any other presenter, rate edits do not trigger a header recalculation.
            if (this.RateApproval is IPerfRateApprover rateApproverVM)
            {
                rateApproverVM.RateChanged.Subscribe(unit => this.unit_RateChanged(unit));
            }

            // A worker selection in the rankings is passed to every session and mini action that
            // implements IWorkerAction. Actions that do not implement it are skipped.
            this.Rankings.WorkersSelected.Subscribe(workers => this.handleSelectedWorkersChanged(workers));
            // Overview selections are routed through the selector, so both kinds of selection
            // follow the same handling path.
            this.Overview?.SessionSelected.Subscribe(session => handleSessionChangedFromOverview(session));
        }

        /// <summary>
        /// Generic page with no overview, so the selector is built with hasOverview false. It has
        /// no session actions, and its mini actions are only the snap-time and performance-record
        /// panels. The reporter is the plain PerfReporter.
        /// </summary>
        public static PerfPageViewModel CreateGeneric(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, ILightSessionQuery lightSessionQuery, IActivityQuery activityQuery,
            ILocationQuery locationQuery, IWorkQuery workQuery, IContractorQuery contractorQuery, PerformanceSharedComponentConfiguration? componentConfiguration = null, PerformancePageDisplayOptions? displayOptions = null)
        {
            return new PerfPageViewModel(title, messageStream,
               app, settingsQuery, configQuery, sessionQuery, activityQuery, contractorQuery,
               null,
               new PerfSessionsViewModel(hasOverview: false),
               new HeaderStatsViewModel(title, app.AppSettingsQuery),
               new UnitRatesApprovalViewModel(messageStream, app),
               new RankingViewModel(),
               [],
               [
                   new PerfPage.WorkerSnapTimeVM(messageStream, activityQuery, locationQuery, workQuery, settingsQuery, componentConfiguration?.WorkerSnapTime),
                   new PerfPage.WorkerPerfRecordsVM(messageStream, activityQuery, locationQuery),
               ],
               PerfReporter.Create(app.OutputFolder, app.Logger),
               displayOptions
               );
        }

        /// <summary>
        /// Full picking page. It delegates to CreatePickingPage with the full picking composition
        /// and default shared component settings.
        /// </summary>
        public static PerfPageViewModel CreatePickPage(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, ILightSessionQuery lightSessionQuery, IActivityQuery activityQuery,
            Yummy.Client.Agronomy.BlockLocalQuery blockQuery, IDivisionQuery divisionQuery, ILocationQuery locationQuery, ICultivarQuery cultivarQuery, Yummy.Client.Lists.TrayDefinitionLocalQuery trayDefinitionQuery,
            IWorkQuery workQuery, IContractorQuery contractorQuery,
            Yummy.Client.Picking.PickRecordWebQuery pickRecordQuery, IPunnetTypeQuery punnetTypeQuery, Yummy.Employees.IEmployeeClient employeeQuery, IRunnerGrowerQuery growerQuery, PerformancePageDisplayOptions? displayOptions = null)
        {
            return CreatePickingPage(title, messageStream, app, settingsQuery, configQuery, sessionQuery, lightSessionQuery, activityQuery,
                blockQuery, divisionQuery, locationQuery, cultivarQuery, trayDefinitionQuery, workQuery, contractorQuery, pickRecordQuery,
                punnetTypeQuery, employeeQuery, growerQuery,
                PerformancePageCompositionConfiguration.CreateFullPicking(), new PerformanceSharedComponentConfiguration(), displayOptions);
        }

        /// <summary>
        /// Simplified picking page. It uses the simplified composition and passes no grower query,
        /// so header and action components that take a grower receive null.
        /// </summary>
        public static PerfPageViewModel CreatePickabillyPage(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, ILightSessionQuery lightSessionQuery, IActivityQuery activityQuery,
            Yummy.Client.Agronomy.BlockLocalQuery blockQuery, IDivisionQuery divisionQuery, ILocationQuery locationQuery, ICultivarQuery cultivarQuery, Yummy.Client.Lists.TrayDefinitionLocalQuery trayDefinitionQuery,
            IWorkQuery workQuery, IContractorQuery contractorQuery,
            Yummy.Client.Picking.PickRecordWebQuery pickRecordQuery, IPunnetTypeQuery punnetTypeQuery, Yummy.Employees.IEmployeeClient employeeQuery, PerformancePageDisplayOptions? displayOptions = null)
        {
            return CreatePickingPage(title, messageStream, app, settingsQuery, configQuery, sessionQuery, lightSessionQuery, activityQuery,
                blockQuery, divisionQuery, locationQuery, cultivarQuery, trayDefinitionQuery, workQuery, contractorQuery, pickRecordQuery,
                punnetTypeQuery, employeeQuery, growerQuery: null,
                PerformancePageCompositionConfiguration.CreateSimplifiedPicking(), new PerformanceSharedComponentConfiguration(), displayOptions);
        }

        /// <summary>
        /// Builds a picking page from a composition of string component keys. A key that matches no
        /// branch falls back to a default component, or, for the action lists, is dropped with no
        /// error.
        /// </summary>
        public static PerfPageViewModel CreatePickingPage(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, ILightSessionQuery lightSessionQuery, IActivityQuery activityQuery,
            Yummy.Client.Agronomy.BlockLocalQuery blockQuery, IDivisionQuery divisionQuery, ILocationQuery locationQuery, ICultivarQuery cultivarQuery, Yummy.Client.Lists.TrayDefinitionLocalQuery trayDefinitionQuery,
            IWorkQuery workQuery, IContractorQuery contractorQuery,
            Yummy.Client.Picking.PickRecordWebQuery pickRecordQuery, IPunnetTypeQuery punnetTypeQuery, Yummy.Employees.IEmployeeClient employeeQuery, IRunnerGrowerQuery? growerQuery,
            PerformancePageCompositionConfiguration composition, PerformanceSharedComponentConfiguration? componentConfiguration, PerformancePageDisplayOptions? displayOptions = null)
        {
            // The catalog resolves the composition before any key is compared, so the comparisons
            // below see the resolved keys and not the ones passed in.
            composition = PerformanceComponentCatalog.ResolvePicking(composition);
            componentConfiguration ??= new PerformanceSharedComponentConfiguration();

            // The overview exists only for the "overview.picking" key; any other key leaves
            // HasOverview false. The overview has its own ManualEntryVM, separate from the one the
            // action list may create.
            var overview = composition.OverviewComponentKey == "overview.picking"
                ? new Pick.PickOverviewModel(lightSessionQuery,
                    new Pick.ManualEntryVM(messageStream, blockQuery, divisionQuery, locationQuery, cultivarQuery, trayDefinitionQuery, punnetTypeQuery, employeeQuery, app), divisionQuery, locationQuery, activityQuery)
                : null;
            var sessions = new PickSessionsViewModel();
            // "header.basic" gives a PickHeaderVM with its flag false, "header.performance" gives
            // the generic stats header, and any other key gives a PickHeaderVM with its flag true.
            IPerfSessionHeader header = composition.HeaderComponentKey == "header.basic"
                ? new PerfPage.PickHeaderVM(title, blockQuery, cultivarQuery, growerQuery, app, employeeQuery, contractorQuery, false)
                : composition.HeaderComponentKey == "header.performance"
                    ? new HeaderStatsViewModel(title, app.AppSettingsQuery)
                    : new PerfPage.PickHeaderVM(title, blockQuery, cultivarQuery, growerQuery, app, employeeQuery, contractorQuery, true);
            // "units.totals" selects a totals display. Any other key selects the rate approval
            // view model, which is the one that can raise RateChanged.
            var unitPresenter = composition.UnitPresenterComponentKey == "units.totals"
                ? (IPerfUnitPresenter)new UnitTotalsDisplayViewModel(messageStream, app)
                : new UnitRatesApprovalViewModel(messageStream, app);
            // The simple ranking is chosen only for "ranking.picking-simple". Otherwise the
            // detailed ranking starts with the configured default sort.
            IPerfRanking ranking = composition.RankingComponentKey == "ranking.picking-simple"
                ? new PickabillyRankViewModel()
                : new PickRankViewModel(componentConfiguration.DetailedPickingRanking.DefaultSort);

            // The keys map in order to new action instances, so the order of the keys sets the
            // order of the buttons. Unknown keys become null and are filtered out before ToArray.
            var actions = composition.SessionActionComponentKeys
                .Select<string, ISessionAction?>(key => key switch
                {
                    "action.manual-picks" => new ZensaRix.Performance.Pick.ManualEntryVM(messageStream, blockQuery, divisionQuery, locationQuery, cultivarQuery, trayDefinitionQuery, punnetTypeQuery, employeeQuery, app),
                    "action.pick-history" => new ZensaRix.Performance.Pick.HistoryActionVM(messageStream, contractorQuery, blockQuery, trayDefinitionQuery, cultivarQuery, app),
                    "action.block-variety" => new ZensaRix.Performance.Pick.BlockVarietyActionVM(blockQuery, cultivarQuery, growerQuery, app, employeeQuery, contractorQuery),
                    "action.piece-rate-calculator" => new PieceRateCalcViewModel(),
                    _ => null,
                })
                .Where(action => action != null)
                .Select(action => action!)
                .ToArray();

            // Mini actions are built the same way. Only the performance-records panel on this page
            // gets a pick-record editor, and the transfer action is the one the constructor wires
            // to the session-list reload.
            var miniActions = composition.MiniActionComponentKeys
                .Select<string, ISessionAction?>(key => key switch
                {
                    "action.worker-snap-time" => new PerfPage.WorkerSnapTimeVM(messageStream, activityQuery, locationQuery, workQuery, settingsQuery, componentConfiguration.WorkerSnapTime),
                    "action.worker-performance-records" => new PerfPage.WorkerPerfRecordsVM(messageStream, activityQuery, locationQuery, new PerfPage.PickRecordEditVM(pickRecordQuery, messageStream, trayDefinitionQuery)),
                    "action.mini-piece-rate-calculator" => new MiniPieceRateCalculatorViewModel(componentConfiguration.MiniPieceRateCalculator, messageStream),
                    "action.transfer-picking-worker-records" => new ZensaRix.Performance.Pick.PickingWorkerRecordTransferVM(pickRecordQuery, employeeQuery, messageStream),
                    _ => null,
                })
                .Where(action => action != null)
                .Select(action => action!)
                .ToArray();

            // The basic and no-pay keys pick their reporter variants. Any other key, including
            // none, uses the full picking reporter.
            var reporterTaskFactory = composition.ReporterComponentKey switch
            {
                "reporter.picking-basic" => PickPerfReporter.CreateBasic(app.OutputFolder, app.Logger, cultivarQuery, blockQuery),
                "reporter.picking-no-pay" => PickPerfReporter.CreateNoPay(app.OutputFolder, app.Logger, cultivarQuery, blockQuery),
                _ => PickPerfReporter.Create(app.OutputFolder, app.Logger, cultivarQuery, blockQuery),
            };

            return new PerfPageViewModel(title, messageStream,
               app, settingsQuery, configQuery, sessionQuery, activityQuery, contractorQuery,
               overview,
               sessions,
               header,
               unitPresenter,
               ranking,
               actions,
               miniActions,
               reporterTaskFactory,
               displayOptions
               );
        }

        /// <summary>
        /// Pack-punnet page. Its overview means the selector is created with hasOverview true, and
        /// LoadSessions falls back to the overview when no sessions exist.
        /// </summary>
        public static PerfPageViewModel CreatePackPunnetPage(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, ILightSessionQuery lightSessionQuery, IActivityQuery activityQuery,
            ILocationQuery locationQuery, IWorkQuery workQuery, IContractorQuery contractorQuery,
            IPunnetIssueQuery punnetIssueQuery, IPunnetTypeQuery punnetTypeQuery, Yummy.Employees.IEmployeeClient employeeQuery, PerformanceSharedComponentConfiguration? componentConfiguration = null, PerformancePageDisplayOptions? displayOptions = null)
        {
            return new PerfPageViewModel(title, messageStream,
               app, settingsQuery, configQuery, sessionQuery, activityQuery, contractorQuery,
               new Pack.PackPunnetOverviewModel(lightSessionQuery, punnetIssueQuery, punnetTypeQuery, locationQuery, employeeQuery, contractorQuery, app),
               new PerfSessionsViewModel(hasOverview: true),
               new HeaderStatsViewModel(title, settingsQuery),
               new UnitRatesApprovalViewModel(messageStream, app),
               new PackRankViewModel(),
               [
                   new Pack.DailyPunnetFunctionsVM(app, messageStream, punnetIssueQuery, punnetTypeQuery, employeeQuery),
                   new PieceRateCalcViewModel(),
               ],
               [
                   new PerfPage.WorkerSnapTimeVM(messageStream, activityQuery, locationQuery, workQuery, settingsQuery, componentConfiguration?.WorkerSnapTime),
                   new PerfPage.WorkerPerfRecordsVM(messageStream, activityQuery, locationQuery),
               ],
               PackPunnetPerfReporter.Create(app.OutputFolder, app.Logger),
               displayOptions
               );
        }

        /// <summary>
        /// Pack-tray page without an overview. It uses the pack ranking, tray functions and the
        /// plain PerfReporter.
        /// </summary>
        public static PerfPageViewModel CreatePackTrayPage(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, IActivityQuery activityQuery,
            ILocationQuery locationQuery, IWorkQuery workQuery, IContractorQuery contractorQuery,
            ITrayPackingQuery trayQuery, IPunnetTypeQuery punnetTypeQuery, PerformanceSharedComponentConfiguration? componentConfiguration = null, PerformancePageDisplayOptions? displayOptions = null)
        {
            return new PerfPageViewModel(title, messageStream,
               app, settingsQuery, configQuery, sessionQuery, activityQuery, contractorQuery,
               null,
               new PerfSessionsViewModel(hasOverview: false),
               new HeaderStatsViewModel(title, settingsQuery),
               new UnitRatesApprovalViewModel(messageStream, app),
               new PackRankViewModel(),
               [
                   new Pack.PackTrayFunctionsVM(app, messageStream, trayQuery, punnetTypeQuery),
                   new PieceRateCalcViewModel(),
               ],
               [
                   new PerfPage.WorkerSnapTimeVM(messageStream, activityQuery, locationQuery, workQuery, settingsQuery, componentConfiguration?.WorkerSnapTime),
                   new PerfPage.WorkerPerfRecordsVM(messageStream, activityQuery, locationQuery),
               ],
               PerfReporter.Create(app.OutputFolder, app.Logger),
             displayOptions
             );
        }
        /// <summary>
        /// Piece-work page. The session editor is created first so that its Saved stream can be
        /// subscribed before the page receives it as a session action.
        /// </summary>
        public static PerfPageViewModel CreatePiecePage(
            string title, IMessageStream messageStream,
            FarmAppSettings app, IAppSettingsQuery settingsQuery, IOrgConfigQuery configQuery, ISessionQuery sessionQuery, ILightSessionQuery lightSessionQuery, IActivityQuery activityQuery,
            ILocationQuery locationQuery, IWorkQuery workQuery, Yummy.Employees.IEmployeeClient employeeQuery, IContractorQuery contractorQuery, PerformanceSharedComponentConfiguration? componentConfiguration = null, PerformancePageDisplayOptions? displayOptions = null)
        {
            var editPieceSession = new PerfPage.EditPieceSessionViewModel(messageStream, app, employeeQuery, locationQuery, activityQuery);
            // The editor only publishes its batch; it is sent on here under a fresh command id, as the add form's is.
            editPieceSession.Saved.Subscribe(async batch =>
            {
                // Each save gets a new Guid, so two saves of the same batch are sent as two
                // separate commands.
                var message = await messageStream.SendAsync(new AddPiecemealBatchCommand(Guid.NewGuid(), batch));
                // The result is shown on the editor itself, not in the page Message.
                editPieceSession.Message = message.Success ? "Successfully added" : "Error: " + message.Message;
            });
            return new PerfPageViewModel(title, messageStream,
               app, settingsQuery, configQuery, sessionQuery, activityQuery, contractorQuery,
               new PerfPage.PerfPieceOverviewModel(lightSessionQuery, workQuery, employeeQuery, locationQuery, messageStream, app, configQuery),
               new PerfSessionsViewModel(hasOverview: true),
               new HeaderStatsViewModel(title, settingsQuery),
               new UnitRatesApprovalViewModel(messageStream, app),
               new RankingViewModel(),
               [
                   editPieceSession,
                   new PieceRateCalcViewModel(),
               ],
               [
                   new PerfPage.WorkerSnapTimeVM(messageStream, activityQuery, locationQuery, workQuery, settingsQuery, componentConfiguration?.WorkerSnapTime),
                   new PerfPage.WorkerPerfRecordsVM(messageStream, activityQuery, locationQuery),
               ],
               PerfReporter.Create(app.OutputFolder, app.Logger),
               displayOptions
               );
        }

        /// <summary>
        /// Only forwards the session to the selector. The load then runs through the selector's
        /// SessionSelected subscription.
        /// </summary>
        private async void handleSessionChangedFromOverview(ISessionStats session)
        {
            this.SessionsSelector.SelectSession(session);
        }
        /// <summary>
        /// Stores the load task before awaiting it, so LoadSessions can await the body load that
        /// the latest selection started.
        /// </summary>
        private async void handleSessionChanged(ISessionStats session)
        {
            this.selectedSessionLoadTask = this.HandleSessionChangedAsync(session);
            await this.selectedSessionLoadTask;
        }
        /// <summary>
        /// Resets the selection-dependent parts of the page and then loads the performance body.
        /// Clearing both action rows before the load keeps them from showing data for the previous
        /// session.
        /// </summary>
        private async Task HandleSessionChangedAsync(ISessionStats session)
        {
            // The incoming session is matched to an entry of Sessions by comparing GetVars() with
            // ==, and the stored selection is that entry rather than the object passed in.
            var selectedWorkSession = Sessions.FirstOrDefault(a => a.GetVars() == session?.GetVars());
            // A null session shows the overview when there is one. Without an overview it shows
            // GotNothing when Sessions is empty and Ready otherwise. A real selection always gives
            // Ready.
            ScreenMode = session == null
                ? this.HasOverview
                    ? ScreenStates.Overview
                    : Sessions.Count == 0
                        ? ScreenStates.GotNothing
                        : ScreenStates.Ready
                : ScreenStates.Ready;
            // Assigned before HeaderStats and LoadPerformance run, because LoadPerformance reads
            // SelectedSession to choose what to load.
            this.SelectedSession = selectedWorkSession;
            ClearSessionBodyError();
            this.HeaderStats.LoadSession(selectedWorkSession);

            // Clear both action rows.
            foreach (var action in SessionActions) action.Clear();
            // Mini actions are cleared too, and displayPerfData later reloads them with the new
            // session.
            foreach (var action in MiniActions) action.Clear();

            // Awaited so that the task stored by handleSessionChanged ends only when the body has
            // been loaded or has failed.
            await LoadPerformance();
        }

        private void unit_RateChanged(WorkSessionUnitVM unit)
        {
            // Trigger recalculation of the header stats when the rate of a unit changes
            HeaderStats.Recalculate();
        }

        /// <summary>
        /// The selection is passed unchanged to every worker-aware action in both rows. ToList
        /// takes a snapshot of the matches before the calls run.
        /// </summary>
        private void handleSelectedWorkersChanged(IEnumerable<PerfWorkerPay> workers)
        {
            this.SessionActions.OfType<IWorkerAction>().ToList().ForEach(action => action.SelectWorkers(workers));
            this.MiniActions.OfType<IWorkerAction>().ToList().ForEach(action => action.SelectWorkers(workers));
        }

        /// <summary>
        /// Does nothing on pages without an overview component.
        /// </summary>
        private void ExecuteGoToOverview()
        {
            if (this.HasOverview)
            {
                ScreenMode = ScreenStates.Overview;
            }
        }

        /// <summary>
        /// Exports the currently filtered PerfWorkers, so the employer filter also limits the
        /// report. It returns silently when no rows are shown.
        /// </summary>
        private async void ExecuteExport(string reportType)
        {
            if (PerfWorkers.Count == 0) return;
            // The reporter is awaited here directly, so exporting does not depend on LoadReports
            // having run.
            var reporter = await this.reporterFactory;
            // For a report type "X" and the current work date, the name is "Performance X
            // yyyy-MM-dd.csv" with the date filled in.
            var fileName = $"Performance {reportType} {WorkDate:yyyy-MM-dd}.csv";
            // A failure while writing the report or opening the written file is shown as a
            // message.
            try
            {
                // UseShellExecute opens the written file in the application the system links to
                // its type. A failure in RunReport or Process.Start goes to the page message and
                // is not rethrown.
                var filePath = await reporter.RunReport(reportType, PerfWorkers, fileName);
                var psi = new System.Diagnostics.ProcessStartInfo(filePath)
                { UseShellExecute = true };
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Finds a session action by title, ignoring case, among SessionActions only. Mini actions
        /// cannot be opened this way.
        /// </summary>
        private void ExecuteShowFunction(string function)
        {
            // A title that matches nothing, such as one from an action that was removed, switches
            // the body back to the rankings and clears the selected function.
            var selectedFunction = SessionActions.FirstOrDefault(a => a.Title.ToLower() == function.ToLower());
            if (selectedFunction == null)
            {
                SelectedFunction = null;
                BodyMode = SessionBodyMode.RankingState;
                return;
            }
            SelectedFunction = selectedFunction;
            BodyMode = SessionBodyMode.BodyFunctionState;
            // The body switches to the function even when no session is selected; the function is
            // only loaded once a session and worker rows exist. LoadPerformance calls this method
            // again after each reload to push fresh rows.
            if (SelectedSession != null && PerfWorkers != null)
            {
                selectedFunction.LoadSession(SelectedSession, PerfWorkers);
            }
        }

        /// <summary>
        /// Returns the body to the rankings before reloading. LoadPerformance shows the error state
        /// again if the load fails a second time.
        /// </summary>
        private async void ExecuteRetrySession()
        {
            ClearSessionBodyError();
            BodyMode = SessionBodyMode.RankingState;
            await LoadPerformance();
        }

        /// <summary>
        /// Enabled only with a selected session and while the page is not loading. LoadPerformance
        /// and ShowSessionBodyError raise CanExecuteChanged so that the button state refreshes.
        /// </summary>
        private bool CanRetrySession()
        {
            return SelectedSession != null && ScreenMode != ScreenStates.Loading;
        }

        /// <summary>
        /// Loads all sessions for a date and selects one of them. When preferredSessionId matches a
        /// loaded session that session is selected; otherwise the first session is. A call made
        /// while another is still loading is ignored, not queued.
        /// </summary>
        private async Task LoadSessions(DateTime date, int? preferredSessionId = null)
        {
            // This guard is why reloads requested during a load are dropped. WorkDate is not
            // changed when a call is dropped.
            if (ScreenMode == ScreenStates.Loading) return;
            WorkDate = date;

            // Every child view model is cleared before the state becomes Loading, so no part of
            // the page shows the previous date's data while the load runs.
            CSessions.Clear();
            Sessions.Clear();
            this.SessionsSelector.Clear();
            this.Rankings.Clear();
            this.HeaderStats.Clear();
            this.RateApproval.Clear();
            ClearSessionBodyError();
            ScreenMode = ScreenStates.Loading;
            BodyMode = SessionBodyMode.RankingState;

            try
            {
                ShowMessage($"loading {date:dddd d MMMM}");

                // The lookup lists and the session query start together. The overview load is
                // awaited while both are running.
                var tLists = LoadLists();
                var tCs = sessionQuery.GetSessionsAsync(WorkDate);
                if (this.HasOverview)
                {
                    await this.Overview!.Load(WorkDate);
                }
                // The session result is awaited before the lists, and the lists are awaited before
                // any session is handed on, because LoadPerformance needs config and settings from
                // LoadLists.
                var csessions = await tCs;
                await tLists;//to avoid exception below

                if (csessions.Success)
                {
                    foreach (var s in csessions.Result)
                    {
                        CSessions.Add(s);
                    }

                    // The selector receives the daily groupings rather than the raw query results,
                    // which stay in CSessions.
                    foreach (var s in WorkSessionVM.GetDailySessions(csessions.Result))
                    {
                        Sessions.Add(s);
                    }
                    ShowMessage(null);
                }
                else
                {
                    ShowError(csessions.Message);
                }

                // Resets the employer list to the "All employers" entry alone; LoadPerformance
                // fills it from the worker records.
                this.RebuildEmployerFilter([]);
                // The selector is only loaded when at least one session exists. When the query
                // fails, Sessions stays empty and the page ends in the overview or GotNothing
                // state.
                if (Sessions.Count > 0)
                {
                    this.SessionsSelector.LoadSessions(Sessions);
                }
            }
            catch (Exception ex)
            {
                ShowError("!! " + ex.Message);
            }
            //By this point CSessions, Sessions, messages should be populated

            if (this.PreferOverview || (Sessions.Count == 0 && this.HasOverview))
            {
                // The overview is shown when the options prefer it or when there are no sessions
                // to show. In this case no session is selected automatically.
                ScreenMode = ScreenStates.Overview;
            }
            else if (Sessions.Count == 0)
            {
                ScreenMode = ScreenStates.GotNothing;
            }
            else
            {
                ScreenMode = ScreenStates.Ready;

                // Restore the user's selection where it's still available; fall back to the first session.
                var preferred = preferredSessionId.HasValue
                    ? Sessions.FirstOrDefault(a => a.SessionId == preferredSessionId)
                    : null;
                // Example: the selected session id is 12 and session 12 still exists after the
                // reload, so it is selected again. If session 12 has gone, the first session is
                // selected instead.
                if (preferred != null)
                {
                    SessionsSelector.SelectSession(preferred);
                }
                else
                {
                    SessionsSelector.SelectFirst();
                }

                // Awaits the task last stored by handleSessionChanged, so callers such as RunQuery
                // and ReloadSelectedSessionAsync continue only after the body load has ended.
                await selectedSessionLoadTask;
            }
        }

        /// <summary>
        /// Clearing lastLoaded makes the next LoadLists fetch activities, contractors, config and
        /// settings again, even within the hour.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            lastLoaded = null; //force reload
            base.OnNavigatedTo();
        }

        /// <summary>
        /// The reporter is loaded first so that the report names are bound before any session data
        /// arrives.
        /// </summary>
        public async Task RunQuery(DateTime date)
        {
            await LoadReports();
            await LoadSessions(date);
        }

        /// <summary>
        /// Reloads the session list and returns to the same selected session (if it still
        /// appears in results) instead of resetting to the first session. Use this when a
        /// background refresh must not abandon the user's current session context.
        /// </summary>
        private async Task ReloadSelectedSessionAsync()
        {
            // The id is read before LoadSessions clears the lists and resets the selection.
            var preferredId = SelectedSession?.SessionId;
            await LoadSessions(WorkDate, preferredId);
        }

        /// <summary>
        /// Reloads performance data for the currently selected session in place, without
        /// resetting the session list. Used after a mini-action saves a change that
        /// needs to flow back into the workers list.
        /// </summary>
        private Task ReloadSelectedPerformanceAsync()
        {
            // Keeps the session list and the selection as they are and rebuilds only the workers,
            // rates and dependent panels.
            return LoadPerformance();
        }

        /// <summary>
        /// Rebuilds the body for SelectedSession. It clears everything, fetches worker records and
        /// rates together, drops the results if the selection changed during the fetch, attaches
        /// pay groups to each unit, and then fills the display. On failure it shows the session
        /// body error and leaves the lists empty.
        /// </summary>
        private async Task LoadPerformance()
        {
            // The clearing happens before any await, so a load that ends early on a null session
            // or an error still leaves the body empty.
            this.allPerfWorkers!.Clear();
            this.PerfWorkers.Clear();
            this.RebuildEmployerFilter([]);
            this.Rankings.Clear();
            this.RateApproval.Clear();
            this.SessionRates.Clear();
            this.PerfEvents = null;
            this.WorkerTimes = null;
            this.sessionEvidence = null;
            ClearSessionBodyError();
            RetrySessionCommand?.RaiseCanExecuteChanged();
            var sess = SelectedSession;
            // With no selected session the body stays cleared; this happens, for example, when the
            // overview is showing.
            if (sess == null) return;

            // A new pay calculator is built for each load from the session, the config's casual
            // pay rate and the global settings, which LoadLists must have filled first.
            this.payCalculator = Yummy.Performance.HortAward2022.Create(sess, this.config!.CasualPayRate, settings.GlobalAppSettings);

            //merely hold the list of workers for this session, so they don't display while deleting
            List<IPerfWorker> sessionperfs = new();
            try
            {
                ShowMessage($"Loading {sess.WorkDate:ddd} {sess.ActivityName} {sess.DivisionName} {sess.LocationName}");

                var tPerf = sessionQuery.GetSessionDataAsync(sess.GetVars());
                var tRates = sessionQuery.GetRatesAsync(sess.GetVars());
                // Both requests are awaited before either result is used, so a failure in either
                // one lands in the catch below.
                await Task.WhenAll(tPerf, tRates);

                // A different session was selected during the fetch. That newer load owns the
                // page, so this result is discarded.
                if (sess != this.SelectedSession) return;
                // An overlapping load for the same session has already filled the rows. Returning
                // here stops the workers from being added twice.
                if (this.allPerfWorkers.Any()) return;

                var rates = await tRates;
                // A failed rates query only shows a message. The worker records are still
                // processed, with SessionRates left empty.
                if (rates.Success)
                {
                    foreach (var r in rates.Result)
                    {
                        SessionRates.Add(r);
                    }
                }
                else
                {
                    this.ShowMessage(rates.Message);
                }

                // Nothing after the await above yields the thread, so the checks made above still
                // hold while the rows are built.
                var perfsCR = await tPerf;
                if (perfsCR.Success)
                {
                    foreach (var p in perfsCR.Result)
                    {
                        // Each record is linked to the session object held in sess before it is
                        // used for evidence, pay groups or rows.
                        p.SetSession(sess);
                        sessionperfs.Add(p);
                    }
                    // An empty but successful result is shown as a body error instead of an empty
                    // ranking, and no rows are built.
                    if (sessionperfs.Count == 0)
                    {
                        this.ShowSessionBodyError("No pick records found", "No picker performance records were returned for this session yet.", $"Session: {sess.WorkDate:ddd d MMM} {sess.ActivityName} {sess.DivisionName} {sess.LocationName}");
                        return;
                    }
                    // Reduce the session's worker records to an evidence snapshot shared with the evidence consumers.
                    var evidence = PerfSessionEvidenceAdapter.Reduce(sessionperfs, sess.StartTime);
                    // Kept for displayPerfData, which passes it to the snap-time mini action.
                    this.sessionEvidence = evidence.Snapshot;

                    // Narrow the session's boundaries to the evidence; the derived start is adopted
                    // when the stored one is not credible.
                    if (sess is WorkSessionVM workSession)
                    {
                        // Only WorkSessionVM sessions are refined. The flag decides whether the
                        // derived start replaces the stored one.
                        workSession.RefineBoundaries(evidence.Snapshot, evidence.MaterialisedStartIsCredible);
                    }

                    ShowMessage(null);

                    if (sess is WorkSessionVM sessionVM)
                    {
                        // Pay groups are built only for units that have none yet, so loading the
                        // same session again does not add duplicate groups.
                        foreach (var oUnit in sessionVM.UnitVMs)
                        {
                            //unit might already be populated
                            if (!oUnit.RatioedPayGroups.Any())
                            {
                                // The calculator from Create is used here as HortAward2022, for
                                // its pay-group and eligibility members.
                                var hortCalc = (HortAward2022)this.payCalculator;
                                // The groups come from workers that pass the piece-rate
                                // eligibility filter, not from every record in the session.
                                var (primaryPayGroup, payGroups) = hortCalc.GetPayGroupDisplays(hortCalc.ApplyPieceRateEligibilityFilter(sessionperfs));
                                foreach (var p in payGroups)
                                {
                                    // Each group's rate is set from the calculator's reference
                                    // hourly rate and this unit's rate before the group is
                                    // attached to the unit.
                                    p.UpdateRate(hortCalc.ReferenceHourlyRate, oUnit.Rate);
                                    oUnit.RatioedPayGroups.Add(p);
                                }
                                oUnit.PrimaryPayGroup = primaryPayGroup;
                            }
                        }
                    }

                }
                else
                {
                    // A failed record query sets both the page message and the body error, and
                    // returns with no rows.
                    this.ShowError(perfsCR.Message);
                    this.ShowSessionBodyError("Could not load picker performance", "The selected session summary is still shown above, but the detailed picker records could not be loaded.", perfsCR.Message);
                    return;
                }

            }
            catch (Exception ex)
            {
                // An exception from either query, or from the evidence and pay-group steps, ends
                // the load here with empty rows and an error body.
                ShowError("!! " + ex.Message);
                this.ShowSessionBodyError("Could not load session details", "The selected session summary is still shown above, but the detailed body failed while loading.", ex.Message);
                return;
            }
            // Rows are built in descending UnitsPerHour order, so that order carries through to
            // PerfWorkers and to the rankings input.
            foreach (var pw in sessionperfs.OrderByDescending(a => a.UnitsPerHour))
            {
                var pwp = new PerfWorkerPay(pw, this.payCalculator);
                this.allPerfWorkers.Add(pwp);
            }
            // The employer list is rebuilt from this session's workers, which resets the selection
            // to "All employers" after every reload.
            this.RebuildEmployerFilter(sessionperfs);

            // Run after the filter reset, so the display begins unfiltered.
            this.displayPerfData();

            // Re-push the current SelectedFunction (if any) with freshly built PerfWorkers.
            if (this.SelectedFunction != null)
            {
                // The function is looked up again by its title, so a function that is still open
                // receives the new rows.
                ExecuteShowFunction(this.SelectedFunction.Title);
            }
        }

        /// <summary>
        /// Applies the employer filter to allPerfWorkers and reloads every child view model from
        /// the result. It is also run when the employer changes, without fetching again.
        /// </summary>
        private void displayPerfData()
        {
            this.PerfWorkers.Clear();
            if (this.SelectedSession != null)
            {
                // A null selection or the -1 sentinel keeps every row. Example: with employer id 7
                // selected, only rows whose Perf.ContractorId is 7 are kept.
                foreach (var p in this.allPerfWorkers!.Where(p => (SelectedContractor is null || SelectedContractor.Id == -1 || p.Perf.ContractorId == SelectedContractor?.Id)))
                {
                    this.PerfWorkers.Add(p);
                }

                // The approval, ranking and header panels all receive the same filtered rows, so
                // their totals follow the employer filter.
                this.RateApproval.LoadSession(this.SelectedSession, this.PerfWorkers, this.SessionRates, (HortAward2022)this.payCalculator!);
                this.Rankings.Load(this.PerfWorkers);
                this.HeaderStats.LoadPerformance(this.PerfWorkers, (HortAward2022)this.payCalculator!);

                // Feed the session evidence in before LoadSession.
                foreach (var action in MiniActions)
                {
                    // The snap-time action receives the evidence before its LoadSession call, as
                    // the existing comment requires.
                    if (action is ZensaRix.Performance.PerfPage.WorkerSnapTimeVM snapTime)
                    {
                        snapTime.LoadEvidence(this.sessionEvidence);
                    }
                    // Every mini action is loaded with the filtered rows, not with allPerfWorkers.
                    action.LoadSession(this.SelectedSession, this.PerfWorkers);
                }

                // Times and events are flattened into arrays from the filtered rows. Setting the
                // properties raises change notifications for the timeline.
                WorkerTimes = this.PerfWorkers.SelectMany(p => p.Perf.Times).ToArray();
                PerfEvents = this.PerfWorkers.SelectMany(p => p.Perf.GetEvents()).ToArray();
            }

            // Runs whether or not a session is selected. It makes the first mini action current
            // when the default view of the collection has no current item.
            var workersView = CollectionViewSource.GetDefaultView(this.MiniActions);
            if (workersView.CurrentItem == null)
            {
                workersView.MoveCurrentToFirst();
            }
        }

        /// <summary>
        /// Fetches activities, contractors, config and settings for WorkDate, unless they were
        /// loaded under an hour ago for the same date. Example: loaded at 09:00 for one date, a
        /// call at 09:45 for that date returns at once, while a call at 10:01 or for another date
        /// fetches again.
        /// </summary>
        private async Task LoadLists()
        {
            // Three conditions must all hold to skip the fetch: a previous load exists, it is
            // under 60 minutes old, and it was for the same calendar date.
            if (lastLoaded is not null)
            {
                if (lastLoaded.Value.AddMinutes(60) > DateTimeOffset.Now)
                {
                    if (this.lastDate?.Date == WorkDate.Date)
                    {
                        return;
                    }
                }
            }
            // The four requests start together and are read only after WhenAll, so a failure in
            // any of them comes out of this method.
            var tAct = this.activityQuery.GetAllAsync();
            var tCon = contractorQuery.GetAllAsync();
            var tConf = configQuery.GetCurrentConfig(WorkDate);
            var tSet = settingsQuery.GetFMSSettings(WorkDate);

            await Task.WhenAll(tAct, tCon, tConf, tSet);
            this.allActivities = (await tAct).ToList();
            this.allContractors = (await tCon).ToList();
            this.config = await tConf;
            // Only the Result of the settings response is kept; its success flag is not checked
            // here.
            this.settings = (await tSet).Result;
            // The cache time and date are recorded only after every request has finished, so a
            // failed fetch is attempted again on the next call.
            this.lastLoaded = DateTimeOffset.Now;
            this.lastDate = WorkDate;
        }

        /// <summary>
        /// Loads the reporter and its report names once. Later calls do nothing because Reporter is
        /// no longer null.
        /// </summary>
        private async Task LoadReports()
        {
            if (this.Reporter is null)
            {
                // ReportNamesCV has no value until this point, so the page raises a change
                // notification for it once it exists.
                this.Reporter = await this.reporterFactory;
                reportNames = new ObservableCollection<string>(Reporter.ReportNames);
                this.ReportNamesCV = new ListCollectionView(reportNames);
                this.RaisePropertyChanged(nameof(ReportNamesCV));
                // The first report name is made current so that a report is chosen before the user
                // picks one.
                this.ReportNamesCV.MoveCurrentToFirst();
            }
        }
        /// <summary>
        /// Rebuilds the employer choices from the given workers and resets the selection to "All
        /// employers". Called with an empty list, it leaves only the sentinel entry.
        /// </summary>
        private void RebuildEmployerFilter(IEnumerable<IPerfWorker> sessionWorkers)
        {
            // A null input becomes empty, and null workers are skipped before each contractor id
            // and employer name is taken.
            var sessionEmployers = (sessionWorkers ?? [])
                .Where(worker => worker != null)
                .Select(worker => (worker.ContractorId, worker.EmployerName))
                .ToArray();
            // An empty list is used when the contractors have not been loaded, so only names found
            // in the session records are available then.
            var contractors = ResolveSessionContractors(allContractors ?? [], sessionEmployers);

            ContractorsList.Clear();
            // The sentinel is always first, followed by the resolved employers in name order.
            ContractorsList.Add(this.contractorALL);
            foreach (var contractor in contractors)
            {
                ContractorsList.Add(contractor);
            }

            // "All employers" is the established no-specific-selection state. Do not auto-select
            // the first contractor; an employer is only selected explicitly.
            this.selectedContractor = this.contractorALL;
            // The change is raised by hand because the setter, which would refilter the rows, is
            // bypassed.
            this.RaisePropertyChanged(nameof(SelectedContractor));
        }

        /// <summary>
        /// Turns session employer pairs into one Contractor each, using the known record where one
        /// exists. Example: known has id 5; the session has (5,"A"), (9,null), (9," ") and (0,"B").
        /// The result is the known contractor 5 and a new "Employer 9", sorted by name, with id 0
        /// left out.
        /// </summary>
        internal static IReadOnlyList<Contractor> ResolveSessionContractors(IEnumerable<Contractor>? knownContractors, IEnumerable<(int ContractorId, string? EmployerName)>? sessionEmployers)
        {
            // Known contractors with the same id collapse to the first one seen, so ToDictionary
            // never receives a duplicate key.
            var knownById = (knownContractors ?? [])
                .Where(contractor => contractor != null)
                .GroupBy(contractor => contractor.Id)
                .ToDictionary(group => group.Key, group => group.First());

            // Ids of zero or below are dropped. For an unknown id, the first employer name that is
            // not blank is used, or "Employer {id}" when every name is blank or null.
            return (sessionEmployers ?? [])
                .Where(employer => employer.ContractorId > 0)
                .GroupBy(employer => employer.ContractorId)
                .Select(group => knownById.TryGetValue(group.Key, out var known)
                    ? known
                    : Contractor.CreateEmpty(group.Key,
                        group.Select(employer => employer.EmployerName).FirstOrDefault(name => !string.IsNullOrWhiteSpace(name)) ?? $"Employer {group.Key}"))
                .OrderBy(contractor => contractor.ContractorName)
                .ToArray();
        }

        /// <summary>
        /// Groups the units of every session in Sessions into WorkUnitTotals, one entry per group
        /// that WorkSessionUnit.GroupByUnit returns.
        /// </summary>
        private void displayPeriodTotals()
        {
            WorkUnitTotals.Clear();
            foreach (var workUnitTotal in WorkSessionUnit.GroupByUnit(Sessions.SelectMany(s => s.GetUnits()).ToList()))
            {
                WorkUnitTotals.Add(workUnitTotal);
            }
        }

        /// <summary>
        /// Errors and progress text share the single Message property, so each call replaces
        /// whatever was shown before.
        /// </summary>
        private void ShowError(string? error)
        {
            Message = error;
        }

        private void ShowMessage(string? message)
        {
            Message = message;
        }

        /// <summary>
        /// Switches the body to the error state with the three texts. The retry command is
        /// refreshed so that the retry button reflects the current state.
        /// </summary>
        private void ShowSessionBodyError(string title, string message, string detail)
        {
            SessionBodyErrorTitle = title;
            SessionBodyErrorMessage = message;
            SessionBodyErrorDetail = detail;
            BodyMode = SessionBodyMode.ErrorState;
            RetrySessionCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only empties the three texts and leaves BodyMode unchanged. Callers that want to leave
        /// the error view set BodyMode themselves, as ExecuteRetrySession and LoadSessions do.
        /// </summary>
        private void ClearSessionBodyError()
        {
            SessionBodyErrorTitle = null;
            SessionBodyErrorMessage = null;
            SessionBodyErrorDetail = null;
        }
    }
}
