/*
 * Drives the main shell window. It groups the supplied screens into categories for navigation,
 * tracks which screen is shown, runs an initial sync, polls for application updates and raises
 * close-farm and sign-out requests for its host. Initialise shows the first screen of the first
 * category at once, then starts the initial sync without awaiting it. Until that sync is ready,
 * only the home screen or the current one can be opened; the latest other request is queued and
 * replayed afterwards. The update check loop starts once the initial sync ends, whether or not it
 * succeeded. Dispose leaves the current screen, cancels the loop, drops the update subscriptions
 * and disposes the sync status view model and each shown screen view model that is disposable.
 */
using Talredex;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.EventStore;
using Yummy.Client.UI;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;
using ZensaRix.Shell.Common;

namespace ZensaRix.Shell
{
    /// <summary>
    /// Notifications go through RaisePropertyChanged from the base class. Plain auto-properties
    /// such as TitleText, WindowTop or WindowHeight raise nothing when assigned, so the view only
    /// learns of their changes when a method such as SetDimensions raises them.
    /// </summary>
    public class MainViewModel : Yummy.Types.BindableBase, IDisposable
    {
        private readonly ISyncMaster syncMaster;
        private readonly List<IScreen> mainScreens;
        private readonly SyncStatusViewModel syncVM;
        private readonly ObservableCollection<ScreenCategory> categories;
        private readonly FMSUpdateService updater;
        private readonly IMessageStream uiStream;
        private readonly ILoggerFacade logger;
        /// <summary>
        /// May be null or blank; LogFolderPath then returns null and the open-log commands open
        /// nothing.
        /// </summary>
        private readonly string logFilePath;
        /// <summary>
        /// Pause between update checks in updaterCheckLoopAsync. The loop also waits this long
        /// after a failed check, so a failure waits a full day before the next try.
        /// </summary>
        private static readonly TimeSpan UpdaterCheckInterval = TimeSpan.FromHours(24);
        /// <summary>
        /// Created once by StartUpdaterCheck; Dispose cancels it, which ends the loop's delay, and
        /// then disposes it.
        /// </summary>
        private CancellationTokenSource updaterCheckCancellation;
        private bool isInitialised;
        /// <summary>
        /// Set by close-farm, sign-out and Dispose and never cleared, so after any of them both
        /// CloseFarmCommand and SignOutCommand stay disabled for this instance.
        /// </summary>
        private bool isClosingFarm;
        private bool isDisposed;
        private bool isInitialSyncReady;
        private bool isInitialSyncRunning;
        /// <summary>
        /// Keeps StartUpdaterCheck to a single loop, even though it is called from the finally
        /// block of the initial sync.
        /// </summary>
        private bool updaterCheckStarted;
        /// <summary>
        /// Holds only the most recent screen asked for while initial sync blocks it; a newer
        /// refused request overwrites an older one.
        /// </summary>
        private IScreen requestedScreenAfterInitialSync;

        /// <summary>
        /// Filled by initUpdater; each entry is disposed and the list cleared in Dispose.
        /// </summary>
        private readonly List<IDisposable> updaterSubscriptions = new List<IDisposable>();
        /// <summary>
        /// Every view model displayTheScreen has called OnNavigatedTo on. Because it is a set, a
        /// screen shown many times is disposed only once in Dispose.
        /// </summary>
        private readonly HashSet<INavigationAware> activatedScreens = new HashSet<INavigationAware>();

        private Dictionary<string, string> config;


        private NoInternetViewModel noInternetVM;
        private NoInternetViewModel _noInternetVM;
        private LoadingViewModel loadingVM;
        private LoadingViewModel _loadingVM;
        private string initialSyncMessage;

        private IScreen selectedScreen;
        private INavigationAware currentScreen;
        /// <summary>
        /// Set from the updater's ReadyToInstall event in readyToInstall and started by
        /// ExecuteLaunchUpdate.
        /// </summary>
        private string InstallerFilePath;

