/*
 * Drives the shell from login to an open farm. It also runs the later transitions (close farm,
 * sign out, recoverable failure) that return the shell to the login/farm chooser and reopen a farm
 * once the chooser completes. Startup flows through StartAsync, then OpenReadyFarmAsync, then
 * OpenFarmAsync, and every reopen path rejoins at OpenReadyFarmAsync. One flag, guarded by a lock,
 * allows a single farm transition at a time. An overlapping request is logged and dropped rather
 * than queued. Waiting for the chooser happens outside that guard, so the OpenFarmAsync call that
 * follows can take it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

using Talredex.Client.Auth;
using Talredex.Client.Login;

using Microsoft.Extensions.Logging;

using Yummy.Central;

namespace ZensaRix.App;

public class AppShellCoordinator
{
    private readonly ILogger<AppShellCoordinator> logger;
    private readonly AppComposer appComposer;
    private readonly IServiceProvider services;
    private readonly ShellLifecycleTracker shellLifecycle;
    private readonly AppInstanceCoordinator appInstanceCoordinator;

    /// <summary>
    /// True from a successful TryBeginFarmTransition until the matching EndFarmTransition; it is
    /// read and written only under farmTransitionLock.
    /// </summary>
    private bool isFarmTransitionActive;
    private readonly object farmTransitionLock = new();

    public AppShellCoordinator(
        ILogger<AppShellCoordinator> logger,
        AppComposer appComposer,
        IServiceProvider services,
        ShellLifecycleTracker shellLifecycle,
        AppInstanceCoordinator appInstanceCoordinator)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.appComposer = appComposer ?? throw new ArgumentNullException(nameof(appComposer));
        this.services = services ?? throw new ArgumentNullException(nameof(services));
        this.shellLifecycle = shellLifecycle ?? throw new ArgumentNullException(nameof(shellLifecycle));
        this.appInstanceCoordinator = appInstanceCoordinator ?? throw new ArgumentNullException(nameof(appInstanceCoordinator));
    }

    /// <summary>
    /// All four arguments are required. Startup ends in one of three ways: it returns after the
    /// chooser closes without a farm, it throws when the ready result has no session, or it opens
    /// the farm.
    /// </summary>
    public async Task StartAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, Stopwatch startupTimer)
    {
        if (loginVM == null) throw new ArgumentNullException(nameof(loginVM));
        if (appShell == null) throw new ArgumentNullException(nameof(appShell));
        if (shellWindow == null) throw new ArgumentNullException(nameof(shellWindow));
        if (startupTimer == null) throw new ArgumentNullException(nameof(startupTimer));

        // A second running instance never opens the last farm automatically, so the user always
        // reaches the chooser or login.
        if (appInstanceCoordinator.IsAdditionalInstance)
        {
            loginVM.SuppressAutoOpenLastFarmForCurrentStartup("additional FMS instance detected");
            appComposer.Logger.LogInfo("FMS startup: auto-open-last-farm suppressed; {0}", "additional FMS instance detected");
            logger.LogInformation("FMS startup: auto-open-last-farm suppressed; {Reason}", "additional FMS instance detected");
        }

        // The listener is attached before InitializeAsync so a Completed event raised during
        // initialization is not missed. Passing false means an already-set ReadyResult does not
        // complete it; only the event or the window closing does.
        Task<LoginReadyResult?> loginCompletion = WaitForLoginReadyAsync(loginVM, shellWindow, completeIfAlreadyReady: false);

        appComposer.Logger.LogInfo("FMS startup: initializing login");
        logger.LogInformation("FMS startup: initializing login");
        await loginVM.InitializeAsync();

        // A ReadyResult that exists right after initialization means a previous session was
        // restored without user input.
        bool restoredSession = loginVM.ReadyResult != null;
        appComposer.Logger.LogInfo("FMS startup: login initialized after {0} ms; restoredSession={1}; hasUser={2}; hasOrganisation={3}",
            startupTimer.ElapsedMilliseconds, restoredSession, loginVM.AuthenticatedUser != null, loginVM.ChosenOrganisation != null);
        logger.LogInformation("FMS startup: login initialized after {ElapsedMs} ms; restoredSession={RestoredSession}",
            startupTimer.ElapsedMilliseconds, restoredSession);

        // When true, the ready result from initialization is used directly and loginCompletion is
        // never awaited.
        bool openReadyFarmWithoutChooser = loginVM.ShouldOpenReadyFarmWithoutChooser;
        if (!openReadyFarmWithoutChooser)
        {
            appShell.ShowLogin(loginVM);
            appComposer.Logger.LogInfo("FMS startup: waiting for shell-hosted login/farm chooser");
            logger.LogInformation("FMS startup: waiting for shell-hosted login/farm chooser");
            // With no authenticated user the shell is SignedOut; with a known user it goes
            // straight to FarmSelection.
            shellLifecycle.TransitionTo(
                loginVM.AuthenticatedUser == null ? ShellLifecycleState.SignedOut : ShellLifecycleState.FarmSelection,
                "shell-hosted login/farm chooser shown",
                appComposer.Logger);
        }
        else
        {
            appComposer.Logger.LogInfo("FMS startup: opening farm {0} without chooser; firstInstance={1}; autoOpenLastFarm={2}; singleOrganisation={3}",
                loginVM.ReadyResult!.OrganisationCode, appInstanceCoordinator.IsFirstInstance, loginVM.ShouldAutoOpenLastFarm, loginVM.HasSingleOrganisation);
            logger.LogInformation("FMS startup: opening farm {OrganisationCode} without chooser; firstInstance={FirstInstance}; autoOpenLastFarm={AutoOpenLastFarm}; singleOrganisation={SingleOrganisation}",
                loginVM.ReadyResult.OrganisationCode, appInstanceCoordinator.IsFirstInstance, loginVM.ShouldAutoOpenLastFarm, loginVM.HasSingleOrganisation);
        }

        LoginReadyResult? readyResult = openReadyFarmWithoutChooser
            ? loginVM.ReadyResult
            : await loginCompletion;

        // restoredSession stays true only if initialization restored a session and a result was
        // actually produced. For example, a restored session whose chooser is closed with the
        // window gives null and therefore false.
        restoredSession = restoredSession && readyResult != null;
        // A null result comes from the shell window closing before login completed.
        if (readyResult == null)
        {
            appComposer.Logger.LogInfo("FMS startup: shell-hosted login/farm chooser closed without a selected farm; shutting down");
            logger.LogInformation("FMS startup: shell-hosted login did not produce a user and organisation; shutting down");
            shellLifecycle.TransitionTo(
                ShellLifecycleState.SignedOut,
                "shell-hosted login/farm chooser closed without a selected farm",
                appComposer.Logger);
            return;
        }

        // A session is required because OpenReadyFarmAsync passes it to SetTalredexSession before
        // the farm is opened.
        if (readyResult.Session == null)
        {
            shellLifecycle.TransitionTo(
                ShellLifecycleState.FatalError,
                "login completed without an Talredex ready session",
                appComposer.Logger);
            throw new InvalidOperationException("Login completed without an Talredex ready session.");
        }

        await OpenReadyFarmAsync(loginVM, readyResult, appShell, shellWindow, restoredSession);
        appComposer.Logger.LogInfo("FMS startup: farm shell ready after {0} ms", startupTimer.ElapsedMilliseconds);
        logger.LogInformation("FMS startup: farm shell ready after {ElapsedMs} ms", startupTimer.ElapsedMilliseconds);
    }

    /// <summary>
    /// Shared by startup and every reopen path. It saves the login input, installs the session and
    /// moves to OpeningFarm, then hands off to the guarded OpenFarmAsync.
    /// </summary>
    private async Task OpenReadyFarmAsync(LoginViewModel loginVM, LoginReadyResult readyResult, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, bool restoredSession)
    {
        var yu = readyResult.User;

        appComposer.Logger.LogInfo("FMS startup: persisting login input");
        logger.LogInformation("FMS startup: persisting login input");
        // A false result aborts before the session is installed or any lifecycle transition is
        // made.
        if (!await AppHelper.PersistLoginInput(appComposer.LocalUserConfig, yu, loginVM.RememberMe, loginVM.Token, loginVM.Password))
        {
            throw new Exception(@"problem saving local config");
        }

        var organisationCode = readyResult.OrganisationCode;

        appComposer.Logger.LogInfo("FMS startup: setting Talredex session for {0}", organisationCode);
        appComposer.SetTalredexSession(readyResult.Session);

        shellLifecycle.TransitionTo(
            ShellLifecycleState.OpeningFarm,
            "login ready; opening farm " + organisationCode,
            appComposer.Logger);

        await OpenFarmAsync(loginVM, organisationCode, yu, readyResult, appShell, shellWindow, restoredSession);
    }

    /// <summary>
    /// Returns a one-shot task that completes with the first login result, or with null if the
    /// shell window closes first. Whichever fires first unsubscribes both handlers, and
    /// TrySetResult ignores any later completion. With completeIfAlreadyReady true (the default),
    /// an existing ReadyResult completes the task at once and removes the handlers.
    /// </summary>
    private static Task<LoginReadyResult?> WaitForLoginReadyAsync(LoginViewModel loginVM, Window shellWindow, bool completeIfAlreadyReady = true)
    {
        var completion = new TaskCompletionSource<LoginReadyResult?>();

        void Complete(LoginReadyResult? result)
        {
            loginVM.Completed -= OnLoginCompleted;
            shellWindow.Closed -= OnShellWindowClosed;
            completion.TrySetResult(result);
        }

        void OnLoginCompleted(object? sender, LoginReadyResult e)
        {
            Complete(e);
        }

        void OnShellWindowClosed(object? sender, EventArgs e)
        {
            Complete(null);
        }

        loginVM.Completed += OnLoginCompleted;
        shellWindow.Closed += OnShellWindowClosed;

        if (completeIfAlreadyReady && loginVM.ReadyResult != null)
        {
            Complete(loginVM.ReadyResult);

            return completion.Task;
        }

        return completion.Task;
    }

    /// <summary>
    /// Returns immediately if another farm transition is active, so concurrent open requests are
    /// not stacked. Failures are handled here rather than thrown. A LoginRequiredException sends
    /// the user to sign-in; any other exception returns them to the chooser with a message.
    /// </summary>
    public async Task OpenFarmAsync(LoginViewModel loginVM, string organisationCode, YummyUser yu, LoginReadyResult readyResult, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, bool restoredSession)
    {
        if (!TryBeginFarmTransition("open farm " + organisationCode))
        {
            return;
        }

        var farmOpenTimer = Stopwatch.StartNew();
        try
        {
            appComposer.Logger.LogInfo("FMS farm open: coordinator starting organisation={0}; restoredSession={1}; user={2}",
                organisationCode, restoredSession, yu.Username);
            shellLifecycle.TransitionTo(
                ShellLifecycleState.OpeningFarm,
                "farm open started for " + organisationCode,
                appComposer.Logger);
            logger.LogInformation("FMS farm open: starting organisation={OrganisationCode}; restoredSession={RestoredSession}; user={Username}",
                organisationCode, restoredSession, yu.Username);

            appShell.ShowOpeningFarm(readyResult);
            appComposer.Logger.LogInfo("FMS farm open: app shell opening state shown");
            logger.LogInformation("FMS farm open: app shell opening state shown");

            try
            {
                appComposer.Logger.LogInfo("FMS farm open: composing farm UI");
                logger.LogInformation("FMS farm open: composing farm UI");
                // The ShowOpeningFarmName callback lets composition update the opening screen with
                // the farm name while it runs.
                var mainVM = await appComposer.ComposeFarmUI(yu, organisationCode, services, appShell.ShowOpeningFarmName);
                appComposer.Logger.LogInfo("FMS farm open: farm UI composed after {0} ms", farmOpenTimer.ElapsedMilliseconds);
                logger.LogInformation("FMS farm open: farm UI composed after {ElapsedMs} ms", farmOpenTimer.ElapsedMilliseconds);

                // Closing a farm is allowed only when the login can return to the organisation
                // chooser. This value also decides whether the close handler below is attached.
                mainVM.CanCloseFarm = loginVM.CanReturnToOrganisationChooser;
                mainVM.SetShellIdentity(yu.Username, organisationCode);

                appComposer.Logger.LogInfo("FMS farm open: initializing farm main view model");
                logger.LogInformation("FMS farm open: initializing farm main view model");
                await mainVM.Initialise();
                appComposer.Logger.LogInfo("FMS farm open: farm main view model initialized after {0} ms", farmOpenTimer.ElapsedMilliseconds);
                logger.LogInformation("FMS farm open: farm main view model initialized after {ElapsedMs} ms", farmOpenTimer.ElapsedMilliseconds);

                if (mainVM.CanCloseFarm)
                {
                    // Each shell request runs as a discarded task that takes the transition guard
                    // itself. A request that arrives while another transition is active is
                    // therefore dropped.
                    mainVM.CloseFarmRequested += (sender, args) => _ = CloseFarmAsync(loginVM, appShell, shellWindow, organisationCode);
                }

                mainVM.SignOutRequested += (sender, args) => _ = SignOutAsync(loginVM, appShell, shellWindow, organisationCode);
                // This event exercises the same recovery path used for real open failures.
                mainVM.ShellTestRecoverableFailureRequested += (sender, args) => _ = HandleRecoverableFarmFailureAsync(
                    loginVM,
                    appShell,
                    shellWindow,
                    organisationCode,
                    "Farm shell recoverable failure test requested from the navigation rail.");

                appShell.ShowFarm(mainVM);
                appComposer.Logger.LogInfo("FMS farm open: farm shell view shown after {0} ms", farmOpenTimer.ElapsedMilliseconds);
                logger.LogInformation("FMS farm open: farm shell view shown after {ElapsedMs} ms", farmOpenTimer.ElapsedMilliseconds);

                shellLifecycle.TransitionTo(
                    ShellLifecycleState.FarmOpen,
                    "farm " + organisationCode + " shell view shown",
                    appComposer.Logger);
            }
            catch (LoginRequiredException ex)
            {
                shellLifecycle.TransitionTo(
                    ShellLifecycleState.SignedOut,
                    "farm open requires sign-in: " + ex.Message,
                    appComposer.Logger);
                appComposer.Logger.LogInfo("FMS farm open: auth session expired for {0}: {1}", organisationCode, ex);
                logger.LogWarning(ex, "FMS farm open requires sign-in for {OrganisationCode}", organisationCode);
                await ShowSignInRequiredAsync(loginVM, appShell, shellWindow);
            }
            catch (Exception ex)
            {
                // For example, code F1 with the exception message "Timeout." gives "Could not open
                // farm F1. Timeout.".
                var message = "Could not open farm " + organisationCode + ". " + ex.Message;
                shellLifecycle.TransitionTo(
                    ShellLifecycleState.RecoverableError,
                    "farm open failed: " + ex.Message,
                    appComposer.Logger);
                appComposer.Logger.LogInfo("FMS farm open: recoverable failure for {0}: {1}", organisationCode, ex);
                logger.LogError(ex, "FMS farm open failed for {OrganisationCode}", organisationCode);
                await ShowRecoverableFarmFailureAsync(loginVM, appShell, shellWindow, message);
            }
        }
        finally
        {
            // The guard is released on every path, including failures. The chooser wait started in
            // the catch blocks only calls OpenFarmAsync after the user picks a farm.
            EndFarmTransition("open farm " + organisationCode);
        }
    }

    /// <summary>
    /// The guard covers only the synchronous state change and the switch to the chooser. The
    /// returned task is already complete, and waiting for the chooser happens in a separate
    /// discarded task.
    /// </summary>
    private Task HandleRecoverableFarmFailureAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, string organisationCode, string message)
    {
        if (!TryBeginFarmTransition("recover farm " + organisationCode))
        {
            return Task.CompletedTask;
        }

        try
        {
            shellLifecycle.TransitionTo(ShellLifecycleState.RecoverableError, message, appComposer.Logger);
            appComposer.Logger.LogInfo("FMS farm shell: recoverable failure for {0}: {1}", organisationCode, message);
            logger.LogWarning("FMS farm shell recoverable failure for {OrganisationCode}: {Message}",
                organisationCode, message);

            return ShowRecoverableFarmFailureAsync(loginVM, appShell, shellWindow, message);
        }
        finally
        {
            EndFarmTransition("recover farm " + organisationCode);
        }
    }

    /// <summary>
    /// Tears down the farm UI and returns to the chooser with the message. Auto-open is switched
    /// off so the chooser is not bypassed straight back into the same farm. Reopening is left to a
    /// background wait.
    /// </summary>
    private Task ShowRecoverableFarmFailureAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, string message)
    {
        appComposer.DisposeFarmUI();
        loginVM.AutoOpenLastFarm = false;
        loginVM.ReturnToOrganisationChooser(message);
        appShell.ShowLogin(loginVM);
        _ = OpenFarmAfterChooserCompletesAsync(loginVM, appShell, shellWindow);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the recoverable path, the user is signed out fully, so the shell shows login rather
    /// than the farm chooser.
    /// </summary>
    private async Task ShowSignInRequiredAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow)
    {
        appComposer.DisposeFarmUI();
        await loginVM.SignOutAsync();
        appShell.ShowLogin(loginVM);
        _ = OpenFarmAfterChooserCompletesAsync(loginVM, appShell, shellWindow);
    }

    /// <summary>
    /// A null result means the window closed, and nothing more happens. A reopened farm is never
    /// counted as a restored session.
    /// </summary>
    private async Task OpenFarmAfterChooserCompletesAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow)
    {
        appComposer.Logger.LogInfo("FMS farm open: waiting for farm chooser after recoverable failure");
        logger.LogInformation("FMS farm open: waiting for farm chooser after recoverable failure");

        var readyResult = await WaitForLoginReadyAsync(loginVM, shellWindow);
        if (readyResult == null)
        {
            return;
        }

        await OpenReadyFarmAsync(loginVM, readyResult, appShell, shellWindow, false);
    }

    /// <summary>
    /// Teardown runs inside the guard, but the guard is released before waiting for the next login.
    /// OpenReadyFarmAsync then reaches OpenFarmAsync, which takes the guard again. Waiting inside
    /// the guard would make that open be ignored.
    /// </summary>
    private async Task SignOutAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, string organisationCode)
    {
        if (!TryBeginFarmTransition("sign out from farm " + organisationCode))
        {
            return;
        }

        try
        {
            appComposer.Logger.LogInfo("FMS sign out: requested from farm {0}", organisationCode);
            logger.LogInformation("FMS sign out requested from farm {OrganisationCode}", organisationCode);
            shellLifecycle.TransitionTo(
                ShellLifecycleState.ClosingFarm,
                "sign out requested from farm " + organisationCode,
                appComposer.Logger);

            appComposer.DisposeFarmUI();
            await loginVM.SignOutAsync();
            appShell.ShowLogin(loginVM);
        }
        finally
        {
            EndFarmTransition("sign out from farm " + organisationCode);
        }

        var readyResult = await WaitForLoginReadyAsync(loginVM, shellWindow);
        if (readyResult == null)
        {
            return;
        }

        await OpenReadyFarmAsync(loginVM, readyResult, appShell, shellWindow, false);
    }

    /// <summary>
    /// Follows the same shape as SignOutAsync, except the user stays signed in and is returned to
    /// the organisation chooser with a prompt.
    /// </summary>
    private async Task CloseFarmAsync(LoginViewModel loginVM, ZensaRix.Shell.AppShellViewModel appShell, Window shellWindow, string organisationCode)
    {
        if (!TryBeginFarmTransition("close farm " + organisationCode))
        {
            return;
        }

        try
        {
            appComposer.Logger.LogInfo("FMS farm close: close farm requested for {0}", organisationCode);
            logger.LogInformation("FMS farm close requested for {OrganisationCode}", organisationCode);
            shellLifecycle.TransitionTo(
                ShellLifecycleState.ClosingFarm,
                "close farm requested for " + organisationCode,
                appComposer.Logger);

            appComposer.DisposeFarmUI();
            loginVM.ReturnToOrganisationChooser("Select a farm to continue.");
            appShell.ShowLogin(loginVM);
        }
        finally
        {
            EndFarmTransition("close farm " + organisationCode);
        }

        var readyResult = await WaitForLoginReadyAsync(loginVM, shellWindow);
        if (readyResult == null)
        {
            return;
        }

        await OpenReadyFarmAsync(loginVM, readyResult, appShell, shellWindow, false);
    }

    /// <summary>
    /// The check and the set happen together under the lock, so only one caller can win. A losing
    /// caller gets false and must return without touching the shell.
    /// </summary>
    private bool TryBeginFarmTransition(string operation)
    {
        lock (farmTransitionLock)
        {
            if (isFarmTransitionActive)
            {
                appComposer.Logger.LogInfo("FMS shell transition: ignored overlapping operation {0}", operation);
                logger.LogWarning("FMS shell transition ignored overlapping operation {Operation}", operation);
                return false;
            }

            isFarmTransitionActive = true;
            appComposer.Logger.LogInfo("FMS shell transition: begin {0}", operation);
            logger.LogDebug("FMS shell transition begin {Operation}", operation);
            return true;
        }
    }

    /// <summary>
    /// Clears the flag unconditionally. Callers must call it only after their own
    /// TryBeginFarmTransition returned true, or they would release another operation's guard.
    /// </summary>
    private void EndFarmTransition(string operation)
    {
        lock (farmTransitionLock)
        {
            isFarmTransitionActive = false;
            appComposer.Logger.LogInfo("FMS shell transition: end {0}", operation);
            logger.LogDebug("FMS shell transition end {Operation}", operation);
        }
    }
}
