/*
 * Drives a WPF screen that lists one week of hosted work sessions for a selected home employer and
 * host, and queues scan, import, delete, validation and pay-repair commands against them. Loading
 * runs in a chain: employers, then hosts, then the session query, with loadingContext stopping the
 * selection setters from starting their own reloads while the lists are being filled. Each queued
 * command stores its guid and type. A polling loop then reads that command's log and status every
 * three seconds, feeds log lines into the command log and per-row import progress, and on
 * completion fetches the scan, validation or repair payload. When the loop ends it can reload the
 * sessions and chain a follow-up session or week scan, based on flags the command methods set. A
 * scan result is overlaid onto the session rows and marked stale by any change, so import stays
 * disabled until a fresh scan arrives.
 */
using Talredex;
using Talredex.Work;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Types;
using Yummy.Work.Reporting;

namespace ZensaRix.Work.Hosts
{
    /// <summary>
    /// Screen view model. Its session, employer, host and validation lists are private
    /// ObservableCollections, and the view binds to them only through ListCollectionView wrappers.
    /// Almost every derived property is computed on read, so any code that changes an input must
    /// raise the dependent names itself, as the setters and helpers below do.
    /// </summary>
    public class HostedSessionsViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Upper bound on lines kept by AppendCommandLog; when a 61st line is added, the oldest
        /// line is dropped so the log shows the latest 60.
        /// </summary>
        private const int MaxCommandLogLines = 60;

        /// <summary>
        /// Both constructors call SetWeek, so this is set once construction finishes; the null
        /// default only matters inside the constructor before that call.
        /// </summary>
        public YummyWeek WorkWeek { get; private set; } = null;

        /// <summary>
        /// Falls back to today only while WorkWeek is null; these dates are the range sent by the
        /// validate and pay-repair commands.
        /// </summary>
        public DateTime StartDate => WorkWeek?.StartDate ?? DateTime.Today;

        public DateTime EndDate => WorkWeek?.EndDate ?? DateTime.Today;

        public override string Title => "Host Farms";

        private DateTime selectedWeek = DateTime.Today;

        /// <summary>
        /// Written by SetWeek to the loaded week's date; ExecuteLoadWeek steps forward or back from
        /// this value, not from today.
        /// </summary>
        public DateTime SelectedWeek { get { return selectedWeek; } set { selectedWeek = value; OnPropertyChanged(); } }

        private string pageMessage;