        private double defaultWidth=900;
        private double defaultHeight=600;
        private string windowState = "Normal";
        private string restoreBoundsKey = "WindowRestoreBounds";
        private string windowStateKey = "WindowState";
        private double _windowWidth = 500;
        private bool canCloseFarm = true;
        /// <summary>
        /// Builds a view model with fixed placeholder title, name and size and an empty screen
        /// list, without the sync, updater and logger services the other constructor takes.
        /// </summary>
        public MainViewModel()
        {
            TitleText = "Yummy vX";
            TitleBarMessage = "Welcome";
            FriendlyName = "Alex Sample";
            WindowWidth = 800;
            WindowHeight = 550;
            mainScreens = new List<IScreen>();
            _noInternetVM = new NoInternetViewModel();
            _loadingVM = new LoadingViewModel();

            makeCategories(mainScreens);
            syncVM = new SyncStatusViewModel();
            CloseFarmCommand = new DelegateCommand(ExecuteCloseFarm, CanExecuteCloseFarm);
            SignOutCommand = new DelegateCommand(ExecuteSignOut, CanExecuteSignOut);
            OpenLogFileCommand = new DelegateCommand(ExecuteOpenLogFile);
            OpenLogFolderCommand = new DelegateCommand(ExecuteOpenLogFolder);
            ShellTestRecoverableFailureCommand = new DelegateCommand(ExecuteShellTestRecoverableFailure);
        }

        /// <summary>
        /// syncMaster, mainScreens, updater and logger must not be null, or ArgumentNullException
        /// is thrown; uiStream and logFilePath may be null. Initialise must be called afterwards
        /// before anything is shown.
        /// </summary>
        public MainViewModel(
            ISyncMaster syncMaster,
            IEventSyncer eventSyncer,
            List<IScreen> mainScreens,
            FMSUpdateService updater,
            IMessageStream uiStream,
            ILoggerFacade logger,
            string logFilePath)
        {
            this.syncMaster = syncMaster ?? throw new ArgumentNullException(nameof(syncMaster));
            this.mainScreens = mainScreens ?? throw new ArgumentNullException(nameof(mainScreens));
            this.updater = updater ?? throw new ArgumentNullException(nameof(updater));
            this.uiStream = uiStream;
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.logFilePath = logFilePath;

            // Gets the same sync master, stream and logger as the shell; StartInitialSyncAsync
            // later awaits its Start.
            this.syncVM = new SyncStatusViewModel(syncMaster, eventSyncer, uiStream, logger);
            this._noInternetVM = new NoInternetViewModel();
            this._loadingVM = new LoadingViewModel();

            // Categories are built once here; see makeCategories for how screens are grouped and
            // ordered.
            IEnumerable<ScreenCategory> scr = makeCategories(mainScreens);
            this.categories = new ObservableCollection<ScreenCategory>(scr);
            this.ShowScreenCommand = new DelegateCommand<IScreen>(this.ExecuteShowScreen, this.CanExecuteShowScreen);
            this.CloseFarmCommand = new DelegateCommand(this.ExecuteCloseFarm, this.CanExecuteCloseFarm);
            this.SignOutCommand = new DelegateCommand(this.ExecuteSignOut, this.CanExecuteSignOut);
            this.OpenLogFileCommand = new DelegateCommand(this.ExecuteOpenLogFile);
            this.OpenLogFolderCommand = new DelegateCommand(this.ExecuteOpenLogFolder);
            this.ShellTestRecoverableFailureCommand = new DelegateCommand(this.ExecuteShellTestRecoverableFailure);
        }

