/*
 * Runs WPF start-up and shutdown. It sets the en-AU culture, hooks the dispatcher and AppDomain
 * exception handlers, builds dependencies through AppComposer, shows the shell window and then
 * hands control to AppShellCoordinator. Each stage records a ShellLifecycleTracker transition. The
 * window's size and position are read from the local user config at start-up and written back to
 * it when the main window closes. Because shutdown is explicit, the process ends only where
 * Shutdown is called: when the main window closes (exit code 0) or on the fatal paths (exit code
 * -1).
 */
using Yummy.App;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System.Security.Policy;
using Talredex.Client.Login;
using ZensaRix.Shell;
using System.Printing;
using Microsoft.AspNetCore.Components;
using Yummy.Central;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;

namespace ZensaRix.App;
public class Launcher
{
    ILogger<Launcher> logger;   
    BerryFMSApp app;
    /// <summary>
    /// May be null; it is passed unchanged to CreateCentralDependencies.
    /// </summary>
    IServiceProvider? services;
    AppComposer appComposer;
    AppShellCoordinator appShellCoordinator;
    ShellLifecycleTracker shellLifecycle;
    public Launcher(ILogger<Launcher> logger, 
        AppComposer appComposer,
        AppShellCoordinator appShellCoordinator,
        IServiceProvider? services,
        ShellLifecycleTracker shellLifecycle)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.appComposer = appComposer ?? throw new ArgumentNullException(nameof(appComposer));
        this.appShellCoordinator = appShellCoordinator ?? throw new ArgumentNullException(nameof(appShellCoordinator));
        this.services = services;
        this.shellLifecycle = shellLifecycle ?? throw new ArgumentNullException(nameof(shellLifecycle));
    }
    /// <summary>
    /// Call this before any WPF element is created, because elements created earlier keep the old
    /// default language. WPF allows a type's metadata to be overridden only once, so a second call
    /// throws.
    /// </summary>
    public void InitializeEnvironment()
    {
        CultureInfo culture = new CultureInfo("en-AU");
        
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        // Only CurrentCulture is set on the calling thread; that thread's CurrentUICulture is left
        // as it is, while new threads pick up both defaults.
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        
        // WPF bindings format values with the element's Language, not CurrentCulture. Overriding
        // the default language makes bound dates and numbers render in en-AU.
        System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(System.Windows.FrameworkElement),
            new System.Windows.FrameworkPropertyMetadata(
                System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
    }
    /// <summary>
    /// This is async void, so any exception other than LocalConfigStartupException is raised on the
    /// dispatcher and reaches App_DispatcherUnhandledException.
    /// </summary>
    public async void App_Startup(BerryFMSApp app)
    {
        this.app = app ?? throw new ArgumentNullException(nameof(app));
        // The handlers are attached first so that failures in the rest of start-up are caught.
        app.DispatcherUnhandledException += App_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += GlobalExceptionHandler;

        // With OnExplicitShutdown, closing windows does not end the process; only the Shutdown
        // calls in this class do.
        app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

        // The same stopwatch is passed to the coordinator so later start-up timings continue from
        // this point.
        var startupTimer = Stopwatch.StartNew();
        logger.LogInformation("FMS startup: launcher started");
        shellLifecycle.TransitionTo(
            ShellLifecycleState.Starting,
            "launcher startup started");

        try
        {
            var icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/berry.ico"));
            logger.LogInformation("FMS startup: creating app dependencies");
            // This is awaited before appComposer's Logger, central dependencies or LocalUserConfig
            // are used below.
            await appComposer.CreateAppDependencies();
            appComposer.Logger.LogInfo("FMS startup: app dependencies ready after {0} ms", startupTimer.ElapsedMilliseconds);
            logger.LogInformation("FMS startup: app dependencies ready after {ElapsedMs} ms", startupTimer.ElapsedMilliseconds);

            appComposer.Logger.LogInfo("FMS startup: creating central/login dependencies");
            logger.LogInformation("FMS startup: creating central/login dependencies");
            // The login view model built here is handed to the coordinator at the end of start-up.
            LoginViewModel centralLoginVM = appComposer.CreateCentralDependencies(services, shellLifecycle);

            IAppConfig userConfig = appComposer.LocalUserConfig;

            ZensaRix.Shell.AppShellViewModel shellVM = new ZensaRix.Shell.AppShellViewModel();
            // Geometry is set on the view model before the window exists, so the window opens at
            // the saved size and position.
            setWindow(shellVM, userConfig);
            shellVM.ShowStarting("Starting Talredex FMS...");
            ZensaRix.Shell.AppShellWindow mainWindow = new ZensaRix.Shell.AppShellWindow
            {
                DataContext = shellVM,
                Icon = icon
            };
            // Closed is hooked before Show, so closing the window always saves its state and shuts
            // the app down.
            mainWindow.Closed += MainWindow_Closed;
            app.MainWindow = mainWindow;
            mainWindow.Show();
            appComposer.Logger.LogInfo("FMS startup: app shell window shown after {0} ms", startupTimer.ElapsedMilliseconds);
            logger.LogInformation("FMS startup: app shell window shown after {ElapsedMs} ms", startupTimer.ElapsedMilliseconds);

            // From here the coordinator drives the rest of start-up with the login view model,
            // shell and window.
            await appShellCoordinator.StartAsync(centralLoginVM, shellVM, mainWindow, startupTimer);
        }
        catch (LocalConfigStartupException ex)
        {
            shellLifecycle.TransitionTo(
                ShellLifecycleState.FatalError,
                $"local config startup failure: {ex.Message}");
            ShowLocalConfigStartupError(ex);
            // No window keeps the app alive under explicit shutdown, so the process must be ended
            // here with exit code -1.
            app.Shutdown(-1);
        }
     }

     /// <summary>
     /// The sender is the main window, the only place this handler is attached. The window state is
     /// awaited to disk before the farm UI is disposed and the app exits with code 0.
     /// </summary>
     async void MainWindow_Closed(object sender, EventArgs e)
    {
        logger.LogInformation("MainWindow was closed, shutting down the application");
        appComposer.Logger.LogInfo("FMS startup: main window closed; saving window state and shutting down");
        shellLifecycle.TransitionTo(
            ShellLifecycleState.ClosingFarm,
            "main window closed; disposing current farm",
            appComposer.Logger);
        await saveWindowState((System.Windows.Window)sender, appComposer.LocalUserConfig);
        appComposer.DisposeFarmUI();
        app.Shutdown(0);
    }

    private void App_DispatcherUnhandledException(object sender,
        System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        var ex = e.Exception;
        // A config failure raised after start-up gets the same message and exit code -1 as one
        // caught during start-up.
        if (ex is LocalConfigStartupException localConfigException)
        {
            ShowLocalConfigStartupError(localConfigException);
            shellLifecycle.TransitionTo(
                ShellLifecycleState.FatalError,
                $"dispatcher local config failure: {localConfigException.Message}");
            e.Handled = true;
            app.Shutdown(-1);
            return;
        }

        // A login-required error does not end the app: it is marked handled and recovery runs
        // without being awaited.
        if (ex is Talredex.Client.Auth.LoginRequiredException loginRequiredException)
        {
            e.Handled = true;
            _ = RecoverFromLoginRequiredAsync(loginRequiredException);
            return;
        }

        // Any other exception is logged, recorded as FatalError and shown, then the app exits with
        // code -1.
        logger.LogError("App_DispatcherUnhandledException caught : {0}", ex);
        shellLifecycle.TransitionTo(
            ShellLifecycleState.FatalError,
            $"dispatcher unhandled exception: {ex.Message}");
        System.Windows.MessageBox.Show($"oops: {e.Exception.Message}");
        e.Handled = true;
        app.Shutdown(-1);
    }

    /// <summary>
    /// The farm UI is disposed first. If the main window still shows an AppShellViewModel with a
    /// LoginViewModel, the user is signed out and sent back to login while the app keeps running.
    /// If there is no such shell, or if recovery throws, a session-expired warning is shown and the
    /// app exits with code -1.
    /// </summary>
    private async Task RecoverFromLoginRequiredAsync(Talredex.Client.Auth.LoginRequiredException ex)
    {
        logger.LogWarning(ex, "FMS auth: session is no longer usable; returning to sign-in");
        shellLifecycle.TransitionTo(
            ShellLifecycleState.SignedOut,
            $"auth session expired: {ex.Message}",
            appComposer.Logger);

        try
        {
            appComposer.DisposeFarmUI();

            if (app.MainWindow?.DataContext is ZensaRix.Shell.AppShellViewModel appShell &&
                appShell.Login is LoginViewModel login)
            {
                await login.SignOutAsync();
                appShell.ShowLogin(login);
                return;
            }
        }
        catch (Exception recoverEx)
        {
            logger.LogError(recoverEx, "FMS auth: failed to return to sign-in after session expiry");
        }

        System.Windows.MessageBox.Show(
            "Your session has expired. Please restart FMS and sign in again.",
            "FMS session expired",
            System.Windows.MessageBoxButton.OK,
            System.Windows.MessageBoxImage.Warning);
        app.Shutdown(-1);
    }

    /// <summary>
    /// Only logs and informs the user. Each caller records the fatal state and calls Shutdown
    /// itself.
    /// </summary>
    private void ShowLocalConfigStartupError(LocalConfigStartupException ex)
    {
        logger.LogError(
            ex,
            "FMS could not load local user config: {ConfigPath}",
            ex.ConfigPath);

        System.Windows.MessageBox.Show(
            "FMS could not read your local settings file.\r\n\r\n" +
            "Your settings have not been overwritten. Please contact support or check the log file before deleting anything.\r\n\r\n" +
            $"Settings file:\r\n{ex.ConfigPath}\r\n\r\n" +
            $"Backup file:\r\n{ex.BackupPath}",
            "FMS local settings problem",
            System.Windows.MessageBoxButton.OK,
            System.Windows.MessageBoxImage.Warning);
    }

    /// <summary>
    /// An AppDomain handler cannot stop termination. It logs, records FatalError, and shows a
    /// message box only when the runtime reports it is terminating.
    /// </summary>
    private void GlobalExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        var ex = (Exception)args.ExceptionObject;
        logger.LogError("GlobalExceptionHandler caught : {0}", ex);
        logger.LogInformation("Runtime terminating: {0}", args.IsTerminating);
        shellLifecycle.TransitionTo(
            ShellLifecycleState.FatalError,
            $"global unhandled exception: {ex.Message}");
        if (args.IsTerminating)
        {
            System.Windows.MessageBox.Show($"{ex.Message}\r\n\r\nApplication will terminate");
        }
    }

    /// <summary>
    /// Each missing key falls back on its own. For example, if only windowWidth = 1024 is saved,
    /// the window opens at 1024x600 at position (100, 50).
    /// </summary>
    static void setWindow(ZensaRix.Shell.AppShellViewModel shellVM, IAppConfig config)
    {
        var windowWidth = config.GetInt32("windowWidth");
        var windowHeight = config.GetInt32("windowHeight");
        var windowLeft = config.GetInt32("windowLeft");
        var windowTop = config.GetInt32("windowTop");

        shellVM.WindowWidth = windowWidth.HasValue ? windowWidth.Value : 800;
        shellVM.WindowHeight = windowHeight.HasValue ? windowHeight.Value : 600;
        shellVM.WindowLeft = windowLeft.HasValue ? windowLeft.Value : 100;
        shellVM.WindowTop = windowTop.HasValue? windowTop.Value : 50;
    }

    static async Task saveWindowState(System.Windows.Window mainWindow ,IAppConfig config)
    {
        //if user toggles between maximized and normal, these values are wrong. So default to normal values.
        int left = mainWindow.Left > 600 ? 20 : (int)mainWindow.Left;
        // Left above 600 or Top above 300 resets to 20, and negatives clamp to 0 below. For
        // example, Left = 900 becomes 20, and Left = -8 becomes 0.
        int top = mainWindow.Top > 300 ? 20 : (int)mainWindow.Top;

        left = left < 0 ? 0 : left;
        top = top < 0 ? 0 : top;

        // Width and height are truncated to whole pixels.
        config.Set("windowWidth", (int)mainWindow.Width);
        config.Set("windowHeight", (int)mainWindow.Height);
        config.Set("windowLeft", left);
        config.Set("windowTop", top);
        // Only Maximized is kept; both Normal and Minimized are saved as "Normal".
        var checkState = mainWindow.WindowState == System.Windows.WindowState.Maximized ? nameof(System.Windows.WindowState.Maximized) : nameof(System.Windows.WindowState.Normal);
        config.Set("windowState", checkState);

        // This is awaited so that MainWindow_Closed does not dispose and shut down before the
        // config is written.
        await config.Save();
    }
}