        /// <summary>
        /// PageStatusMessage and HasPageMessage are both read from this value, so the setter raises
        /// them as well; without that the status banner would not update.
        /// </summary>
        public string PageMessage
        {
            get => pageMessage;
            set
            {
                pageMessage = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PageStatusMessage));
                OnPropertyChanged(nameof(HasPageMessage));
            }
        }

        private string commandLogText;

        /// <summary>
        /// Replaced as a whole string by AppendCommandLog and ResetCommandLog; HasCommandLog reads
        /// it, so it is raised here too.
        /// </summary>
        public string CommandLogText
        {
            get => commandLogText;
            set
            {
                commandLogText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasCommandLog));
            }
        }


        public string PageStatusMessage => PageMessage;

        public bool HasPageMessage => !string.IsNullOrEmpty(pageMessage);

        public bool HasCommandLog => !string.IsNullOrWhiteSpace(commandLogText);

        /// <summary>
        /// Stays true after a command ends as long as a percent was recorded; only ResetCommandLog
        /// puts the percent back to null.
        /// </summary>
        public bool HasCommandProgress => commandProgressPercent.HasValue || IsWorking;

        public int CommandProgressPercent => commandProgressPercent ?? 0;

        public string CommandProgressOperationText => commandProgressOperationText;

        /// <summary>
        /// The latest status message wins. With no message, the text depends only on IsWorking, for
        /// example "Idle" once a command finished and nothing else was written.
        /// </summary>
        public string CommandProgressText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(commandStatusText))
                    return commandStatusText;

                return IsWorking ? "Working..." : "Idle";
            }
        }

        /// <summary>
        /// The private setter goes through SetCurrentScanResult, so assigning a scan also clears
        /// staleness, raises every scan-derived property and overlays the result onto the session
        /// rows.
        /// </summary>
        public HostedWorkImportScanResult CurrentScanResult
        {
            get => currentScanResult;
            private set => SetCurrentScanResult(value);
        }

        public bool HasScanResult => currentScanResult != null;

        public bool IsScanStale => isScanStale;

        /// <summary>
        /// Three states: no scan; a scan that MarkScanStale has flagged after an import, delete or
        /// repair was queued; and a scan newer than any such change.
        /// </summary>
        public string ScanStateText => currentScanResult == null
            ? "Not scanned"
            : isScanStale
                ? "Scan stale - scan again"
                : "Scan current";

        /// <summary>
        /// True when a validation payload exists or when any per-employee rows are present, so an
        /// empty payload still counts as a result.
        /// </summary>
        public bool HasValidationResult => currentValidationResult != null || validationRows.Count > 0;

        /// <summary>
        /// The null-conditional count comparison evaluates to false when there is no validation
        /// payload, so only rows and shared issues count then.
        /// </summary>
        public bool HasValidationIssues => validationRows.Count > 0 ||
            GeneralValidationIssues.Any() || currentValidationResult?.PostImportSignals.Count > 0;

        /// <summary>
        /// Pre-import issues tied to no employee name, host employee id or worker id;
        /// AppendHostedWorkValidationResult leaves exactly these out of the per-employee rows, so
        /// they are shown here instead.
        /// </summary>
        public IEnumerable<HostedWorkValidationIssue> GeneralValidationIssues =>
            currentValidationResult?.PreImportIssues.Where(a =>
                a.EmployeeName == null && a.HostEmployeeId == null && a.WorkerId == null) ?? Enumerable.Empty<HostedWorkValidationIssue>();

        /// <summary>
        /// Example with a payload: 2 rows, 1 shared issue and 3 post-import signals read "2
        /// employee(s) and 1 shared setting(s) need attention; 3 Host session(s) changed after
        /// import."
        /// </summary>
        public string ValidationSummaryText => currentValidationResult == null
            ? validationRows.Count == 0
                ? "Employment and pay setup is aligned for the scanned workers."
                : $"{validationRows.Count} scanned worker(s) need employment or pay review."
            : $"{validationRows.Count} employee(s) and {GeneralValidationIssues.Count()} shared setting(s) need attention; {currentValidationResult.PostImportSignals.Count} Host session(s) changed after import.";

        /// <summary>
        /// Shows at most the first three post-import signal messages, one per line, and an empty
        /// string when there are none.
        /// </summary>
        public string ValidationChangeText => currentValidationResult?.PostImportSignals.Count > 0
            ? string.Join(Environment.NewLine, currentValidationResult.PostImportSignals.Take(3).Select(a => a.Message))
            : "";

        public bool CanValidateWeek => CanQueueWeek && !IsWorking;

        /// <summary>
        /// Rows call back into this property whenever their selection changes, so the repair button
        /// follows the ticks without a full refresh.
        /// </summary>
        public bool CanSyncSelectedPayProfiles => !IsWorking && validationRows.Any(a => a.IsSelected && a.CanCopyHomePaySetup);

        public bool HasScanActionPoints => TopScanActionPoints.Any();

        /// <summary>
        /// A scan counts as week-wide only when it was not aimed at one session; a session scan
        /// carries that row's item key in currentScanResultTargetItemKey.
        /// </summary>
        public bool HasWeekScanResult => currentScanResult != null && string.IsNullOrWhiteSpace(currentScanResultTargetItemKey);

        public bool HasWeekScanActionPoints => WeekScanActionPoints.Any();

        public bool ShowScanSummaryChips => currentScanResult != null;

        /// <summary>
        /// Shows the readiness reported by the scan itself, while WeekScanReadinessText recomputes
        /// readiness locally from the filtered action points.
        /// </summary>
        public string ScanReadinessText => currentScanResult?.Readiness.ToString() ?? "Not scanned";

        public string WeekScanReadinessText => HasWeekScanResult ? DetermineImportReadiness().ToString() : "";

        public string ScanSessionSummaryText => currentScanResult == null
            ? "Run a scan to check the selected hosted work before importing."
            : $"{currentScanResult.Summary.ImportableSessionCount}/{currentScanResult.Summary.SourceSessionCount} sessions importable";

        public string WeekScanSessionSummaryText => HasWeekScanResult
            ? $"{currentScanResult.Summary.ImportableSessionCount}/{currentScanResult.Summary.SourceSessionCount} sessions importable"
            : "";

        public string ScanEmployeeSummaryText => currentScanResult == null
            ? ""
            : $"{currentScanResult.Summary.DistinctMappedEmployeeCount}/{currentScanResult.Summary.DistinctSourceEmployeeCount} employees mapped";

        public string WeekScanEmployeeSummaryText => HasWeekScanResult
            ? $"{currentScanResult.Summary.DistinctMappedEmployeeCount}/{currentScanResult.Summary.DistinctSourceEmployeeCount} employees mapped"
            : "";

        public string ScanIssueSummaryText => currentScanResult == null
            ? ""
            : $"{currentScanResult.Summary.BlockerCount} blockers, {currentScanResult.Summary.WarningCount} warnings, {currentScanResult.Summary.MissingRateCount} missing rates";

        /// <summary>
        /// Counts summarized categories, not raw findings: five warnings sharing code, severity and
        /// scope count as one category, and all employment setup findings together count as one
        /// blocker.
        /// </summary>
        public string WeekScanIssueSummaryText => HasWeekScanResult
            ? $"{WeekScanActionPoints.Count(a => a.Severity == HostedWorkScanSeverity.Blocker)} blocking categories, {WeekScanActionPoints.Count(a => a.Severity == HostedWorkScanSeverity.Warning)} warning categories, {currentScanResult.Summary.MissingRateCount} missing rates"
            : "";

        /// <summary>
        /// Keeps only blockers and warnings and drops the rate-approval difference code; ordered by
        /// severity descending, then scope, then code. Returns an empty sequence when no scan is
        /// held.
        /// </summary>
        public IEnumerable<HostedWorkScanActionPoint> TopScanActionPoints => currentScanResult?.ActionPoints
            .Where(a => a.Code != "HOME_HOST_RATE_APPROVAL_DIFFERS" &&
                        (a.Severity == HostedWorkScanSeverity.Blocker || a.Severity == HostedWorkScanSeverity.Warning))
            .OrderByDescending(a => a.Severity)
            .ThenBy(a => a.Scope)
            .ThenBy(a => a.Code) ?? Enumerable.Empty<HostedWorkScanActionPoint>();

        /// <summary>
        /// Empty for a session-targeted scan, so week-level chips and counts never show a single
        /// session's findings.
        /// </summary>
        public IEnumerable<HostedWorkScanActionPoint> WeekScanActionPoints => HasWeekScanResult
            ? SummarizeActionPoints(ImportReadinessActionPoints)
            : Enumerable.Empty<HostedWorkScanActionPoint>();

        /// <summary>
        /// Removes post-import change findings, so differences in work already imported do not
        /// block CanImportWeek or change the week readiness.
        /// </summary>
        public IEnumerable<HostedWorkScanActionPoint> ImportReadinessActionPoints =>
            TopScanActionPoints.Where(a => !IsPostImportChange(a));


        /// <summary>
        /// Takes every severity, unlike TopScanActionPoints, and groups the output by source
        /// session id so findings for one imported session sit together.
        /// </summary>
        public IEnumerable<HostedWorkScanActionPoint> PostImportChangeActionPoints =>
            currentScanResult?.ActionPoints
                .Where(IsPostImportChange)
                .OrderBy(a => a.SourceSessionId) ?? Enumerable.Empty<HostedWorkScanActionPoint>();

        public bool HasPostImportChanges => PostImportChangeActionPoints.Any();

        /// <summary>
        /// Counts distinct source sessions, so three findings on the same imported session report
        /// as one session.
        /// </summary>
        public string PostImportChangeSummaryText => currentScanResult == null
            ? "Scan the week to compare imported Home values with current Host Work."
            : HasPostImportChanges
                ? $"{PostImportChangeActionPoints.Select(point => point.SourceSessionId).Distinct().Count()} imported session(s) have post-import findings. Select a session for the exact difference and resolution."
                : "Imported Home values match current Host Work for the compared sessions.";

        private bool isWorking;

        /// <summary>
        /// Returns early when the value is unchanged. Every command availability flag depends on
        /// this value, which is why the setter raises each of them.
        /// </summary>
        public bool IsWorking
        {
            get => isWorking;
            set
            {
                if (isWorking == value)
                    return;

                isWorking = value;
                RaisePropertyChanged();
                OnPropertyChanged(nameof(HasCommandProgress));
                OnPropertyChanged(nameof(CommandProgressPercent));
                OnPropertyChanged(nameof(CommandProgressOperationText));
                OnPropertyChanged(nameof(CommandProgressText));
                OnPropertyChanged(nameof(CanScanWeek));
                OnPropertyChanged(nameof(CanImportWeek));
                OnPropertyChanged(nameof(CanDeleteWeek));
                OnPropertyChanged(nameof(CanScanSelectedSession));
                OnPropertyChanged(nameof(CanImportSelectedSession));
                OnPropertyChanged(nameof(CanDeleteSelectedSession));
                OnPropertyChanged(nameof(SelectedSessionDeleteActionText));
                OnPropertyChanged(nameof(CanValidateWeek));
                OnPropertyChanged(nameof(CanSyncSelectedPayProfiles));
            }
        }

        /// <summary>
        /// Lets RunQuery test and set IsWorking as one step, so two overlapping query starts cannot
        /// both proceed.
        /// </summary>
        private readonly object lockObj = new object();
        private bool isLoadingSessions;

        public bool IsLoadingSessions
        {
            get => isLoadingSessions;
            set
            {
                isLoadingSessions = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fields below are shared state between the command methods, the polling loop and the
        /// query; most are written by one and read by another.
        /// </summary>
        private readonly Yummy.Types.IMessageStream messageStream;
        private FunctionWeekViewModel functionWeekVM;
        private readonly ObservableCollection<HostedWorkSessionRow> sessionSheet;
        private readonly ObservableCollection<HostedWorkEmployerOption> employers;
        private readonly ObservableCollection<HostedWorkHostOption> hosts;
        private readonly ObservableCollection<HostedWorkValidationRow> validationRows;
        private readonly IHostedWorkScreenQuery hostedWorkQuery;
        private readonly Talredex.Client.Commander commander;
        private readonly Talredex.Client.QueuedCommandWebQuery queuedCommandQuery;
        private readonly FarmAppSettings appSettings;
        /// <summary>
        /// Guid of the command the polling loop follows; null means nothing is tracked, which stops
        /// CheckCurrentCommand and lets RecoverActiveHostedWorkCommandIfAny look for a running
        /// command.
        /// </summary>
        private Guid? processingCommandGuid;
        /// <summary>
        /// Log read cursor passed to GetLogAsync; reset to null for each new command so its log is
        /// read from its first entry.
        /// </summary>
        private long? lastCommandLogId;
        /// <summary>
        /// The running poll loop; CheckCurrentCommandIfAny starts another one only when this is
        /// null or completed.
        /// </summary>
        private Task activeCheckingTask;
        /// <summary>
        /// Shares one in-flight load between repeated navigations; EnsureLoadedInternal clears it
        /// when it finishes.
        /// </summary>
        private Task initialLoadTask;
        /// <summary>
        /// While true, the employer and host setters do not start reloads and RunQuery does not
        /// rerun a discarded query.
        /// </summary>
        private bool loadingContext;
        /// <summary>
        /// Read once when the poll loop ends: true reloads the session list, false only re-raises
        /// counts. The loop sets it back to true afterwards.
        /// </summary>
        private bool refreshCandidatesWhenCommandCompletes = true;
        private bool revalidateWhenCommandCompletes;
        private bool rescanAfterValidationCompletes;
        /// <summary>
        /// Set by import, delete and repair so the loop runs a whole-week scan after the command
        /// and any reload finish.
        /// </summary>
        private bool rescanWeekWhenCommandCompletes;
        /// <summary>
        /// Item key of a row to reselect and rescan after a single-session import or delete
        /// finishes.
        /// </summary>
        private string rescanSessionItemKey;
        /// <summary>
        /// Set by MarkScanStale while a change is in flight or done; import stays disabled until
        /// SetCurrentScanResult clears it.
        /// </summary>
        private bool isScanStale;
        private string lastCompletedCommandType;
        private string lastCommandLogEntry;
        /// <summary>
        /// Item key recorded when a session scan is queued; it becomes
        /// currentScanResultTargetItemKey only once that scan's result arrives.
        /// </summary>
        private string pendingScanResultTargetItemKey;
        /// <summary>
        /// Empty for a week scan; otherwise the row the held scan was aimed at.
        /// </summary>
        private string currentScanResultTargetItemKey;
        private HostedWorkImportScanResult currentScanResult;
        private HostedWorkValidationResult currentValidationResult;
        /// <summary>
        /// Null until a log entry or completion reports a percent; values are clamped to 0..100.
        /// </summary>
        private int? commandProgressPercent;
        private string commandStatusText;
        private string commandProgressOperationText = "Idle";
        private string processingCommandType;
        /// <summary>
        /// Incremented by each query start and by each employer or host change, so a query that
        /// returns after either one can tell its result is outdated.
        /// </summary>
        private int sessionQueryVersion;
        /// <summary>
        /// Version of the most recently started query; RunQuery compares it to decide whether a
        /// newer query already exists.
        /// </summary>
        private int lastStartedQueryVersion;
        private string selectedHostCode;
        private int? selectedEmployerId;

        /// <summary>
        /// Builds the same collections and default week without services, and creates no commands.
        /// Setting the host to null leaves the null field unchanged, so the setter returns before
        /// any query.
        /// </summary>
        public HostedSessionsViewModel()
        {
            functionWeekVM = new FunctionWeekViewModel();
            sessionSheet = new ObservableCollection<HostedWorkSessionRow>();
            employers = new ObservableCollection<HostedWorkEmployerOption>();
            hosts = new ObservableCollection<HostedWorkHostOption>();
            validationRows = new ObservableCollection<HostedWorkValidationRow>();
            SessionSheet = new ListCollectionView(sessionSheet);
            Employers = new ListCollectionView(employers);
            Hosts = new ListCollectionView(hosts);
            ValidationRows = new ListCollectionView(validationRows);
            SetWeek(YummyWeek.FromDate(DateTime.Today).GetLastWeek());
            SelectedHostCode = null;
        }

        /// <summary>
        /// Main constructor. The collections are created before FunctionWeekViewModel and SetWeek
        /// run, and all commands are wired at the end.
        /// </summary>
        public HostedSessionsViewModel(
            Yummy.Types.IMessageStream messageStream,
            IHostedWorkScreenQuery hostedWorkQuery,
            Talredex.Client.Commander commander,
            Talredex.Client.QueuedCommandWebQuery queuedCommandQuery,
            FarmAppSettings appSettings)
        {
            this.messageStream = messageStream;
            this.hostedWorkQuery = hostedWorkQuery;
            this.commander = commander;
            this.queuedCommandQuery = queuedCommandQuery;
            this.appSettings = appSettings;
            sessionSheet = new ObservableCollection<HostedWorkSessionRow>();
            employers = new ObservableCollection<HostedWorkEmployerOption>();
            hosts = new ObservableCollection<HostedWorkHostOption>();
            validationRows = new ObservableCollection<HostedWorkValidationRow>();
            SessionSheet = new ListCollectionView(sessionSheet);
            Employers = new ListCollectionView(employers);
            Hosts = new ListCollectionView(hosts);
            ValidationRows = new ListCollectionView(validationRows);
            functionWeekVM = new FunctionWeekViewModel(messageStream, appSettings);
            SetWeek(YummyWeek.FromDate(DateTime.Today).GetLastWeek());
            // Written to the field rather than the property so no session query starts before
            // EnsureLoaded has loaded employers and hosts.
            selectedHostCode = appSettings?.Org?.Code;

            ImportWeekCommand = new DelegateCommand(ExecuteImport);
            ScanWeekCommand = new DelegateCommand(ExecuteScan);
            DeleteWeekCommand = new DelegateCommand(ExecuteDelete);
            ScanSelectedSessionCommand = new DelegateCommand(ExecuteScanSelectedSession);
            ImportSelectedSessionCommand = new DelegateCommand(ExecuteImportSelectedSession);
            DeleteSelectedSessionCommand = new DelegateCommand(ExecuteDeleteSelectedSession);
            ValidateWeekCommand = new DelegateCommand(ExecuteValidateWeek);
            SyncSelectedPayProfilesCommand = new DelegateCommand(ExecuteSyncSelectedPayProfiles);
            FunctionWeekCommand = new DelegateCommand(ExecuteFunctionWeek);
            FunctionCloseCommand = new DelegateCommand(ExecuteFunctionClose);
            LoadWeekCommand = new DelegateCommand<string>(ExecuteLoadWeek);
            LastWeek = new DelegateCommand(ExecuteLastWeek);
        }

        /// <summary>
        /// These views wrap the private collections; code here changes only the underlying
        /// collections and the views follow.
        /// </summary>
        public ListCollectionView SessionSheet { get; }

        public ListCollectionView Employers { get; }

        public ListCollectionView Hosts { get; }

        public ListCollectionView ValidationRows { get; }

        public object FunctionVM { get; private set; }

        public bool IsFunctionMode => FunctionVM != null;

        public bool HasEmployers => employers.Count > 0;

        public bool HasHosts => hosts.Count > 0;

        /// <summary>
        /// Sums worker counts across all loaded rows, so a week with sessions of 4 and 6 workers
        /// reports 10 work records.
        /// </summary>
        public int TotalWorkerEntries => sessionSheet.Sum(a => a.WorkerCount);

        public int ImportedSessionCount => sessionSheet.Count(a => a.IsImported);

        /// <summary>
        /// Any queue action needs both an employer and a non-blank host code.
        /// </summary>
        public bool CanQueueWeek => SelectedEmployerId.HasValue && !string.IsNullOrWhiteSpace(SelectedHostCode);

        public bool CanScanWeek => CanQueueWeek && !IsWorking;

        /// <summary>
        /// Requires a non-stale week-wide scan with at least one importable session, and no blocker
        /// or employment setup finding among the import-readiness points. Post-import changes and
        /// the rate-approval code are already filtered out, so they cannot block.
        /// </summary>
        public bool CanImportWeek => CanQueueWeek && !IsWorking && HasWeekScanResult && !isScanStale &&
                                     currentScanResult.Summary.ImportableSessionCount > 0 &&
                                     ImportReadinessActionPoints.All(a => a.Severity != HostedWorkScanSeverity.Blocker && !IsEmploymentSetupAction(a));

        /// <summary>
        /// Counts rows shown as imported, which includes rows that ApplyItemProgress has marked
        /// imported during a running import.
        /// </summary>
        public bool CanDeleteWeek => CanQueueWeek && !IsWorking && ImportedSessionCount > 0;

        private HostedWorkSessionRow selectedSession;

        /// <summary>
        /// Moves the IsSelected flag from the old row to the new one, then drops a session-targeted
        /// scan if the selection has left that row. Every selected-session property is raised
        /// because each one reads this field.
        /// </summary>
        public HostedWorkSessionRow SelectedSession
        {
            get => selectedSession;
            set
            {
                if (ReferenceEquals(selectedSession, value))
                    return;

                if (selectedSession != null)
                    selectedSession.IsSelected = false;

                selectedSession = value;

                if (selectedSession != null)
                    selectedSession.IsSelected = true;

                ClearTargetedScanResultIfSelectionChanged();

                OnPropertyChanged();
                OnPropertyChanged(nameof(HasSelectedSession));
                OnPropertyChanged(nameof(SelectedSessionTitle));
                OnPropertyChanged(nameof(SelectedSessionDetail));
                OnPropertyChanged(nameof(SelectedSessionReadinessText));
                OnPropertyChanged(nameof(HasSelectedSessionScanResult));
                OnPropertyChanged(nameof(HasSelectedSessionScanActionPoints));
                OnPropertyChanged(nameof(SelectedSessionScanReadinessText));
                OnPropertyChanged(nameof(SelectedSessionScanSummaryText));
                OnPropertyChanged(nameof(SelectedSessionScanIssueSummaryText));
                OnPropertyChanged(nameof(SelectedSessionScanActionPoints));
                OnPropertyChanged(nameof(CanScanSelectedSession));
                OnPropertyChanged(nameof(CanImportSelectedSession));
                OnPropertyChanged(nameof(CanDeleteSelectedSession));
            }
        }

        public bool HasSelectedSession => selectedSession != null;

        public string SelectedSessionTitle => selectedSession == null
            ? ""
            : $"{selectedSession.WorkDate:ddd d MMM} - {selectedSession.ActivityName}";

        public string SelectedSessionDetail => selectedSession == null
            ? ""
            : $"{selectedSession.LocationName}, {selectedSession.WorkerCount} worker(s), source {selectedSession.SourceTableName}:{selectedSession.SessionId}";

        /// <summary>
        /// Before any scan covers the row, the row's own status is shown; after that, the scan
        /// status and detail, trimmed when the detail is empty.
        /// </summary>
        public string SelectedSessionReadinessText => selectedSession == null
            ? ""
            : !selectedSession.HasScanSession
                ? selectedSession.StatusText
                : $"{selectedSession.ScanStatusText} {selectedSession.ScanDetailText}".Trim();

        public bool HasSelectedSessionScanResult => selectedSession?.ScanSession != null;

        public bool HasSelectedSessionScanActionPoints => SelectedSessionScanActionPoints.Any();

        public string SelectedSessionScanReadinessText => selectedSession?.ScanSession?.Readiness.ToString() ?? "";

        /// <summary>
        /// For an already imported session the reconciliation compares Home and Host counts, for
        /// example "Home:Host - 8/10 workers, 40/42 time, 0/0 piece"; otherwise it shows mapping
        /// counts from the scan.
        /// </summary>
        public string SelectedSessionScanSummaryText
        {
            get
            {
                var scanSession = selectedSession?.ScanSession;
                if (scanSession == null)
                    return "";

                if (scanSession.Reconciliation is HostedWorkSessionReconciliation reconciliation)
                    return $"Home:Host - {reconciliation.DestinationWorkerCount}/{scanSession.SourceWorkerCount} workers, " +
                           $"{reconciliation.DestinationTimeRowCount}/{scanSession.TimeRowCount} time, " +
                           $"{reconciliation.DestinationPieceRowCount}/{scanSession.PieceRowCount} piece";

                return $"{scanSession.MappedWorkerCount}/{scanSession.SourceWorkerCount} workers mapped, " +
                       $"{scanSession.TimeRowCount} time, {scanSession.PieceRowCount} piece";
            }
        }

        /// <summary>
        /// A matching reconciliation gets a single sentence. A non-matching one lists missing and
        /// extra counts, and without reconciliation the summarized blocker and warning categories
        /// are counted.
        /// </summary>
        public string SelectedSessionScanIssueSummaryText
        {
            get
            {
                var scanSession = selectedSession?.ScanSession;
                if (scanSession == null)
                    return "";

                if (scanSession.Reconciliation is HostedWorkSessionReconciliation reconciliation)
                {
                    if (reconciliation.Status == HostedWorkReconciliationStatus.Match)
                        return "Imported session matches host counts.";

                    return $"{reconciliation.MissingWorkerCount} missing workers, {reconciliation.MissingTimeRowCount} missing time, " +
                           $"{reconciliation.MissingPieceRowCount} missing piece; {reconciliation.ExtraWorkerCount} extra workers, " +
                           $"{reconciliation.ExtraTimeRowCount} extra time, {reconciliation.ExtraPieceRowCount} extra piece";
                }

                var blockerCount = SelectedSessionScanActionPoints.Count(a => a.Severity == HostedWorkScanSeverity.Blocker);
                var warningCount = SelectedSessionScanActionPoints.Count(a => a.Severity == HostedWorkScanSeverity.Warning);

                return $"{blockerCount} blocking categories, {warningCount} warning categories, {scanSession.MissingRateCount} missing rates";
            }
        }

        /// <summary>
        /// Uses the same filter as TopScanActionPoints but on the row's own scan session, then
        /// summarizes, so employment findings collapse into one blocker here too.
        /// </summary>
        public IEnumerable<HostedWorkScanActionPoint> SelectedSessionScanActionPoints =>
            SummarizeActionPoints(selectedSession?.ScanSession?.ActionPoints
                .Where(a => a.Code != "HOME_HOST_RATE_APPROVAL_DIFFERS" &&
                            (a.Severity == HostedWorkScanSeverity.Blocker || a.Severity == HostedWorkScanSeverity.Warning))
                ?? Enumerable.Empty<HostedWorkScanActionPoint>());

        /// <summary>
        /// A session can be targeted only when it has a session id and a non-zero source table,
        /// because both are sent in the command.
        /// </summary>
        public bool CanScanSelectedSession => CanQueueWeek && !IsWorking && selectedSession?.SessionId.HasValue == true && selectedSession.SourceTable != 0;

        /// <summary>
        /// Besides the scan gate, needs a current scan of this row that reports it as not yet
        /// imported, with no blocker, no employment setup finding and zero missing rates.
        /// </summary>
        public bool CanImportSelectedSession => CanScanSelectedSession &&
                                                !isScanStale &&
                                                selectedSession.HasScanSession &&
                                                !selectedSession.ScanSession.AlreadyImported &&
                                                !selectedSession.HasScanBlocker &&
                                                !selectedSession.ScanSession.ActionPoints.Any(IsEmploymentSetupAction) &&
                                                selectedSession.ScanSession.MissingRateCount == 0;

        /// <summary>
        /// Delete is offered when an imported copy is known or when the scan reports ambiguous
        /// lineage, so an ambiguous import can be removed and scanned again.
        /// </summary>
        public bool CanDeleteSelectedSession => CanScanSelectedSession
                                                && (HasImportedCandidateForSelectedSourceSession()
                                                    || selectedSession?.ScanSession?.ActionPoints.Any(a =>
                                                        a.Code == "IMPORTED_SESSION_LINEAGE_AMBIGUOUS") == true);

        /// <summary>
        /// Post-import findings mean the imported copy no longer matches Host, so the button text
        /// describes deletion as a step toward re-import.
        /// </summary>
        public string SelectedSessionDeleteActionText => selectedSession?.ScanSession?.ActionPoints.Any(IsPostImportChange) == true
            ? "Delete for re-import"
            : "Delete imported copy";

        /// <summary>
        /// Trusts the scan first; otherwise looks for any loaded row with the same session id
        /// displayed as imported. Matching here is by session id alone.
        /// </summary>
        private bool HasImportedCandidateForSelectedSourceSession()
        {
            if (selectedSession?.SessionId is not int sessionId)
                return false;

            if (selectedSession.ScanSession?.AlreadyImported == true)
                return true;

            return sessionSheet.Any(a => a.SessionId == sessionId && a.IsDisplayImported);
        }

        public DelegateCommand ScanWeekCommand { get; }

        public DelegateCommand ImportWeekCommand { get; }

        public DelegateCommand DeleteWeekCommand { get; }

        public DelegateCommand ScanSelectedSessionCommand { get; }

        public DelegateCommand ImportSelectedSessionCommand { get; }

        public DelegateCommand DeleteSelectedSessionCommand { get; }

        public DelegateCommand ValidateWeekCommand { get; }

        public DelegateCommand SyncSelectedPayProfilesCommand { get; }

        public DelegateCommand FunctionWeekCommand { get; }

        public DelegateCommand FunctionCloseCommand { get; }

        public DelegateCommand<string> LoadWeekCommand { get; }

        public DelegateCommand LastWeek { get; }

        /// <summary>
        /// Clears scan and validation results before moving one week from SelectedWeek; a direction
        /// string other than the two handled clears results and loads nothing.
        /// </summary>
        private async void ExecuteLoadWeek(string direction)
        {
            ClearScanResult();
            ClearValidationResult();

            switch (direction)
            {
                case "Forward":
                    await RunQuery(YummyWeek.FromDate(SelectedWeek).GetNextWeek());
                    break;

                case "Backwards":
                    await RunQuery(YummyWeek.FromDate(SelectedWeek).GetLastWeek());
                    break;
            }
        }

        /// <summary>
        /// Jumps to the week before today's week, whatever week is loaded now.
        /// </summary>
        private async void ExecuteLastWeek()
        {
            ClearScanResult();
            ClearValidationResult();
            await RunQuery(YummyWeek.FromDate(DateTime.Today).GetLastWeek());
        }

        /// <summary>
        /// Function mode shows the shared function week view model; both flags are raised because
        /// the view switches on either one.
        /// </summary>
        private void ExecuteFunctionWeek()
        {
            FunctionVM = functionWeekVM;
            OnPropertyChanged(nameof(FunctionVM));
            OnPropertyChanged(nameof(IsFunctionMode));
        }

        private void ExecuteFunctionClose()
        {
            FunctionVM = null;
            OnPropertyChanged(nameof(FunctionVM));
            OnPropertyChanged(nameof(IsFunctionMode));
        }

        /// <summary>
        /// Scans one session for its own day only, passing the date as both start and end. The row
        /// key is recorded before queueing so the result can be tied to this row when it arrives.
        /// </summary>
        private async void ExecuteScanSelectedSession()
        {
            if (!CanScanSelectedSession || selectedSession == null)
                return;

            ClearScanResult();
            pendingScanResultTargetItemKey = selectedSession.ItemKey;
            var workDate = selectedSession.WorkDate.Date;
            var cmd = new Talredex.Work.ScanHostedWorkImportCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                workDate,
                workDate,
                selectedSession.SessionId,
                selectedSession.SourceTable,
                null,
                false);
            SetProcessingCommandType(nameof(Talredex.Work.ScanHostedWorkImportCommand));

            ResetCommandLog($"Queueing scan for {selectedSession.ActivityName} @ {selectedSession.LocationName} on {workDate:d}...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (result.Success)
            {
                processingCommandGuid = cmd.MessageGuid;
                lastCommandLogId = null;
                // A session scan leaves the list untouched, so the selection and its item key
                // survive until the result is applied.
                refreshCandidatesWhenCommandCompletes = false;
                AppendCommandLog("Session scan queued.");
                activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            }
            else
            {
                // Queue failure drops the pending target so a later week scan is not mistaken for
                // a session scan.
                pendingScanResultTargetItemKey = null;
                AppendCommandLog(result.Message);
                IsWorking = false;
            }
        }

        /// <summary>
        /// Marks the scan stale first so import buttons switch off at once, and records the row key
        /// so the poll loop reselects this row and scans it again after the reload.
        /// </summary>
        private async void ExecuteImportSelectedSession()
        {
            if (!CanImportSelectedSession || selectedSession == null)
                return;

            MarkScanStale();
            rescanSessionItemKey = selectedSession.ItemKey;
            var workDate = selectedSession.WorkDate.Date;
            var cmd = new ImportWorkFromHostCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                workDate,
                workDate,
                selectedSession.SessionId,
                selectedSession.SourceTable);
            SetProcessingCommandType(nameof(ImportWorkFromHostCommand));

            ResetCommandLog($"Queueing import for {selectedSession.ActivityName} @ {selectedSession.LocationName} on {workDate:d}...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (result.Success)
            {
                processingCommandGuid = cmd.MessageGuid;
                lastCommandLogId = null;
                refreshCandidatesWhenCommandCompletes = true;
                AppendCommandLog("Session import queued.");
                activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            }
            else
            {
                rescanSessionItemKey = null;
                // The command never ran, so the previous scan still describes the data and import
                // is allowed again.
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
            }
        }

        /// <summary>
        /// Asks for confirmation before any state changes; a No leaves the scan current and nothing
        /// queued.
        /// </summary>
        private async void ExecuteDeleteSelectedSession()
        {
            if (!CanDeleteSelectedSession || selectedSession == null)
                return;

            const string title = "Delete imported hosted work";
            var confirm = MessageBox.Show(
                $"Delete the imported copy of {selectedSession.ActivityName} @ {selectedSession.LocationName} on {selectedSession.WorkDate:d}?\n\nAfter deletion, the session will be scanned again before re-import is enabled.",
                title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirm != MessageBoxResult.Yes)
                return;

            MarkScanStale();
            rescanSessionItemKey = selectedSession.ItemKey;
            var workDate = selectedSession.WorkDate.Date;
            var cmd = new DeleteImportedWorkCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                workDate,
                workDate,
                selectedSession.SessionId,
                selectedSession.SourceTable);
            SetProcessingCommandType(nameof(DeleteImportedWorkCommand));

            ResetCommandLog($"Queueing delete for imported {selectedSession.ActivityName} @ {selectedSession.LocationName} on {workDate:d}...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (result.Success)
            {
                processingCommandGuid = cmd.MessageGuid;
                lastCommandLogId = null;
                refreshCandidatesWhenCommandCompletes = true;
                AppendCommandLog("Session delete queued.");
                activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            }
            else
            {
                rescanSessionItemKey = null;
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
            }
        }

        /// <summary>
        /// Checks employees and post-import changes over the loaded week's range. No "queued" line
        /// is logged, so the queue message stays as the last entry until the log is read.
        /// </summary>
        private async void ExecuteValidateWeek()
        {
            if (!CanValidateWeek)
                return;

            var cmd = new ValidateHostedWorkCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                StartDate,
                EndDate);
            SetProcessingCommandType(nameof(ValidateHostedWorkCommand));

            ResetCommandLog("Queueing quick employee and change check...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (!result.Success)
            {
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
                return;
            }

            processingCommandGuid = cmd.MessageGuid;
            lastCommandLogId = null;
            refreshCandidatesWhenCommandCompletes = false;
            activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
        }

        /// <summary>
        /// Works on the ticked rows that allow copying Home pay setup, with each worker sent once,
        /// and asks for confirmation before building the command.
        /// </summary>
        private async void ExecuteSyncSelectedPayProfiles()
        {
            var selected = validationRows.Where(a => a.IsSelected && a.CanCopyHomePaySetup).ToList();
            if (selected.Count == 0 || !CanSyncSelectedPayProfiles)
                return;

            var confirm = MessageBox.Show(
                $"Reconcile the complete Home pay timeline for {selected.Count} employee(s) to the bounded {SelectedHostCode} employment containing {StartDate:d}?\n\n" +
                "This replaces pay-variable rows only inside that Host employment with the Home anchor and later effective changes. It does not change identity, employment dates, another employer's history, or work records.",
                "Reconcile Home pay timeline to Host",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning);
            if (confirm != MessageBoxResult.OK)
                return;

            var cmd = new RepairHostedEmployeeEmploymentAndPayCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                StartDate,
                selected.Select(a => a.WorkerId!.Value).Distinct().ToArray());
            MarkScanStale();
            SetProcessingCommandType(nameof(RepairHostedEmployeeEmploymentAndPayCommand));

            ResetCommandLog($"Queueing bounded pay-timeline repair for {selected.Count} employee(s)...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (!result.Success)
            {
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
                return;
            }

            processingCommandGuid = cmd.MessageGuid;
            lastCommandLogId = null;
            refreshCandidatesWhenCommandCompletes = false;
            // A successful repair changes pay setup, so the loop scans the whole week again when
            // the command finishes.
            rescanWeekWhenCommandCompletes = true;
            activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
        }

        /// <summary>
        /// Starts loading without awaiting; EnsureLoaded makes repeated navigations share the same
        /// load.
        /// </summary>
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            _ = EnsureLoaded();
        }

        /// <summary>
        /// Keeps SelectedWeek in step with the loaded week, and raises the date properties because
        /// they are computed from WorkWeek.
        /// </summary>
        private void SetWeek(YummyWeek week)
        {
            WorkWeek = week;
            SelectedWeek = week.Date;
            OnPropertyChanged(nameof(WorkWeek));
            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(EndDate));
        }

        /// <summary>
        /// Loads session candidates for the week. Versioning discards results that come back after
        /// the employer or host changed, or after a newer query started.
        /// </summary>
        public async Task RunQuery(YummyWeek week)
        {
            if (hostedWorkQuery == null)
            {
                PageMessage = "Hosted work query is not configured.";
                return;
            }

            // The first check exits cheaply; the locked check below repeats it so only one caller
            // can move IsWorking from false to true.
            if (IsWorking)
                return;

            lock (lockObj)
            {
                if (IsWorking)
                    return;

                IsWorking = true;
            }

            IsLoadingSessions = true;
            // Example: this query takes version 3; choosing another employer while it awaits bumps
            // the counter to 4, so the result below is discarded.
            var queryVersion = ++sessionQueryVersion;
            lastStartedQueryVersion = queryVersion;
            // Falls back to the organisation's own code when no host is selected.
            var activeHost = string.IsNullOrWhiteSpace(SelectedHostCode)
                ? appSettings?.Org?.Code
                : SelectedHostCode;
            int? activeEmployerId = SelectedEmployerId;
            var activeWeek = week ?? YummyWeek.FromDate(DateTime.Today).GetLastWeek();
            SetWeek(activeWeek);
            // Rows and selection are cleared before the await so stale sessions cannot be acted on
            // while the query runs.
            sessionSheet.Clear();
            SelectedSession = null;
            OnPropertyChanged(nameof(TotalWorkerEntries));
            OnPropertyChanged(nameof(ImportedSessionCount));
            OnPropertyChanged(nameof(CanImportWeek));
            OnPropertyChanged(nameof(CanDeleteWeek));
            OnPropertyChanged(nameof(CanScanWeek));
            PageMessage = string.IsNullOrWhiteSpace(activeHost)
                ? "Loading hosted sessions..."
                : $"Loading hosted sessions from {activeHost}...";

            // A null employer filter is passed when no employer is selected.
            var employerIds = activeEmployerId.HasValue ? new[] { activeEmployerId.Value } : null;
            var result = await hostedWorkQuery.GetSessionCandidates(activeHost, WorkWeek.StartDate, WorkWeek.EndDate, employerIds);
            // Continuing the example: the employer change started LoadHostsAndQuery, whose
            // RunQuery exited because IsWorking was true. Version 3 is still the last started, so
            // the query reruns here for the new selection.
            if (queryVersion != sessionQueryVersion || activeHost != SelectedHostCode || activeEmployerId != SelectedEmployerId)
            {
                IsLoadingSessions = false;
                IsWorking = false;
                // When no newer query was started, the change came from an employer or host
                // selection whose own query exited early, so the current selection is loaded here.
                if (queryVersion == lastStartedQueryVersion && !loadingContext && !string.IsNullOrWhiteSpace(SelectedHostCode))
                    await RunQuery(WorkWeek);
                return;
            }

            if (result.SuccessWithValue)
            {
                foreach (var a in result.Value)
                {
                    sessionSheet.Add(new HostedWorkSessionRow(a));
                }

                // New rows carry no scan data, so the held scan is overlaid again before counts
                // are shown.
                ApplyScanOverlay();
                PageMessage = sessionSheet.Count == 0
                    ? "No hosted sessions found for the selected week."
                    : $"Loaded {sessionSheet.Count} sessions with {TotalWorkerEntries} work records across the week.";

                OnPropertyChanged(nameof(TotalWorkerEntries));
                OnPropertyChanged(nameof(ImportedSessionCount));
                OnPropertyChanged(nameof(CanImportWeek));
                OnPropertyChanged(nameof(CanDeleteWeek));
                OnPropertyChanged(nameof(CanScanWeek));
            }
            else
            {
                PageMessage = "ERROR!! " + result.Message;
            }

            IsLoadingSessions = false;
            IsWorking = false;
        }

        /// <summary>
        /// An employer change invalidates queries in flight and any scan or validation. Hosts
        /// depend on the employer, so hosts are reloaded before querying, unless the context load
        /// is already running.
        /// </summary>
        public int? SelectedEmployerId
        {
            get => selectedEmployerId;
            set
            {
                if (selectedEmployerId == value)
                    return;

                sessionQueryVersion++;
                selectedEmployerId = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedEmployerDisplay));
                OnPropertyChanged(nameof(CanQueueWeek));
                OnPropertyChanged(nameof(CanScanWeek));
                OnPropertyChanged(nameof(CanImportWeek));
                OnPropertyChanged(nameof(CanDeleteWeek));
                ClearScanResult();
                ClearValidationResult();

                if (!loadingContext && selectedEmployerId.HasValue)
                    _ = LoadHostsAndQuery();
            }
        }

        public string SelectedEmployerDisplay
        {
            get
            {
                // Empty when the id matches no loaded employer, such as before employers load.
                var employer = employers.FirstOrDefault(a => a.EmployerId == SelectedEmployerId);
                return employer == null ? "" : employer.ShortCode + " - " + employer.Name;
            }
        }

        /// <summary>
        /// Like the employer setter, but only sessions depend on the host, so the query runs
        /// directly; a blank host does not query.
        /// </summary>
        public string SelectedHostCode
        {
            get => selectedHostCode;
            set
            {
                if (selectedHostCode == value)
                    return;

                sessionQueryVersion++;
                selectedHostCode = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CanQueueWeek));
                OnPropertyChanged(nameof(CanScanWeek));
                OnPropertyChanged(nameof(CanImportWeek));
                OnPropertyChanged(nameof(CanDeleteWeek));
                ClearScanResult();
                ClearValidationResult();

                if (!loadingContext && !string.IsNullOrWhiteSpace(selectedHostCode))
                    _ = RunQuery(WorkWeek);
            }
        }

        /// <summary>
        /// Loads employers, picks the first one when none is selected by writing the field directly
        /// to avoid a setter reload, then loads hosts and sessions, and finally resumes any hosted
        /// command still running.
        /// </summary>
        private async Task LoadContextAndQuery()
        {
            loadingContext = true;

            var employerResult = await hostedWorkQuery.GetHomeEmployers();
            // Cleared before the result is checked, so a failed load leaves an empty employer list
            // and EnsureLoaded tries again on the next navigation.
            employers.Clear();
            if (!employerResult.SuccessWithValue)
            {
                PageMessage = employerResult.Message;
                loadingContext = false;
                return;
            }

            foreach (var employer in employerResult.Value)
                employers.Add(employer);

            OnPropertyChanged(nameof(HasEmployers));

            if (!SelectedEmployerId.HasValue && employers.Count > 0)
                selectedEmployerId = employers.First().EmployerId;

            OnPropertyChanged(nameof(SelectedEmployerId));
            OnPropertyChanged(nameof(SelectedEmployerDisplay));

            loadingContext = false;
            await LoadHostsAndQuery();
            // Recovery must run before polling: it fills processingCommandGuid, which
            // CheckCurrentCommandIfAny needs in order to start.
            await RecoverActiveHostedWorkCommandIfAny();
            await CheckCurrentCommandIfAny();
        }

        /// <summary>
        /// Callers during a running load get the same task instead of starting a second load.
        /// </summary>
        private Task EnsureLoaded()
        {
            if (initialLoadTask != null)
                return initialLoadTask;

            initialLoadTask = EnsureLoadedInternal();
            return initialLoadTask;
        }

        /// <summary>
        /// A first visit loads everything. Later visits only resume a running command, because
        /// employers and hosts are already loaded.
        /// </summary>
        private async Task EnsureLoadedInternal()
        {
            try
            {
                if (employers.Count == 0)
                {
                    await LoadContextAndQuery();
                    return;
                }

                await RecoverActiveHostedWorkCommandIfAny();
                await CheckCurrentCommandIfAny();
            }
            finally
            {
                // Cleared in every outcome, including exceptions, so the next navigation loads
                // again instead of reusing a finished task.
                initialLoadTask = null;
            }
        }

        /// <summary>
        /// Needs an employer. Keeps the current host if the new list still contains it, otherwise
        /// falls back to the first host, or to null when the list is empty.
        /// </summary>
        private async Task LoadHostsAndQuery()
        {
            if (!SelectedEmployerId.HasValue)
            {
                PageMessage = "No home employer is selected.";
                return;
            }

            loadingContext = true;

            var hostResult = await hostedWorkQuery.GetHosts(SelectedEmployerId.Value);
            hosts.Clear();
            if (!hostResult.SuccessWithValue)
            {
                PageMessage = hostResult.Message;
                loadingContext = false;
                return;
            }

            foreach (var a in hostResult.Value)
            {
                hosts.Add(a);
            }

            OnPropertyChanged(nameof(HasHosts));

            // Written to the field, not the property, so no second query starts; the query runs
            // once below.
            if (hosts.All(a => a.OrgCode != selectedHostCode))
                selectedHostCode = hosts.FirstOrDefault()?.OrgCode;

            OnPropertyChanged(nameof(SelectedHostCode));
            OnPropertyChanged(nameof(CanQueueWeek));
            OnPropertyChanged(nameof(CanScanWeek));
            OnPropertyChanged(nameof(CanImportWeek));
            loadingContext = false;

            if (!string.IsNullOrWhiteSpace(SelectedHostCode))
            {
                await RunQuery(WorkWeek);
            }
            else
            {
                PageMessage = "No active hosts are linked to the selected employer.";
            }
        }

        /// <summary>
        /// Queues a whole-week scan, passing nulls for session-specific arguments. The pending
        /// target is cleared so the result is treated as week-wide.
        /// </summary>
        private async void ExecuteScan()
        {
            if (!CanScanWeek || IsWorking)
                return;

            ClearScanResult();
            ClearValidationResult();
            pendingScanResultTargetItemKey = null;
            var cmd = new Talredex.Work.ScanHostedWorkImportCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                WorkWeek.StartDate,
                WorkWeek.EndDate,
                null,
                null,
                null,
                true);
            SetProcessingCommandType(nameof(Talredex.Work.ScanHostedWorkImportCommand));

            ResetCommandLog($"Queueing pre-import scan for {SelectedHostCode} {WorkWeek.StartDate:d} to {WorkWeek.EndDate:d}...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (result.Success)
            {
                processingCommandGuid = cmd.MessageGuid;
                lastCommandLogId = null;
                // After a week scan the list reloads, and the reload overlays the new scan onto
                // fresh rows.
                refreshCandidatesWhenCommandCompletes = true;
                AppendCommandLog("Scan queued.");
                activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            }
            else
            {
                rescanWeekWhenCommandCompletes = false;
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
            }
        }

        /// <summary>
        /// Marks the scan stale and requests a week rescan afterwards, so import stays disabled
        /// until the imported state has been scanned again.
        /// </summary>
        private async void ExecuteImport()
        {
            if (!CanImportWeek || IsWorking)
                return;

            MarkScanStale();
            rescanWeekWhenCommandCompletes = true;
            var cmd = new Talredex.Work.ImportWorkFromHostCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                WorkWeek.StartDate,
                WorkWeek.EndDate);
            SetProcessingCommandType(nameof(Talredex.Work.ImportWorkFromHostCommand));

            ResetCommandLog($"Queueing import for {SelectedHostCode} {WorkWeek.StartDate:d} to {WorkWeek.EndDate:d}...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (result.Success)
            {
                processingCommandGuid = cmd.MessageGuid;
                lastCommandLogId = null;
                refreshCandidatesWhenCommandCompletes = true;
                AppendCommandLog("Import queued.");
                activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            }
            else
            {
                rescanWeekWhenCommandCompletes = false;
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
            }
        }

        /// <summary>
        /// Confirmation comes first; the scan is marked stale only once the user agrees.
        /// </summary>
        private async void ExecuteDelete()
        {
            if (!CanDeleteWeek || IsWorking)
                return;

            const string title = "Delete hosted work";
            var confirm = MessageBox.Show(
                $"Delete imported work from {SelectedHostCode} for {WorkWeek.StartDate:d} to {WorkWeek.EndDate:d}?",
                title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirm != MessageBoxResult.Yes)
                return;

            var cmd = new Talredex.Work.DeleteImportedWorkCommand(
                Guid.NewGuid(),
                appSettings.Org.Code,
                SelectedHostCode,
                SelectedEmployerId.Value,
                WorkWeek.StartDate,
                WorkWeek.EndDate);
            MarkScanStale();
            rescanWeekWhenCommandCompletes = true;
            SetProcessingCommandType(nameof(Talredex.Work.DeleteImportedWorkCommand));

            ResetCommandLog($"Queueing delete for {SelectedHostCode} {WorkWeek.StartDate:d} to {WorkWeek.EndDate:d}...");
            IsWorking = true;
            var result = await commander.Queue(cmd);
            if (result.Success)
            {
                processingCommandGuid = cmd.MessageGuid;
                lastCommandLogId = null;
                refreshCandidatesWhenCommandCompletes = true;
                AppendCommandLog("Delete queued.");
                activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            }
            else
            {
                rescanWeekWhenCommandCompletes = false;
                RestoreScanCurrentAfterQueueFailure();
                AppendCommandLog(result.Message);
                IsWorking = false;
            }
        }

        /// <summary>
        /// Starts polling only when a command is tracked and no poll loop is running. A loop that
        /// has not completed, including one that is awaiting, counts as running here.
        /// </summary>
        private async Task CheckCurrentCommandIfAny()
        {
            if (!processingCommandGuid.HasValue)
                return;

            if (activeCheckingTask != null && !activeCheckingTask.IsCompleted)
                return;

            // Awaiting the loop keeps EnsureLoaded's task running for as long as a recovered
            // command runs, so navigating back meanwhile reuses it instead of loading again.
            activeCheckingTask = KeepCheckingCurrentCommandUntilItsDone();
            await activeCheckingTask;
        }

        /// <summary>
        /// Runs only when nothing is tracked. Among running commands it picks the newest of the
        /// hosted work types, and adopts it with a list reload on completion.
        /// </summary>
        private async Task RecoverActiveHostedWorkCommandIfAny()
        {
            if (queuedCommandQuery == null || processingCommandGuid.HasValue)
                return;

            var activeResult = await queuedCommandQuery.PeekProcessingAsync(appSettings.Org.Code);
            if (!activeResult.SuccessWithValue)
                return;

            var hostedCommandTypes = new HashSet<string>(StringComparer.Ordinal)
            {
                nameof(ImportWorkFromHostCommand),
                nameof(DeleteImportedWorkCommand),
                nameof(ScanHostedWorkImportCommand),
                nameof(ValidateHostedWorkCommand),
                nameof(RepairHostedEmployeeEmploymentAndPayCommand),
                nameof(SyncHostedWorkPayProfilesCommand)
            };

            var activeCommand = activeResult.Value
                .Where(a => hostedCommandTypes.Contains(a.CommandType))
                .OrderByDescending(a => a.CreatedAt)
                .FirstOrDefault();

            if (activeCommand == null)
                return;

            processingCommandGuid = activeCommand.MessageGuid;
            SetProcessingCommandType(activeCommand.CommandType);
            refreshCandidatesWhenCommandCompletes = true;
            lastCommandLogId = null;
            ResetCommandLog(string.IsNullOrWhiteSpace(activeCommand.StatusMessage)
                ? activeCommand.CommandType + " is running..."
                : activeCommand.StatusMessage);
            // Set after the tracking fields so the bound progress shows the recovered operation;
            // polling itself starts in CheckCurrentCommandIfAny.
            IsWorking = true;
        }

        /// <summary>
        /// One poll step that returns whether the command is still running. The log is read first;
        /// the status message is logged only when the log had no new entries, to avoid echoing the
        /// same text.
        /// </summary>
        private async Task<bool> CheckCurrentCommand()
        {
            if (!processingCommandGuid.HasValue)
                return false;

            var readLog = await ReadCurrentCommandLog();
            var result = await queuedCommandQuery.GetStatusAsync(processingCommandGuid.Value);
            if (!result.SuccessWithValue)
            {
                // A failed status lookup ends tracking entirely, so the loop stops and IsWorking
                // goes false.
                if (!readLog)
                    AppendCommandLog(result.Message);
                processingCommandGuid = null;
                SetProcessingCommandType(null);
                IsWorking = false;
                return false;
            }

            var status = result.Value;
            if (!readLog)
                AppendCommandLog(string.IsNullOrWhiteSpace(status.Message) ? "Command queued..." : status.Message);
            IsWorking = status.IsRunning;

            // On completion the payload is fetched only for successful scan, validation or repair
            // commands. Progress is then set to 100 and tracking cleared; the operation label
            // stays because IsWorking is already false.
            if (!status.IsRunning)
            {
                lastCompletedCommandType = processingCommandType;
                if (!status.Failed && string.Equals(processingCommandType, nameof(Talredex.Work.ScanHostedWorkImportCommand), StringComparison.Ordinal))
                {
                    await AppendHostedWorkScanResult(processingCommandGuid.Value);
                }
                else if (!status.Failed && string.Equals(processingCommandType, nameof(ValidateHostedWorkCommand), StringComparison.Ordinal))
                {
                    await AppendHostedWorkValidationResult(processingCommandGuid.Value);
                }
                else if (!status.Failed && (
                             string.Equals(processingCommandType, nameof(RepairHostedEmployeeEmploymentAndPayCommand), StringComparison.Ordinal)
                             || string.Equals(processingCommandType, nameof(SyncHostedWorkPayProfilesCommand), StringComparison.Ordinal)))
                {
                    await AppendHostedWorkPayProfileSyncResult(processingCommandGuid.Value);
                }

                SetCommandProgress(100, string.IsNullOrWhiteSpace(status.Message)
                    ? status.Failed ? "Failed" : "Complete"
                    : status.Message);
                processingCommandGuid = null;
                SetProcessingCommandType(null);
            }

            return status.IsRunning;
        }

        /// <summary>
        /// Fetches up to 200 entries after the cursor, applies them in id order and advances the
        /// cursor past each one. Returns true only when entries were applied.
        /// </summary>
        private async Task<bool> ReadCurrentCommandLog()
        {
            if (!processingCommandGuid.HasValue || queuedCommandQuery == null)
                return false;

            var logResult = await queuedCommandQuery.GetLogAsync(processingCommandGuid.Value, lastCommandLogId, 200);
            if (!logResult.SuccessWithValue)
                return false;

            var entries = logResult.Value.OrderBy(a => a.Id).ToList();
            if (entries.Count == 0)
                return false;

            foreach (var entry in entries)
            {
                AppendCommandLogEntry(entry);
                lastCommandLogId = entry.Id;
            }

            return true;
        }

        /// <summary>
        /// Promotes the pending target key before assigning the result, so the overlay and week or
        /// session properties see the right target.
        /// </summary>
        private async Task AppendHostedWorkScanResult(Guid commandGuid)
        {
            var scanResult = await queuedCommandQuery.GetHostedWorkImportScanResultAsync(commandGuid, 1000);
            if (!scanResult.SuccessWithValue)
            {
                AppendCommandLog(scanResult.Message);
                return;
            }

            var summary = scanResult.Value.Summary;
            currentScanResultTargetItemKey = pendingScanResultTargetItemKey;
            pendingScanResultTargetItemKey = null;
            CurrentScanResult = scanResult.Value;
            // If the selection moved to another row while the scan ran, the targeted result is
            // dropped again at once, but the row overlays just applied stay.
            ClearTargetedScanResultIfSelectionChanged();

            var messages = new List<string>
            {
                $"Scan result: {scanResult.Value.Readiness}.",
                $"{summary.ImportableSessionCount}/{summary.SourceSessionCount} sessions importable; {summary.DistinctMappedEmployeeCount}/{summary.DistinctSourceEmployeeCount} employees mapped.",
                $"{summary.BlockerCount} blocker(s), {summary.WarningCount} warning(s), {summary.MissingRateCount} missing rate(s), {summary.MissingMetadataCount} metadata item(s) will be created or checked."
            };

            AppendCommandLog(string.Join(Environment.NewLine, messages));
        }

        private void ApplyValidationRowsFromScan(HostedWorkImportScanResult scan)
        {
            validationRows.Clear();
            foreach (var group in scan.ActionPoints.Where(point => point.WorkerId.HasValue)
                         .Where(point => point.Code is
                             "HOME_HOST_PAY_PROFILE_DIFFERS" or
                             "HOST_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" or
                             "HOME_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" or
                             "HOST_WORKER_ID_MISSING" or "HOME_EMPLOYEE_MISSING")
                         .GroupBy(point => point.WorkerId!.Value))
            {
                var workerId = group.Key;
                var employee = scan.Employees.FirstOrDefault(item => item.WorkerId == workerId);
                var issues = group.Select(point => new HostedWorkValidationIssue(
                    point.Code switch
                    {
                        "HOST_WORKER_ID_MISSING" => HostedWorkValidationIssueKind.MissingHostWorkerId,
                        "HOME_EMPLOYEE_MISSING" => HostedWorkValidationIssueKind.MissingHomeEmployee,
                        "HOST_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" =>
                            HostedWorkValidationIssueKind.HostEmploymentTimelineIssue,
                        "HOME_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" =>
                            HostedWorkValidationIssueKind.HomeEmploymentTimelineIssue,
                        _ => HostedWorkValidationIssueKind.HomeHostPayProfileDiffers
                    },
                    point.Message, point.SourceEmployeeId, point.WorkerId,
                    EmployeeName: employee?.SourceEmployeeName)).ToArray();
                validationRows.Add(new HostedWorkValidationRow(
                    employee?.SourceEmployeeName ?? $"Worker {workerId}",
                    workerId,
                    issues,
                    () =>
                    {
                        OnPropertyChanged(nameof(CanSyncSelectedPayProfiles));
                        SyncSelectedPayProfilesCommand?.RaiseCanExecuteChanged();
                    }));
            }

            OnPropertyChanged(nameof(HasValidationResult));
            OnPropertyChanged(nameof(ValidationSummaryText));
            OnPropertyChanged(nameof(CanSyncSelectedPayProfiles));
            SyncSelectedPayProfilesCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Builds per-employee rows from the validation payload; shared issues stay out and appear
        /// through GeneralValidationIssues.
        /// </summary>
        private async Task AppendHostedWorkValidationResult(Guid commandGuid)
        {
            var validationResult = await queuedCommandQuery.GetPayloadAsync<HostedWorkValidationResult>(commandGuid, nameof(HostedWorkValidationResult), 1000);
            if (!validationResult.SuccessWithValue)
            {
                AppendCommandLog(validationResult.Message);
                return;
            }

            currentValidationResult = validationResult.Value;
            validationRows.Clear();
            // Groups by worker id when present, otherwise by host employee id. For example, two
            // issues for worker 17 and one for host employee 9 give the keys "worker:17" and
            // "host:9", and so two rows.
            foreach (var group in currentValidationResult.PreImportIssues
                         .Where(a => a.EmployeeName != null || a.HostEmployeeId != null || a.WorkerId != null)
                         .GroupBy(a => a.WorkerId.HasValue
                             ? $"worker:{a.WorkerId}"
                             : $"host:{a.HostEmployeeId}"))
            {
                var issues = group.ToList();
                var first = issues[0];
                validationRows.Add(new HostedWorkValidationRow(
                    first.EmployeeName ?? $"Host employee {first.HostEmployeeId}",
                    first.WorkerId, issues,
                    () =>
                    {
                        OnPropertyChanged(nameof(CanSyncSelectedPayProfiles));
                        SyncSelectedPayProfilesCommand?.RaiseCanExecuteChanged();
                    }));
            }

            OnPropertyChanged(nameof(HasValidationResult));
            OnPropertyChanged(nameof(HasValidationIssues));
            OnPropertyChanged(nameof(ValidationSummaryText));
            OnPropertyChanged(nameof(ValidationChangeText));
            OnPropertyChanged(nameof(GeneralValidationIssues));
            OnPropertyChanged(nameof(CanSyncSelectedPayProfiles));
            SyncSelectedPayProfilesCommand.RaiseCanExecuteChanged();
            AppendCommandLog(ValidationSummaryText);
        }

        /// <summary>
        /// Only logs the repair counts and per-employee messages; the rescan the log line announces
        /// comes from rescanWeekWhenCommandCompletes in the poll loop.
        /// </summary>
        private async Task AppendHostedWorkPayProfileSyncResult(Guid commandGuid)
        {
            var result = await queuedCommandQuery.GetPayloadAsync<HostedWorkPayProfileSyncResult>(commandGuid, nameof(HostedWorkPayProfileSyncResult), 1000);
            if (!result.SuccessWithValue)
            {
                AppendCommandLog(result.Message);
                return;
            }

            var payload = result.Value;
            AppendCommandLog($"Pay timeline repair complete: {payload.ReconciledCount} reconciled, {payload.AlreadyMatchedCount} already matched, {payload.FailureCount} failed. Re-running quick validation and deep scan...");
            foreach (var item in payload.Items)
                AppendCommandLog($"{item.EmployeeName}: {item.Message}");
        }

        /// <summary>
        /// Waits three seconds before every check, including the first, then handles list refresh
        /// and at most one follow-up command in fixed priority: session rescan, then week rescan.
        /// </summary>
        private async Task KeepCheckingCurrentCommandUntilItsDone()
        {
            var isRunning = true;
            while (isRunning)
            {
                await Task.Delay(3000);
                isRunning = await CheckCurrentCommand();
            }

            // Cleared before the reload because RunQuery returns at once while IsWorking is true.
            IsWorking = false;
            if (refreshCandidatesWhenCommandCompletes)
            {
                await RunQuery(WorkWeek);
            }
            else
            {
                OnPropertyChanged(nameof(ImportedSessionCount));
                OnPropertyChanged(nameof(CanImportWeek));
                OnPropertyChanged(nameof(CanDeleteWeek));
                RefreshSelectedSessionProperties();
            }

            refreshCandidatesWhenCommandCompletes = true;

            if (!string.IsNullOrWhiteSpace(rescanSessionItemKey))
            {
                var itemKey = rescanSessionItemKey;
                rescanSessionItemKey = null;
                // RunQuery cleared the selection, so the row is found again by item key, compared
                // case-insensitively, in the reloaded list.
                SelectedSession = sessionSheet.Cast<HostedWorkSessionRow>().FirstOrDefault(row =>
                    string.Equals(row.ItemKey, itemKey, StringComparison.OrdinalIgnoreCase));

                if (SelectedSession != null)
                {
                    // Starts a new command and poll loop without awaiting; returning here keeps
                    // any week rescan from queueing alongside it.
                    ExecuteScanSelectedSession();
                    return;
                }
                else
                {
                    // The refreshed week no longer contains this exact source
                    // session, so fall back to a whole-week scan of the new shape.
                    rescanWeekWhenCommandCompletes = true;
                }
            }

            if (rescanWeekWhenCommandCompletes)
            {
                rescanWeekWhenCommandCompletes = false;
                ExecuteScan();
                return;
            }

            if (revalidateWhenCommandCompletes)
            {
                revalidateWhenCommandCompletes = false;
                ExecuteValidateWeek();
                return;
            }

            if (rescanAfterValidationCompletes && string.Equals(lastCompletedCommandType, nameof(ValidateHostedWorkCommand), StringComparison.Ordinal))
            {
                rescanAfterValidationCompletes = false;
                ExecuteScan();
            }
        }

        /// <summary>
        /// Raises every validation-derived property because each one reads the payload or the rows
        /// just cleared.
        /// </summary>
        private void ClearValidationResult()
        {
            currentValidationResult = null;
            validationRows.Clear();
            OnPropertyChanged(nameof(HasValidationResult));
            OnPropertyChanged(nameof(HasValidationIssues));
            OnPropertyChanged(nameof(ValidationSummaryText));
            OnPropertyChanged(nameof(ValidationChangeText));
            OnPropertyChanged(nameof(GeneralValidationIssues));
            OnPropertyChanged(nameof(CanSyncSelectedPayProfiles));
            SyncSelectedPayProfilesCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Starts a fresh log for a new command. Clearing the last entry lets the first message
        /// through the duplicate check, and row import progress from a previous run is cleared.
        /// </summary>
        private void ResetCommandLog(string initialMessage = null)
        {
            lastCommandLogEntry = null;
            lastCommandLogId = null;
            commandProgressPercent = null;
            ClearImportProgressOverlay();
            SetCommandProgress(null, initialMessage);
            CommandLogText = string.Empty;
            AppendCommandLog(initialMessage);
        }

        /// <summary>
        /// Progress is applied before the text, and entries with neither message nor event code
        /// update progress but add no log line; the entry's own time becomes the line's timestamp.
        /// </summary>
        private void AppendCommandLogEntry(CommandQueueLogEntry entry)
        {
            SetCommandProgressFromEntry(entry);
            ApplyItemProgress(entry);

            var message = string.IsNullOrWhiteSpace(entry.Message) ? entry.EventCode : entry.Message;
            if (string.IsNullOrWhiteSpace(message))
                return;

            AppendCommandLog(message, entry.CreatedAt.LocalDateTime);
        }

        /// <summary>
        /// Item entries never set the overall percent. For others without a percent, progress 3 of
        /// 8 gives 37.5, which Math.Round's default to-even rounding makes 38.
        /// </summary>
        private void SetCommandProgressFromEntry(CommandQueueLogEntry entry)
        {
            var percent = entry.Percent;
            if (!string.Equals(entry.SubjectType, "Item", StringComparison.OrdinalIgnoreCase) &&
                !percent.HasValue &&
                entry.ProgressCurrent.HasValue &&
                entry.ProgressTotal.HasValue &&
                entry.ProgressTotal.Value > 0)
                percent = Math.Max(0, Math.Min(100, (int)Math.Round(entry.ProgressCurrent.Value * 100.0 / entry.ProgressTotal.Value)));

            var message = string.IsNullOrWhiteSpace(entry.Message) ? entry.EventCode : entry.Message;
            if (percent.HasValue || !string.IsNullOrWhiteSpace(message))
                SetCommandProgress(percent, message);
        }

        /// <summary>
        /// Uses only import-phase item entries that have a subject key and both counts, and matches
        /// them to a row by item key.
        /// </summary>
        private void ApplyItemProgress(CommandQueueLogEntry entry)
        {
            if (!string.Equals(entry.SubjectType, "Item", StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(entry.Phase, nameof(HostedWorkImportStage.Import), StringComparison.OrdinalIgnoreCase) ||
                string.IsNullOrWhiteSpace(entry.SubjectKey) ||
                !entry.ProgressCurrent.HasValue ||
                !entry.ProgressTotal.HasValue)
                return;

            var row = sessionSheet.FirstOrDefault(a => string.Equals(a.ItemKey, entry.SubjectKey, StringComparison.OrdinalIgnoreCase));
            if (row == null)
                return;

            row.ImportProgressCurrent = entry.ProgressCurrent;
            row.ImportProgressTotal = entry.ProgressTotal;
            // Completion needs a success level and current reaching a positive total; 5 of 5
            // completes, while 0 of 0 does not.
            row.ImportProgressComplete = entry.Level == CommandQueueLogLevel.Success &&
                                         entry.ProgressTotal.Value > 0 &&
                                         entry.ProgressCurrent.Value >= entry.ProgressTotal.Value;
            if (row.ImportProgressComplete)
            {
                // The row is marked imported locally so counts and delete availability change
                // before the list is reloaded.
                row.MarkImportedLocally();
                OnPropertyChanged(nameof(ImportedSessionCount));
                OnPropertyChanged(nameof(CanDeleteWeek));
            }
            if (ReferenceEquals(row, selectedSession))
                RefreshSelectedSessionProperties();
        }

        /// <summary>
        /// Removes import progress from every row; the selected row's properties are raised in case
        /// it showed that progress.
        /// </summary>
        private void ClearImportProgressOverlay()
        {
            foreach (var row in sessionSheet)
            {
                row.ImportProgressComplete = false;
                row.ImportProgressCurrent = null;
                row.ImportProgressTotal = null;
            }

            RefreshSelectedSessionProperties();
        }

        /// <summary>
        /// A null percent keeps the previous value. The message is always replaced, so a null
        /// message makes CommandProgressText fall back to the working or idle text.
        /// </summary>
        private void SetCommandProgress(int? percent, string message)
        {
            if (percent.HasValue)
                commandProgressPercent = Math.Max(0, Math.Min(100, percent.Value));

            commandStatusText = message;
            OnPropertyChanged(nameof(HasCommandProgress));
            OnPropertyChanged(nameof(CommandProgressPercent));
            OnPropertyChanged(nameof(CommandProgressText));
        }

        /// <summary>
        /// Known command types get a fixed label. Other or null types show "Working" while busy,
        /// otherwise keep the previous label, which is why the last operation's name stays after
        /// completion.
        /// </summary>
        private void SetProcessingCommandType(string commandType)
        {
            processingCommandType = commandType;
            commandProgressOperationText = commandType switch
            {
                nameof(ScanHostedWorkImportCommand) => "Scanning",
                nameof(ValidateHostedWorkCommand) => "Checking setup",
                nameof(RepairHostedEmployeeEmploymentAndPayCommand) => "Repairing employment and pay setup",
                nameof(SyncHostedWorkPayProfilesCommand) => "Repairing pay setup",
                nameof(ImportWorkFromHostCommand) => "Importing",
                nameof(DeleteImportedWorkCommand) => "Deleting",
                _ => IsWorking ? "Working" : commandProgressOperationText
            };
            OnPropertyChanged(nameof(CommandProgressOperationText));
        }

        /// <summary>
        /// With no scan held, FindScanSession returns null for each row, so this also clears every
        /// row's scan data.
        /// </summary>
        private void ApplyScanOverlay()
        {
            foreach (var row in sessionSheet)
                row.ScanSession = FindScanSession(row, currentScanResult);

            RefreshSelectedSessionProperties();
        }

        /// <summary>
        /// Does nothing for week scans or while the targeted row is still selected. Otherwise the
        /// scan is cleared but row overlays are left in place.
        /// </summary>
        private void ClearTargetedScanResultIfSelectionChanged()
        {
            if (string.IsNullOrWhiteSpace(currentScanResultTargetItemKey))
                return;

            if (selectedSession != null &&
                string.Equals(selectedSession.ItemKey, currentScanResultTargetItemKey, StringComparison.OrdinalIgnoreCase))
                return;

            ClearScanResult(clearSessionOverlays: false);
        }

        /// <summary>
        /// Any new or null scan counts as current. Passing false for the overlay leaves the rows'
        /// scan sessions as they were.
        /// </summary>
        private void SetCurrentScanResult(HostedWorkImportScanResult scanResult, bool applyOverlay = true)
        {
            currentScanResult = scanResult;
            isScanStale = false;
            OnPropertyChanged(nameof(CurrentScanResult));
            OnPropertyChanged(nameof(HasScanResult));
            OnPropertyChanged(nameof(IsScanStale));
            OnPropertyChanged(nameof(ScanStateText));
            OnPropertyChanged(nameof(ImportReadinessActionPoints));
            OnPropertyChanged(nameof(PostImportChangeActionPoints));
            OnPropertyChanged(nameof(HasPostImportChanges));
            OnPropertyChanged(nameof(PostImportChangeSummaryText));
            OnPropertyChanged(nameof(HasScanActionPoints));
            OnPropertyChanged(nameof(HasWeekScanResult));
            OnPropertyChanged(nameof(HasWeekScanActionPoints));
            OnPropertyChanged(nameof(ScanReadinessText));
            OnPropertyChanged(nameof(WeekScanReadinessText));
            OnPropertyChanged(nameof(ShowScanSummaryChips));
            OnPropertyChanged(nameof(ScanSessionSummaryText));
            OnPropertyChanged(nameof(WeekScanSessionSummaryText));
            OnPropertyChanged(nameof(ScanEmployeeSummaryText));
            OnPropertyChanged(nameof(WeekScanEmployeeSummaryText));
            OnPropertyChanged(nameof(ScanIssueSummaryText));
            OnPropertyChanged(nameof(WeekScanIssueSummaryText));
            OnPropertyChanged(nameof(TopScanActionPoints));
            OnPropertyChanged(nameof(WeekScanActionPoints));
            OnPropertyChanged(nameof(CanImportWeek));
            OnPropertyChanged(nameof(CanDeleteWeek));
            OnPropertyChanged(nameof(CanImportSelectedSession));
            OnPropertyChanged(nameof(CanDeleteSelectedSession));
            OnPropertyChanged(nameof(SelectedSessionDeleteActionText));

            if (applyOverlay)
                ApplyScanOverlay();
        }

        /// <summary>
        /// Raises every property derived from the selected row, for use after that row's data or
        /// the scan state changed.
        /// </summary>
        private void RefreshSelectedSessionProperties()
        {
            OnPropertyChanged(nameof(SelectedSessionTitle));
            OnPropertyChanged(nameof(SelectedSessionDetail));
            OnPropertyChanged(nameof(SelectedSessionReadinessText));
            OnPropertyChanged(nameof(HasSelectedSessionScanResult));
            OnPropertyChanged(nameof(HasSelectedSessionScanActionPoints));
            OnPropertyChanged(nameof(SelectedSessionScanReadinessText));
            OnPropertyChanged(nameof(SelectedSessionScanSummaryText));
            OnPropertyChanged(nameof(SelectedSessionScanIssueSummaryText));
            OnPropertyChanged(nameof(SelectedSessionScanActionPoints));
            OnPropertyChanged(nameof(CanScanSelectedSession));
            OnPropertyChanged(nameof(CanImportSelectedSession));
            OnPropertyChanged(nameof(CanDeleteSelectedSession));
        }

        /// <summary>
        /// Matches by source session id, then narrows several candidates: source table, date,
        /// location and activity first; then date, location and activity; then source table; then
        /// date; then the first match.
        /// </summary>
        private static HostedWorkScanSession FindScanSession(HostedWorkSessionRow row, HostedWorkImportScanResult scan)
        {
            if (scan?.Sessions == null || row?.SessionId == null)
                return null;

            var matches = scan.Sessions
                .Where(a => a.SourceSessionId == row.SessionId)
                .ToList();
            if (matches.Count <= 1)
                return matches.FirstOrDefault();

            var rowSourceTable = row.SourceTableName;
            return matches.FirstOrDefault(a =>
                       string.Equals(a.SourceTable, rowSourceTable, StringComparison.OrdinalIgnoreCase) &&
                       a.WorkDate.Date == row.WorkDate.Date &&
                       a.LocationId == row.LocationId &&
                       a.ActivityId == row.ActivityId) ??
                   matches.FirstOrDefault(a =>
                       a.WorkDate.Date == row.WorkDate.Date &&
                       a.LocationId == row.LocationId &&
                       a.ActivityId == row.ActivityId) ??
                   matches.FirstOrDefault(a =>
                       string.Equals(a.SourceTable, rowSourceTable, StringComparison.OrdinalIgnoreCase)) ??
                   matches.FirstOrDefault(a => a.WorkDate.Date == row.WorkDate.Date) ??
                   matches.First();
        }

        /// <summary>
        /// Forgets the target row as well, so the next scan starts out as week-wide unless a
        /// session scan sets a pending key.
        /// </summary>
        private void ClearScanResult(bool clearSessionOverlays = true)
        {
            currentScanResultTargetItemKey = null;
            SetCurrentScanResult(null, applyOverlay: clearSessionOverlays);
        }

        /// <summary>
        /// Without a scan there is nothing to mark, and import is already disabled.
        /// </summary>
        private void MarkScanStale()
        {
            if (currentScanResult == null)
                return;

            isScanStale = true;
            OnPropertyChanged(nameof(IsScanStale));
            OnPropertyChanged(nameof(ScanStateText));
            OnPropertyChanged(nameof(CanImportWeek));
            OnPropertyChanged(nameof(CanDeleteWeek));
            RefreshSelectedSessionProperties();
        }

        /// <summary>
        /// Undoes MarkScanStale when queueing failed, because the data the scan describes did not
        /// change.
        /// </summary>
        private void RestoreScanCurrentAfterQueueFailure()
        {
            if (currentScanResult == null)
                return;

            isScanStale = false;
            OnPropertyChanged(nameof(IsScanStale));
            OnPropertyChanged(nameof(ScanStateText));
            OnPropertyChanged(nameof(CanImportWeek));
            OnPropertyChanged(nameof(CanDeleteWeek));
            RefreshSelectedSessionProperties();
        }

        /// <summary>
        /// Checks in order: a blocker or employment setup finding gives Blocked; partial or
        /// mismatched destination sessions give NeedsConfirmation; any warning gives
        /// ReadyWithApprovedMappings; otherwise Ready.
        /// </summary>
        private HostedWorkScanReadiness DetermineImportReadiness()
        {
            var issues = ImportReadinessActionPoints.ToArray();
            if (issues.Any(a => a.Severity == HostedWorkScanSeverity.Blocker || IsEmploymentSetupAction(a)))
                return HostedWorkScanReadiness.Blocked;

            if (issues.Any(a => a.Code is "DestinationSessionPartiallyImported" or "DestinationSessionMissingRows" or "DestinationSessionExtraRows" or "DestinationSessionWorkerMissingRows" or "DestinationSessionWorkerExtraRows" or "DestinationSessionReconciliationAmbiguous"))
                return HostedWorkScanReadiness.NeedsConfirmation;

            if (issues.Any(a => a.Severity == HostedWorkScanSeverity.Warning))
                return HostedWorkScanReadiness.ReadyWithApprovedMappings;

            return HostedWorkScanReadiness.Ready;
        }

        /// <summary>
        /// Accepts null and returns false for it; these codes describe imported work that differs
        /// from current Host data.
        /// </summary>
        private static bool IsPostImportChange(HostedWorkScanActionPoint point) => point?.Code is
            "HOST_SESSION_CHANGED_AFTER_IMPORT" or "HOME_HOST_WORK_DIFFERS" or "HOME_HOST_RATE_DIFFERS" or
            "IMPORTED_SESSION_LINEAGE_AMBIGUOUS";

        /// <summary>
        /// Covers both the upper-case codes and the mixed-case source and destination employee
        /// codes as employment setup problems.
        /// </summary>
        private static bool IsEmploymentSetupAction(HostedWorkScanActionPoint point) => point.Code is
            "HOST_WORKER_ID_MISSING" or
            "HOME_EMPLOYEE_MISSING" or
            "HOME_HOST_PAY_PROFILE_DIFFERS" or
            "HOST_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" or
            "HOME_EMPLOYMENT_TIMELINE_NEEDS_REVIEW" or
            "SourceEmployeeMissingWorkerId" or
            "DestinationEmployeeMissing";

        /// <summary>
        /// Turns raw findings into display categories and orders them by severity descending, then
        /// scope, then code.
        /// </summary>
        private static IReadOnlyList<HostedWorkScanActionPoint> SummarizeActionPoints(IEnumerable<HostedWorkScanActionPoint> actionPoints)
        {
            var points = actionPoints.ToArray();
            var summarized = new List<HostedWorkScanActionPoint>();
            var employmentSetupPoints = points.Where(IsEmploymentSetupAction).ToArray();
            if (employmentSetupPoints.Length > 0)
            {
                // Counts people by worker id, else source employee id, else message, ignoring
                // case; three findings for worker 5 and one for worker 8 give "2 worker(s)".
                var employeeCount = employmentSetupPoints
                    .Select(a => a.WorkerId?.ToString() ?? a.SourceEmployeeId?.ToString() ?? a.Message)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Count();
                summarized.Add(new HostedWorkScanActionPoint(
                    "PEOPLE_EMPLOYMENT_REVIEW_REQUIRED",
                    HostedWorkScanSeverity.Blocker,
                    HostedWorkScanScope.Week,
                    $"Import is blocked because {employeeCount} worker(s) have Home - Host employment or pay setup differences.",
                    "Resolve the differences in People - Employment, then scan this scope again."));
            }

            // Other findings are grouped by code, severity and scope. A single finding stays as it
            // is; a group is replaced by a copy of its first finding whose message states the
            // count and quotes the first message.
            summarized.AddRange(points.Where(a => !IsEmploymentSetupAction(a))
                .GroupBy(a => new { a.Code, a.Severity, a.Scope })
                .OrderByDescending(a => a.Key.Severity)
                .ThenBy(a => a.Key.Scope)
                .ThenBy(a => a.Key.Code)
                .Select(a =>
                {
                    var first = a.First();
                    return a.Count() == 1
                        ? first
                        : first with { Message = $"{a.Count()} findings of this type were found. Review affected sessions individually. Example: {first.Message}" };
                }));

            return summarized
                .OrderByDescending(a => a.Severity)
                .ThenBy(a => a.Scope)
                .ThenBy(a => a.Code)
                .ToArray();
        }

        /// <summary>
        /// Skips blank text and text equal to the immediately previous entry, then timestamps the
        /// line as HH:mm:ss.
        /// </summary>
        private void AppendCommandLog(string message, DateTime? timestamp = null)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            var text = message.Trim();
            if (string.Equals(text, lastCommandLogEntry, StringComparison.Ordinal))
                return;

            lastCommandLogEntry = text;
            var line = $"{timestamp ?? DateTime.Now:HH:mm:ss}  {text}";
            // Rebuilds the log from its current text; at 60 lines, adding one leaves 61, and
            // Skip(1) drops the oldest.
            var lines = string.IsNullOrWhiteSpace(CommandLogText)
                ? new List<string>()
                : CommandLogText.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
            lines.Add(line);
            if (lines.Count > MaxCommandLogLines)
                lines = lines.Skip(lines.Count - MaxCommandLogLines).ToList();

            CommandLogText = string.Join(Environment.NewLine, lines);
        }
    }
}