        /// <summary>
        /// Must be called only once; a second call throws InvalidOperationException. It returns an
        /// already-completed task, because the initial sync runs in the background and its
        /// exceptions are caught inside StartInitialSyncAsync.
        /// </summary>
        public Task Initialise()
        {
            if (this.isInitialised)
            {
                throw new InvalidOperationException("already initialised");
            }

            this.logger.LogInfo("FMS farm shell: initializing main view model");
            // ShowScreenCommand is recreated here; ShowConfigCommand, LaunchUpdateCommand and
            // ExitCommand exist only after this call.
            this.ShowScreenCommand = new DelegateCommand<IScreen>(this.ExecuteShowScreen, this.CanExecuteShowScreen);
            this.ShowConfigCommand = new DelegateCommand<IScreen>(this.ExecuteShowConfig);
            this.LaunchUpdateCommand = new DelegateCommand(this.ExecuteLaunchUpdate);
            this.ExitCommand = new DelegateCommand(this.AppExit);

            // Home is the lowest-Order screen of the first category. With no screens, home is
            // null, the title bar shows a warning, no screen is marked selected and nothing is
            // displayed.
            var cat1 = this.categories.FirstOrDefault();
            IScreen home = cat1?.Screens.FirstOrDefault();
            if (home == null)
                this.TitleBarMessage = "No home page!";
            this.selectedScreen = home;
            this.SetSelectedScreen(this.selectedScreen);
            // Only subscribes to updater events and resets the updater status; the periodic check
            // begins after the initial sync ends.
            this.initUpdater();
            // Set before displaying so that later ExecuteShowScreen calls leave and display
            // screens; before this they only change selection flags.
            this.isInitialised = true;
            this.displayTheScreen(this.selectedScreen);
            this.logger.LogInfo("FMS farm shell: first screen displayed before initial sync");
            // Not awaited: the discarded task runs on, and StartInitialSyncAsync catches its own
            // exceptions.
            _ = this.StartInitialSyncAsync();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the initial sync and records its outcome. A result with Success false still sets
        /// IsInitialSyncReady, which unlocks all screens. A thrown exception leaves it false, so
        /// only home and the current screen stay open. The finally block clears the running flag,
        /// starts the update loop, refreshes ShowScreenCommand and opens any queued screen, in that
        /// order.
        /// </summary>
        private async Task StartInitialSyncAsync()
        {
            try
            {
                this.IsInitialSyncRunning = true;
                this.InitialSyncMessage = "Initial sync is running.";
                // Makes the view re-query CanExecuteShowScreen so locked screens show as
                // unavailable while the sync runs.
                this.ShowScreenCommand.RaiseCanExecuteChanged();
                this.logger.LogInfo("FMS farm shell: starting initial sync after first screen display");
                var result = await this.syncVM.Start();
                this.IsInitialSyncReady = true;
                // Example: Success true with a blank Message gives null (no text); Success false
                // with Message "timeout" gives "Initial sync did not complete: timeout".
                this.InitialSyncMessage = result.Success
                    ? (string.IsNullOrWhiteSpace(result.Message) ? null : result.Message)
                    : "Initial sync did not complete: " + result.Message;
                this.logger.LogInfo("FMS farm shell: initial sync completed success={0} message={1}", result.Success, result.Message);
            }
            catch (Exception ex)
            {
                this.IsInitialSyncReady = false;
                this.InitialSyncMessage = "Initial sync failed: " + ex.Message;
                this.logger.LogInfo("FMS farm shell: initial sync failed after first screen display: {0}", ex);
            }
            finally
            {
                this.IsInitialSyncRunning = false;
                this.StartUpdaterCheck();
                // Refreshed before the queued screen is opened so the view's enabled state matches
                // the new rule.
                this.ShowScreenCommand.RaiseCanExecuteChanged();
                // If the sync threw, the queued screen still fails CanExecuteShowScreen and stays
                // queued, since nothing here runs the sync again.
                this.NavigateToRequestedScreenAfterInitialSync();
            }
        }

        public Rect RestoreBounds { get; set; }

        public double WindowTop { get; set; }
        public double WindowLeft { get; set; }
        public double WindowWidth { get { return _windowWidth; } set { _windowWidth = value; } }
        public double WindowHeight { get; set; }

        public WindowState WindowState
        {
            get
            {
                // Maps the stored text back to the enum; any text not matched here reads as
                // Normal.
                return windowState == "Maximized" ? WindowState.Maximized
                    : windowState == "Minimised" ? WindowState.Minimized
                        : WindowState.Normal;
            }
            // Stores the enum's name, e.g. WindowState.Maximized becomes "Maximized". No
            // notification is raised here; SetDimensions raises it.
            set { windowState = value.ToString(); }
        }

        public string TitleText { get; set; }

        public string TitleBarMessage
        { get; set; }

        public string FriendlyName { get; set; }
        public string UserRoles { get; set; }
        public string VersionString { get; set; }
        public string NextRequestedTenantCode { get; set; }
        public string SignedInUser { get; private set; }
        public string CurrentFarmCode { get; private set; }

        public string LogFilePath => logFilePath;

        public string LogFolderPath
        {
            get
            {
                // Example: a log path of "C:\logs\app.log" gives "C:\logs"; a null, empty or
                // whitespace path gives null without calling Path.GetDirectoryName.
                return string.IsNullOrWhiteSpace(logFilePath)
                    ? null
                    : Path.GetDirectoryName(logFilePath);
            }
        }

        public SyncStatusViewModel SyncVM
        {
            get { return syncVM; }
        }

        /// <summary>
        /// Once true, CanExecuteShowScreen allows every screen. Only StartInitialSyncAsync sets it,
        /// and its setter raises even when the value does not change.
        /// </summary>
        public bool IsInitialSyncReady
        {
            get { return isInitialSyncReady; }
            private set
            {
                isInitialSyncReady = value;
                this.RaisePropertyChanged(nameof(IsInitialSyncReady));
            }
        }

        public bool IsInitialSyncRunning
        {
            get { return isInitialSyncRunning; }
            private set
            {
                isInitialSyncRunning = value;
                this.RaisePropertyChanged(nameof(IsInitialSyncRunning));
            }
        }

        public string InitialSyncMessage
        {
            get { return initialSyncMessage; }
            private set
            {
                initialSyncMessage = value;
                this.RaisePropertyChanged(nameof(InitialSyncMessage));
            }
        }

        public ObservableCollection<ScreenCategory> ScreenCategories
        {
            get { return categories; }
        }

        public INavigationAware CurrentScreen
        {
            get { return currentScreen; }
            private set
            {
                currentScreen = value;
                this.RaisePropertyChanged(nameof(CurrentScreen));
            }
        }

        /// <summary>
        /// Setting it also raises IsLoading, which is derived from whether it is null;
        /// displayTheScreen clears it after every display.
        /// </summary>
        public LoadingViewModel LoadingVM
        {
            get { return loadingVM; }
            private set
            {
                loadingVM = value;
                this.RaisePropertyChanged(nameof(LoadingVM));
                this.RaisePropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Setting it also raises NoInternet, which is derived from whether it is null.
        /// </summary>
        public NoInternetViewModel NoInternetVM
        {
            get { return noInternetVM; }
            private set
            {
                noInternetVM = value;
                this.RaisePropertyChanged(nameof(NoInternetVM));
                this.RaisePropertyChanged(nameof(NoInternet));
            }
        }

        public bool NoInternet
        {
            get { return noInternetVM != null; }
        }

        public bool IsLoading
        {
            get { return loadingVM != null; }
        }

        public string UpdaterTitle { get; private set; }
        public string UpdaterMessage { get; private set; }
        public string UpdaterCuteName { get; private set; }
        public bool HasUpdaterCuteName => !string.IsNullOrWhiteSpace(UpdaterCuteName);
        public bool IsUpdating { get; private set; }
        public bool CanLaunchInstaller { get; private set; }
        public string ApiServer { get; private set; }

        /// <summary>
        /// Always false as written, so views bound to it hide the shell test action; the command
        /// itself still raises its event if invoked.
        /// </summary>
        public bool ShowShellTestActions
        {
            get
            {
                return false;
            }
        }

        public bool CanCloseFarm
        {
            get { return canCloseFarm; }
            // Equal values are ignored so notifications fire only on a real change. The host can
            // set it false to disable CloseFarmCommand without touching isClosingFarm.
            set
            {
                if (canCloseFarm == value)
                    return;

                canCloseFarm = value;
                this.RaisePropertyChanged(nameof(CanCloseFarm));
                this.CloseFarmCommand?.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand<IScreen> ShowScreenCommand { get; private set; }
        public DelegateCommand<IScreen> ShowConfigCommand { get; private set; }

        public DelegateCommand LaunchUpdateCommand { get; private set; }
        public DelegateCommand ExitCommand { get; private set; }
        public DelegateCommand CloseFarmCommand { get; private set; }
        public DelegateCommand SignOutCommand { get; private set; }
        public DelegateCommand OpenLogFileCommand { get; private set; }
        public DelegateCommand OpenLogFolderCommand { get; private set; }
        public DelegateCommand ShellTestRecoverableFailureCommand { get; private set; }

        /// <summary>
        /// Between them, CloseFarmRequested and SignOutRequested fire at most once per instance,
        /// because either handler sets isClosingFarm, which blocks both.
        /// </summary>
        public event EventHandler CloseFarmRequested;
        public event EventHandler SignOutRequested;
        public event EventHandler ShellTestRecoverableFailureRequested;


        /// <summary>
        /// Null is allowed because ExecuteShowScreen treats it as clearing the selection. Before
        /// initial sync is ready, a screen passes only if its Code is "home" in any letter case or
        /// it is the one already selected. For example, Code "HOME" passes, while any other
        /// unselected screen is refused.
        /// </summary>
        private bool CanExecuteShowScreen(IScreen screen)
        {
            if (screen == null || this.isInitialSyncReady)
                return true;

            if (string.Equals(screen.Code, "home", StringComparison.OrdinalIgnoreCase))
                return true;

            return screen == this.selectedScreen;
        }

        /// <summary>
        /// A refused request is queued rather than dropped;
        /// NavigateToRequestedScreenAfterInitialSync replays it once the rule allows it.
        /// </summary>
        private void ExecuteShowScreen(IScreen screen)
        {
            if (!this.CanExecuteShowScreen(screen))
            {
                this.requestedScreenAfterInitialSync = screen;
                this.logger?.LogInfo("FMS farm shell: queued screen request until initial sync completes: {0}", screen == null ? null : screen.Code);
                return;
            }

            // Leaves the old screen before selecting the new one. When the same view model is
            // chosen again it is not left, since displayTheScreen skips OnNavigatedTo for it.
            if (this.selectedScreen != null && this.isInitialised
                && this.selectedScreen.ScreenViewModel != screen?.ScreenViewModel)
            {
                this.selectedScreen.ScreenViewModel.OnNavigatedFrom();
            }

            if (screen != null)
            {
                this.selectedScreen = screen;
                this.SetSelectedScreen(this.selectedScreen);
                // Before Initialise only the IsSelected flags change and nothing is displayed.
                if (this.isInitialised)
                {
                    this.displayTheScreen(this.selectedScreen);
                }
            }
            else
            {
                // Null clears both the selection and the displayed screen but leaves LoadingVM as
                // it is.
                this.selectedScreen = null;
                this.SetSelectedScreen(null);
                this.CurrentScreen = null;
            }
        }

        /// <summary>
        /// Clears the queued request only when it is now allowed, then routes it through
        /// ExecuteShowScreen, so the old screen is left just as for a user click.
        /// </summary>
        private void NavigateToRequestedScreenAfterInitialSync()
        {
            IScreen screen = this.requestedScreenAfterInitialSync;
            if (screen == null || !this.CanExecuteShowScreen(screen))
                return;

            this.requestedScreenAfterInitialSync = null;
            this.logger?.LogInfo("FMS farm shell: opening queued screen after initial sync: {0}", screen.Code);
            this.ExecuteShowScreen(screen);
        }

        private void ExecuteShowConfig(IScreen configScreen)
        {
        }

        /// <summary>
        /// Starts the installer path through the shell, so the operating system chooses how to open
        /// the file, and then shuts the application down. If Process.Start throws, Shutdown is not
        /// reached.
        /// </summary>
        private void ExecuteLaunchUpdate()
        {
            var psi = new ProcessStartInfo(InstallerFilePath)
            {
                UseShellExecute = true
            };

            var process = new Process()
            {
                StartInfo = psi
            };
            process.Start();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Closing the program's window saves its state, disposes the farm and shuts the app down
        /// (Launcher.MainWindow_Closed).
        /// </summary>
        private void AppExit()
        {
            Application.Current?.MainWindow?.Close();
        }

        /// <summary>
        /// Re-checks the guard because Execute can be called directly. isClosingFarm is set before
        /// the event is raised, so a re-entrant call from a handler returns early.
        /// </summary>
        private void ExecuteCloseFarm()
        {
            if (!this.CanExecuteCloseFarm())
                return;

            this.isClosingFarm = true;
            this.CloseFarmCommand.RaiseCanExecuteChanged();
            this.CloseFarmRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool CanExecuteCloseFarm()
        {
            return this.CanCloseFarm && !this.isClosingFarm && !this.isDisposed;
        }

        /// <summary>
        /// Uses the same closing flag as close-farm, so signing out also disables CloseFarmCommand.
        /// </summary>
        private void ExecuteSignOut()
        {
            if (!this.CanExecuteSignOut())
                return;

            this.isClosingFarm = true;
            this.CloseFarmCommand?.RaiseCanExecuteChanged();
            this.SignOutCommand?.RaiseCanExecuteChanged();
            this.SignOutRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool CanExecuteSignOut()
        {
            return !this.isClosingFarm && !this.isDisposed;
        }

        /// <summary>
        /// Opens the log file with its default handler, or the containing folder if the file does
        /// not exist. Failures are logged rather than thrown, since this runs from a command.
        /// </summary>
        private void ExecuteOpenLogFile()
        {
            try
            {
                if (File.Exists(this.logFilePath))
                {
                    Process.Start(new ProcessStartInfo(this.logFilePath) { UseShellExecute = true });
                    return;
                }

                this.ExecuteOpenLogFolder();
            }
            catch (Exception ex)
            {
                this.logger?.LogInfo("FMS support: could not open log file {0}: {1}", this.logFilePath, ex);
            }
        }

        private void ExecuteOpenLogFolder()
        {
            try
            {
                string folder = this.LogFolderPath;
                // A missing or blank folder path is skipped without a message.
                if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                {
                    Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                this.logger?.LogInfo("FMS support: could not open log folder {0}: {1}", this.LogFolderPath, ex);
            }
        }

        private void ExecuteShellTestRecoverableFailure()
        {
            this.ShellTestRecoverableFailureRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls OnNavigatedTo only when the view model differs from the one already shown, so
        /// reselecting a screen that shares the current view model does not enter it again. Each
        /// view model it enters is remembered for disposal, and the loading view is cleared in both
        /// branches.
        /// </summary>
        void displayTheScreen(IScreen screen)
        {
            if (screen != null)
            {
                var next = screen.ScreenViewModel;
                if (this.CurrentScreen != next)
                {
                    this.CurrentScreen = next;
                    this.activatedScreens.Add(next);
                    next.OnNavigatedTo();
                }
                this.LoadingVM = null;
            }
            else
            {
                this.CurrentScreen = null;
                this.LoadingVM = null;
            }
        }

        /// <summary>
        /// Groups screens by Category and sorts each group by Order. Example: A (category X, Order
        /// 2) and C (category X, Order 1) list C before A under X. Names are compared exactly, so
        /// "Farm" and "farm" form two categories.
        /// </summary>
        private IEnumerable<ScreenCategory> makeCategories(IEnumerable<IScreen> screens)
        {
            return screens.Select(a => a.Category)
                .Distinct().ToArray()
                .Select(a => new ScreenCategory(a, screens.Where(s => s.Category == a).OrderBy(b => b.Order))).ToArray();
        }

        /// <summary>
        /// Only items that are of type Screen carry IsSelected; other IScreen items are skipped.
        /// Passing null deselects every Screen.
        /// </summary>
        private void SetSelectedScreen(IScreen selected)
        {
            foreach (var screen in this.mainScreens)
            {
                if (screen is Screen s)
                    s.IsSelected = screen == selected;
            }
        }

        /// <summary>
        /// Raises all five properties after setting them, because their setters do not notify.
        /// </summary>
        public void SetDimensions(int w, int h, int left, int top, WindowState windowState)
        {
            this.WindowWidth = w;
            this.WindowHeight = h;
            this.WindowLeft = left;
            this.WindowTop = top;
            this.WindowState = windowState;
            this.RaisePropertyChanged(nameof(WindowWidth));
            this.RaisePropertyChanged(nameof(WindowHeight));
            this.RaisePropertyChanged(nameof(WindowLeft));
            this.RaisePropertyChanged(nameof(WindowTop));
            this.RaisePropertyChanged(nameof(WindowState));
        }

        /// <summary>
        /// Stores the four subscriptions for Dispose, then resets the status to the current version
        /// with message "latest" and no target name, and raises it all once.
        /// </summary>
        private void initUpdater()
        {
            this.updaterSubscriptions.Add(updater.FoundNewVersion.Subscribe(foundNewVersion));
            this.updaterSubscriptions.Add(updater.DownloadProgressed.Subscribe(downloadProgressed));
            this.updaterSubscriptions.Add(updater.GotAProblem.Subscribe(gotAProblem));
            this.updaterSubscriptions.Add(updater.ReadyToInstall.Subscribe(readyToInstall));

            UpdaterTitle = $"FMS v{updater.CurrentVersion}";
            UpdaterMessage = "latest";
            UpdaterCuteName = null;
            ApiServer = updater.ApiServer;
            IsUpdating = false;
            CanLaunchInstaller = false;
            raiseUpdater();
        }

        private void StartUpdaterCheck()
        {
            if (this.updaterCheckStarted)
                return;

            this.updaterCheckStarted = true;
            this.updaterCheckCancellation = new CancellationTokenSource();
            _ = this.updaterCheckLoopAsync(this.updaterCheckCancellation.Token);
        }

        /// <summary>
        /// Checks at once, then after each interval. It skips the check while a download runs or an
        /// installer is waiting. It stops when the token is cancelled or isDisposed is seen at the
        /// top of the loop. A cancellation during either delay breaks out; any other error is
        /// logged and followed by a full interval wait, so one failed check does not end the loop.
        /// </summary>
        private async Task updaterCheckLoopAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested && !this.isDisposed)
            {
                try
                {
                    if (!this.IsUpdating && !this.CanLaunchInstaller)
                    {
                        await this.updater.CheckForUpdatesAsync(1);
                    }

                    await Task.Delay(UpdaterCheckInterval, cancellationToken);
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    this.logger?.LogInfo("FMS farm shell: updater check failed: {0}", ex);
                    try
                    {
                        await Task.Delay(UpdaterCheckInterval, cancellationToken);
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Setting IsUpdating makes updaterCheckLoopAsync skip checks until gotAProblem clears it.
        /// The download is started without awaiting it.
        /// </summary>
        private async void foundNewVersion(SemVersion v)
        {
            UpdaterMessage = $"latest: v{v}";
            UpdaterCuteName = updater.TargetCuteName;
            IsUpdating = true;
            raiseUpdater();
            // Wait 5 seconds before retrieving the file.
            await Task.Delay(5000);
            updater.BeginDownloadAsync();
        }

        /// <summary>
        /// Clears IsUpdating so later periodic checks run again; CanLaunchInstaller is left
        /// unchanged.
        /// </summary>
        private async void gotAProblem(string message)
        {
            UpdaterMessage = message;

            UpdaterCuteName = null;
            IsUpdating = false;
            raiseUpdater();
        }

        /// <summary>
        /// Only the message changes; raiseUpdater still refreshes every updater property each time.
        /// </summary>
        private async void downloadProgressed(ProgressMessage p)
        {
            UpdaterMessage = $"Downloading {p.ProgressPercent}%";
            raiseUpdater();
        }

        /// <summary>
        /// Once CanLaunchInstaller is true the loop stops checking, and nothing in this class sets
        /// it back to false.
        /// </summary>
        private async void readyToInstall(string installerPath)
        {
            InstallerFilePath = installerPath;

            UpdaterMessage = "Update pending";
            CanLaunchInstaller = true;
            raiseUpdater();
        }

        /// <summary>
        /// HasUpdaterCuteName has no setter, so it is raised here together with UpdaterCuteName.
        /// </summary>
        private void raiseUpdater()
        {
            RaisePropertyChanged(nameof(UpdaterTitle));
            RaisePropertyChanged(nameof(UpdaterMessage));
            RaisePropertyChanged(nameof(UpdaterCuteName));
            RaisePropertyChanged(nameof(HasUpdaterCuteName));
            RaisePropertyChanged(nameof(IsUpdating));
            RaisePropertyChanged(nameof(CanLaunchInstaller));
            RaisePropertyChanged(nameof(ApiServer));
        }

        /// <summary>
        /// Both setters are private, so this is the only place these values are set and raised.
        /// </summary>
        public void SetShellIdentity(string username, string farmCode)
        {
            this.SignedInUser = username;
            this.CurrentFarmCode = farmCode;
            this.RaisePropertyChanged(nameof(SignedInUser));
            this.RaisePropertyChanged(nameof(CurrentFarmCode));
        }

        /// <summary>
        /// A second call returns at once. Closing is marked first so both commands disable before
        /// cleanup. Each later step logs and swallows its own exception so the remaining steps
        /// still run.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
                return;

            this.isDisposed = true;
            this.isClosingFarm = true;
            this.CloseFarmCommand?.RaiseCanExecuteChanged();
            this.SignOutCommand?.RaiseCanExecuteChanged();

            this.logger?.LogInfo("FMS farm shell: disposing main view model");

            this.updaterCheckCancellation?.Cancel();

            // OnNavigatedFrom is called only after Initialise, since before that no screen has
            // been navigated to.
            if (this.isInitialised && this.CurrentScreen != null)
            {
                try
                {
                    this.CurrentScreen.OnNavigatedFrom();
                }
                catch (Exception ex)
                {
                    this.logger?.LogInfo("FMS farm shell: current screen navigation cleanup failed: {0}", ex);
                }
            }

            this.CurrentScreen = null;
            this.LoadingVM = null;
            this.NoInternetVM = null;

            foreach (IDisposable subscription in this.updaterSubscriptions)
            {
                try
                {
                    subscription.Dispose();
                }
                catch (Exception ex)
                {
                    this.logger?.LogInfo("FMS farm shell: updater subscription cleanup failed: {0}", ex);
                }
            }

            this.updaterSubscriptions.Clear();
            this.updaterCheckCancellation?.Dispose();
            this.updaterCheckCancellation = null;

            try
            {
                this.syncVM?.Dispose();
            }
            catch (Exception ex)
            {
                this.logger?.LogInfo("FMS farm shell: sync status cleanup failed: {0}", ex);
            }

            // Only view models that implement IDisposable are disposed; the set is copied to an
            // array first and cleared afterwards.
            foreach (IDisposable screen in this.activatedScreens.OfType<IDisposable>().ToArray())
            {
                try
                {
                    screen.Dispose();
                }
                catch (Exception ex)
                {
                    this.logger?.LogInfo("FMS farm shell: screen cleanup failed: {0}", ex);
                }
            }

            this.activatedScreens.Clear();

            this.logger?.LogInfo("FMS farm shell: main view model disposed");
        }
    }
}
