/*
 * Drives the sign-in screen as a state machine over login states returned by a coordinator: it
 * starts or reuses a login, signs in when the coordinator asks for credentials, lets the user or
 * an automatic rule pick a farm (organisation), and finally raises Completed with a ready result.
 * ApplyStateAsync is the hub. Sign-in, farm choice, retry and initialisation each feed a
 * coordinator state into it, and it branches on the state's type, sometimes recursing after a
 * follow-up coordinator call. Before a farm list or ready session is accepted, a token is copied
 * into the older token service and the current user is loaded. Shared flags (completionRaised,
 * completionRequestedByUser, autoChoosingOrganisation, sessionRestoreFailed) control when
 * Completed fires and which panels the view shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Talredex.Client.Login;
using Prism.Commands;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.App;
using Yummy.Client.UI;
using Yummy.Types;

namespace ZensaRix.App;

/// <summary>
/// Most fields are set directly without change notifications, so public methods end by calling
/// raise() to refresh every dependent binding and command at once.
/// </summary>
public  class LoginViewModel : NavigationViewModelBase {
    /// <summary>
    /// Key under which the auto-open preference is read in the constructor and written by
    /// PersistAutoOpenLastFarm.
    /// </summary>
    public const string AutoOpenLastFarmKey = "autoOpenLastFarm";
    private readonly UserTokenService tokenService;
    private readonly IAccountRepository accountRepo;
    private readonly ITalredexAccessTokenProvider talredexTokenBridge;
    private readonly ITalredexLoginCoordinator loginCoordinator;
    private readonly ShellLifecycleTracker? shellLifecycle;
    private readonly IAppConfig localUserConfig;
    /// <summary>
    /// Last state accepted from the coordinator; together with loginStarted it lets StartLoginAsync
    /// hand back the cached state instead of starting again.
    /// </summary>
    private TalredexLoginState? loginState;
    private bool loginStarted;
    /// <summary>
    /// Set once Completed has fired for the current ready result, so it fires at most once until a
    /// reset clears this flag.
    /// </summary>
    private bool completionRaised;
    /// <summary>
    /// True only while a farm choice made by the user is in flight, so a ready state reached from
    /// it raises Completed even when auto-open is off.
    /// </summary>
    private bool completionRequestedByUser;
    /// <summary>
    /// Guards ApplyStateAsync against starting a second automatic farm choice while one is already
    /// running through AutoChooseOrganisationAsync.
    /// </summary>
    private bool autoChoosingOrganisation;
    private bool sessionRestoreFailed;
    /// <summary>
    /// In-memory override of the saved auto-open preference that lasts until sign-out; it is never
    /// written to config.
    /// </summary>
    private bool suppressAutoOpenLastFarmForStartup;
    private string? autoOpenLastFarmSuppressionReason;
    private readonly ObservableCollection<string> userOrgs;
    /// <summary>
    /// Widest farm list seen for the current user, kept so the chooser can be refilled after a
    /// ready session that reports fewer farms.
    /// </summary>
    private readonly List<string> knownUserOrgs = [];
    private string? username;
    private bool rememberMe;
    private bool autoOpenLastFarm = true;
    private string? token;
    private string? password;
    /// <summary>
    /// Sets up only the display state and commands, with a placeholder username and an empty farm
    /// view, and takes no services.
    /// </summary>
    public LoginViewModel() {
        username = "user@farm.example";
        Message = "Please sign in";
        userOrgs = [];
        UserOrganisations = new ListCollectionView(userOrgs);

        SigninCommand = new DelegateCommand<string>(ExecuteSignin, CanExecuteSignin);
        ChooseOrganisationCommand = new DelegateCommand<string>(ExecuteChooseOrganisation, CanExecuteChooseOrganisation);
        RetrySessionRestoreCommand = new DelegateCommand(ExecuteRetrySessionRestore, CanExecuteRetrySessionRestore);
        ChangeUserCommand = new DelegateCommand(ExecuteChangeUser, CanExecuteChangeUser);
        FlowState = LoginFlowState.SignedOut;
    }

    public LoginViewModel(UserTokenService tokenService, IAccountRepository accountRepo, string? username,
        bool rememberMe, string? password, ITalredexAccessTokenProvider talredexTokenBridge,
        ITalredexLoginCoordinator loginCoordinator, IAppConfig localUserConfig,
        ShellLifecycleTracker? shellLifecycle = null) {
        this.tokenService = tokenService;
        this.accountRepo = accountRepo;
        this.username = username;
        this.rememberMe = rememberMe;
        this.password = password;
        this.talredexTokenBridge = talredexTokenBridge ?? throw new ArgumentNullException(nameof(talredexTokenBridge));
        this.loginCoordinator = loginCoordinator ?? throw new ArgumentNullException(nameof(loginCoordinator));
        this.localUserConfig = localUserConfig ?? throw new ArgumentNullException(nameof(localUserConfig));
        this.shellLifecycle = shellLifecycle;
        // A missing key yields null, so auto-open defaults to on until the user turns it off.
        autoOpenLastFarm = localUserConfig.GetBoolean(AutoOpenLastFarmKey) ?? true;

        // Each command's CanExecute reads IsSigningIn or the selection, which is why their setters
        // call RaiseCanExecuteChanged on these commands.
        SigninCommand = new DelegateCommand<string>(ExecuteSignin, CanExecuteSignin);
        ChooseOrganisationCommand = new DelegateCommand<string>(ExecuteChooseOrganisation, CanExecuteChooseOrganisation);
        RetrySessionRestoreCommand = new DelegateCommand(ExecuteRetrySessionRestore, CanExecuteRetrySessionRestore);
        ChangeUserCommand = new DelegateCommand(ExecuteChangeUser, CanExecuteChangeUser);

        AuthenticatedUser = null;
        Message = "Please sign in";
        userOrgs = [];
        UserOrganisations = new ListCollectionView(userOrgs);
        FlowState = LoginFlowState.SignedOut;
    }

    public ListCollectionView UserOrganisations { get; }

    public string? Username {
        get => username;
        set {
            username = value;
            // Sign-in is enabled only for a usable username, so editing it must re-query
            // CanExecuteSignin.
            SigninCommand.RaiseCanExecuteChanged();
        }
    }

    public bool RememberMe {
        get => rememberMe;
        set => rememberMe = value;
    }

    public bool AutoOpenLastFarm {
        get => autoOpenLastFarm;
        set {
            // Returning early on an unchanged value avoids both redundant notifications and a
            // needless config save.
            if (autoOpenLastFarm == value) {
                return;
            }

            autoOpenLastFarm = value;
            OnPropertyChanged(nameof(AutoOpenLastFarm));
            OnPropertyChanged(nameof(ShouldAutoOpenLastFarm));
            OnPropertyChanged(nameof(ShouldOpenReadyFarmWithoutChooser));
            // Saving runs fire-and-forget, so the setter returns before the config is written.
            PersistAutoOpenLastFarm();
        }
    }

    /// <summary>
    /// With AutoOpenLastFarm on but suppression set for this startup, this is false; it flips back
    /// to the saved preference only after SignOutAsync clears the suppression.
    /// </summary>
    public bool ShouldAutoOpenLastFarm => AutoOpenLastFarm && !suppressAutoOpenLastFarmForStartup;

    /// <summary>
    /// True only once a ready result exists and either auto-open applies or the user has exactly
    /// one farm, e.g. ReadyResult set, auto-open off, one known farm gives true.
    /// </summary>
    public bool ShouldOpenReadyFarmWithoutChooser => ReadyResult != null
                                                     && (ShouldAutoOpenLastFarm || HasSingleOrganisation);

    public bool IsAutoOpenLastFarmSuppressedForStartup => suppressAutoOpenLastFarmForStartup;

    public string? AutoOpenLastFarmSuppressionReason => autoOpenLastFarmSuppressionReason;

    public string? Token {
        get => token;
        set => token = value;
    }

    public string? Password {
        get => password;
        set => password = value;
    }

    /// <summary>
    /// Plain auto-property with no notification; callers raise OnPropertyChanged(nameof(Message))
    /// themselves or rely on raise().
    /// </summary>
    public string? Message { get; set; }

    public YummyUser? AuthenticatedUser { get; set; }

    public TalredexReadySession? ReadySession { get; private set; }

    public LoginReadyResult? ReadyResult { get; private set; }
    public LoginFlowState FlowState { get; private set; }

    public bool SigninSucceeded => AuthenticatedUser != null;

    public bool ShowSessionRestoreError => sessionRestoreFailed;

    /// <summary>
    /// The sign-in panel is hidden both after success and while the restore-error panel with its
    /// retry and change-user commands is shown.
    /// </summary>
    public bool ShowSignInPanel => !SigninSucceeded && !ShowSessionRestoreError;

    private bool isSigningIn;

    /// <summary>
    /// Every command checks this flag, so each change re-queries all four commands to disable them
    /// during any coordinator call.
    /// </summary>
    public bool IsSigningIn {
        get => isSigningIn;
        set {
            isSigningIn = value;
            OnPropertyChanged(nameof(IsSigningIn));
            SigninCommand.RaiseCanExecuteChanged();
            ChooseOrganisationCommand.RaiseCanExecuteChanged();
            RetrySessionRestoreCommand.RaiseCanExecuteChanged();
            ChangeUserCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Reads the farm of the active ready session, unlike SelectedOrganisation, which tracks the
    /// chooser's current pick.
    /// </summary>
    public string? ChosenOrganisation => ReadySession?.CurrentOrganisationCode;

    private string? selectedOrganisation;

    public string? SelectedOrganisation {
        get => selectedOrganisation;
        set {
            selectedOrganisation = value;
            OnPropertyChanged(nameof(SelectedOrganisation));
            ChooseOrganisationCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Based on the displayed list, whereas the two properties below count the known list when it
    /// is non-empty.
    /// </summary>
    public bool ShowOrgChooser => userOrgs.Count > 0;

    public bool HasSingleOrganisation => OrganisationCount == 1;

    public bool CanReturnToOrganisationChooser => OrganisationCount > 1;

    /// <summary>
    /// Prefers the remembered list, so a ready session listing one farm still counts three when
    /// three were seen earlier; the displayed list is used only when nothing is known.
    /// </summary>
    private int OrganisationCount => knownUserOrgs.Count > 0 ? knownUserOrgs.Count : userOrgs.Count;

    public DelegateCommand<string> SigninCommand { get; }

    public DelegateCommand<string> ChooseOrganisationCommand { get; }

    public DelegateCommand RetrySessionRestoreCommand { get; }

    public DelegateCommand ChangeUserCommand { get; }

    /// <summary>
    /// Carries the ready result to the host; RaiseCompletedIfReady is the only place that invokes
    /// it.
    /// </summary>
    public event EventHandler<LoginReadyResult>? Completed;

    /// <summary>
    /// Only notifies the derived properties; a ready result already present is not re-evaluated and
    /// Completed is not raised or withdrawn here.
    /// </summary>
    public void SuppressAutoOpenLastFarmForCurrentStartup(string reason) {
        suppressAutoOpenLastFarmForStartup = true;
        autoOpenLastFarmSuppressionReason = reason;
        OnPropertyChanged(nameof(ShouldAutoOpenLastFarm));
        OnPropertyChanged(nameof(ShouldOpenReadyFarmWithoutChooser));
        OnPropertyChanged(nameof(IsAutoOpenLastFarmSuppressedForStartup));
        OnPropertyChanged(nameof(AutoOpenLastFarmSuppressionReason));
    }

    /// <summary>
    /// Does nothing until a user is signed in. Clearing ReadyResult and completionRaised lets a
    /// later farm choice raise Completed again for a new result.
    /// </summary>
    public void ReturnToOrganisationChooser(string message) {
        if (AuthenticatedUser == null) {
            return;
        }

        ReadySession = null;
        ReadyResult = null;
        completionRaised = false;
        SelectedOrganisation = null;
        // Refills the chooser from the remembered farms with no preselection, except that a single
        // farm is selected automatically by PopulateOrganisations.
        PopulateOrganisations(knownUserOrgs, null);
        Message = message;
        SetFlowState(LoginFlowState.ChoosingFarm);
        shellLifecycle?.TransitionTo(ShellLifecycleState.ChoosingFarm, message);
        raise();
    }

    /// <summary>
    /// Signs out of the coordinator first, then clears the saved login input, then resets all local
    /// state. knownUserOrgs is emptied so that the next user does not see the previous user's farms.
    /// </summary>
    public async Task SignOutAsync() {
        // If the coordinator sign-out or the forget step throws, none of the local reset below
        // runs; ExecuteChangeUser catches that and reports it.
        await loginCoordinator.SignOutAsync();
        await AppHelper.ForgetLoginInput(localUserConfig);
        loginStarted = false;
        loginState = null;
        ReadySession = null;
        ReadyResult = null;
        completionRaised = false;
        completionRequestedByUser = false;
        autoChoosingOrganisation = false;
        sessionRestoreFailed = false;
        suppressAutoOpenLastFarmForStartup = false;
        autoOpenLastFarmSuppressionReason = null;
        AuthenticatedUser = null;
        Token = null;
        Password = null;
        SelectedOrganisation = null;
        knownUserOrgs.Clear();
        PopulateOrganisations([], null);
        Message = "Signed out.";
        SetFlowState(LoginFlowState.SignedOut);
        shellLifecycle?.TransitionTo(ShellLifecycleState.SignedOut, "signed out");
        raise();
    }

    /// <summary>
    /// Entry point for startup and for retrying a saved session; it reuses a started login when one
    /// is cached and then applies that state with the stored Password.
    /// </summary>
    public async Task InitializeAsync() {
        SetFlowState(LoginFlowState.Initializing);
        var started = await StartLoginAsync();
        if (!started.SuccessWithValue) {
            Message = started.Message;
            SetFlowState(LoginFlowState.RecoverableError);
            shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                "login initialization failed: " + started.Message);
            raise();
            return;
        }

        await ApplyStateAsync(started.Value, Password);
        raise();
    }

    /// <summary>
    /// Runs as async void from the command, so every failure path is handled inside and the view
    /// learns of outcomes only through properties.
    /// </summary>
    private async void ExecuteSignin(string? password) {
        // Clearing the restore-error flag first means the error panel does not linger while a
        // fresh sign-in is in progress.
        sessionRestoreFailed = false;
        IsSigningIn = true;
        SetFlowState(LoginFlowState.SigningIn);
        shellLifecycle?.TransitionTo(ShellLifecycleState.SigningIn, "sign-in requested for " + username);
        Password = password;
        Message = "Signing in...";
        OnPropertyChanged(nameof(Message));
        SigninCommand.RaiseCanExecuteChanged();
        try {
            var started = await StartLoginAsync();
            if (!started.SuccessWithValue) {
                Message = started.Message;
                SetFlowState(LoginFlowState.RecoverableError);
                shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                    "login start failed: " + started.Message);
                AuthenticatedUser = null;
                ReadySession = null;
                Token = null;
                return;
            }

            loginState = started.Value;
            // If the started state does not ask for credentials, for example a restored session
            // already choosing a farm, that state is reused and SignInAsync is skipped.
            var response = loginState is TalredexSignInRequiredState
                ? await loginCoordinator.SignInAsync(username, password, rememberMe)
                : Talredex.Result.Succeed<TalredexLoginState>(loginState, "ok");

            if (response.SuccessWithValue) {
                // The parameter password goes to the token bridge, matching what was just stored
                // in Password.
                await ApplyStateAsync(response.Value, password);
            } else {
                Message = "Sign in failed: " + response.Message;
                SetFlowState(LoginFlowState.RecoverableError);
                shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                    "sign-in failed: " + response.Message);
                AuthenticatedUser = null;
                ReadySession = null;
                Token = null;
            }
        } catch (Exception ex) {
            Message = "Sign in failed. " + ex.Message;
            SetFlowState(LoginFlowState.RecoverableError);
            shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError, "sign-in threw: " + ex.Message);
            AuthenticatedUser = null;
            ReadySession = null;
            Token = null;
            OnPropertyChanged(nameof(Message));
        }

        IsSigningIn = false;
        raise();
    }

    /// <summary>
    /// Requires at least two characters after the whitespace check, so "a" is rejected while "ab"
    /// is accepted.
    /// </summary>
    private bool CanExecuteSignin(string? arg) {
        return !IsSigningIn
               && !string.IsNullOrWhiteSpace(username)
               && username.Length >= 2;
    }

    private async void ExecuteChooseOrganisation(string? organisationCode) {
        // The command may be invoked without a parameter, in which case the chooser's current pick
        // is used instead.
        organisationCode = string.IsNullOrWhiteSpace(organisationCode)
            ? SelectedOrganisation
            : organisationCode;
        if (!CanExecuteChooseOrganisation(organisationCode)) {
            return;
        }

        // Choosing the farm that is already ready, compared without case, skips the coordinator
        // and only raises Completed if it has not fired yet.
        if (ReadyResult != null
            && string.Equals(ReadyResult.OrganisationCode, organisationCode, StringComparison.OrdinalIgnoreCase)) {
            RaiseCompletedIfReady();
            return;
        }

        SelectedOrganisation = organisationCode;
        IsSigningIn = true;
        SetFlowState(LoginFlowState.ChoosingFarm);
        shellLifecycle?.TransitionTo(ShellLifecycleState.ChoosingFarm,
            "farm choice submitted: " + organisationCode);
        Message = "Opening farm " + organisationCode + "...";
        OnPropertyChanged(nameof(Message));
        SigninCommand.RaiseCanExecuteChanged();
        ChooseOrganisationCommand.RaiseCanExecuteChanged();
        try {
            // Set inside the try so the finally block always clears it, even when the coordinator
            // call throws.
            completionRequestedByUser = true;
            var response = await loginCoordinator.ChooseOrganisationAsync(organisationCode);
            if (response.SuccessWithValue) {
                await ApplyStateAsync(response.Value, Password);
            } else {
                Message = "Organisation selection failed: " + response.Message;
                SetFlowState(LoginFlowState.RecoverableError);
                shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                    "farm choice failed: " + response.Message);
            }
        } catch (Exception ex) {
            Message = "Organisation selection failed: " + ex.Message;
            SetFlowState(LoginFlowState.RecoverableError);
            shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                "farm choice threw: " + ex.Message);
        } finally {
            completionRequestedByUser = false;
            IsSigningIn = false;
            raise();
        }
    }

    private bool CanExecuteChooseOrganisation(string? organisationCode) {
        return !IsSigningIn && !string.IsNullOrWhiteSpace(organisationCode);
    }

    /// <summary>
    /// Forgets the cached login before InitializeAsync, which forces StartLoginAsync to call the
    /// coordinator again instead of returning the failed state.
    /// </summary>
    private async void ExecuteRetrySessionRestore() {
        if (!CanExecuteRetrySessionRestore()) {
            return;
        }

        IsSigningIn = true;
        loginStarted = false;
        loginState = null;
        Message = "Checking saved sign-in...";
        OnPropertyChanged(nameof(Message));
        raise();
        try {
            await InitializeAsync();
        } catch (Exception ex) {
            // Any exception here takes the full restore-failure path, which clears the user,
            // session and farm list.
            SetSessionRestoreFailure("Checking saved sign-in failed: " + ex.Message);
        } finally {
            IsSigningIn = false;
            raise();
        }
    }

    /// <summary>
    /// Available only while the restore-error panel is shown and no other call is running.
    /// </summary>
    private bool CanExecuteRetrySessionRestore() {
        return !IsSigningIn && ShowSessionRestoreError;
    }

    private async void ExecuteChangeUser() {
        if (!CanExecuteChangeUser()) {
            return;
        }

        IsSigningIn = true;
        try {
            await SignOutAsync();
        } catch (Exception ex) {
            Message = "Sign out failed: " + ex.Message;
            SetFlowState(LoginFlowState.RecoverableError);
            shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError, "sign-out threw: " + ex.Message);
        } finally {
            IsSigningIn = false;
            raise();
        }
    }

    /// <summary>
    /// Uses the same condition as retry, so changing user is offered only from the restore-error
    /// panel.
    /// </summary>
    private bool CanExecuteChangeUser() {
        return !IsSigningIn && ShowSessionRestoreError;
    }

    public override async void OnNavigatedTo() {
        base.OnNavigatedTo();
    }

    /// <summary>
    /// Returns the cached state once a start has succeeded; a failed start leaves loginStarted
    /// false so the next call tries again.
    /// </summary>
    private async Task<Talredex.Result<TalredexLoginState>> StartLoginAsync() {
        if (loginStarted && loginState != null) {
            return Talredex.Result.Succeed(loginState, "ok");
        }

        // The local machine name is passed to the coordinator's start call.
        var started = await loginCoordinator.StartAsync(Environment.MachineName);
        if (started.SuccessWithValue) {
            loginStarted = true;
            loginState = started.Value;
        }

        return started;
    }

    /// <summary>
    /// Recursive for the location and ready paths: the location branch applies the coordinator's
    /// follow-up state, and auto-choosing a farm comes back here with the resulting ready state.
    /// </summary>
    private async Task ApplyStateAsync(TalredexLoginState state, string? passwordForLegacyBridge) {
        loginState = state;
        switch (state) {
            // Needs credentials: clears all session state and shows the coordinator's message,
            // prefilling the username when one is suggested.
            case TalredexSignInRequiredState signInRequired:
                sessionRestoreFailed = false;
                SetFlowState(LoginFlowState.SignedOut);
                shellLifecycle?.TransitionTo(ShellLifecycleState.SignedOut, signInRequired.Message);
                ReadySession = null;
                ReadyResult = null;
                completionRaised = false;
                AuthenticatedUser = null;
                Token = null;
                SelectedOrganisation = null;
                if (!string.IsNullOrWhiteSpace(signInRequired.SuggestedUsername)) {
                    Username = signInRequired.SuggestedUsername;
                }
                Message = signInRequired.Message;
                PopulateOrganisations([], null);
                break;
            // The pattern variable shadows the field, so the field is written through this; the
            // flag keeps the retry and change-user commands enabled.
            case TalredexSessionRestoreFailedState sessionRestoreFailed:
                this.sessionRestoreFailed = true;
                SetFlowState(LoginFlowState.RecoverableError);
                shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                    sessionRestoreFailed.Message);
                ReadySession = null;
                ReadyResult = null;
                completionRaised = false;
                AuthenticatedUser = null;
                Token = null;
                SelectedOrganisation = null;
                if (!string.IsNullOrWhiteSpace(sessionRestoreFailed.SuggestedUsername)) {
                    Username = sessionRestoreFailed.SuggestedUsername;
                }
                Message = sessionRestoreFailed.Message;
                PopulateOrganisations([], null);
                break;
            // A farm list is shown only after the user can be loaded; on failure
            // EnsureLegacyAuthenticatedUserAsync has already set the error state.
            case TalredexOrganisationSelectionState orgs:
                sessionRestoreFailed = false;
                if (!await EnsureLegacyAuthenticatedUserAsync(passwordForLegacyBridge)) {
                    break;
                }

                SetFlowState(LoginFlowState.ChoosingFarm);
                shellLifecycle?.TransitionTo(ShellLifecycleState.ChoosingFarm,
                    "signed in; waiting for farm choice");
                ReadySession = null;
                ReadyResult = null;
                completionRaised = false;
                PopulateOrganisations(orgs.OrganisationCodes, orgs.SuggestedOrganisationCode);
                Message = string.Empty;
                // Picks a farm automatically when auto-open applies or only one farm exists,
                // provided a farm ended up selected and no automatic choice is already in
                // progress.
                if ((ShouldAutoOpenLastFarm || HasSingleOrganisation)
                    && !autoChoosingOrganisation
                    && !string.IsNullOrWhiteSpace(SelectedOrganisation)) {
                    await AutoChooseOrganisationAsync(SelectedOrganisation, passwordForLegacyBridge);
                }

                break;
            case TalredexLocationSelectionState:
                sessionRestoreFailed = false;
                SetFlowState(LoginFlowState.ChoosingLocation);
                // Location choice is not offered to the user here; the fixed value "unknown" is
                // sent and the returned state is applied directly.
                var located = await loginCoordinator.ChooseLocationAsync("unknown");
                if (!located.SuccessWithValue) {
                    Message = "Sign in failed: " + located.Message;
                    SetFlowState(LoginFlowState.RecoverableError);
                    shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                        "location selection failed: " + located.Message);
                    ReadySession = null;
                    break;
                }

                await ApplyStateAsync(located.Value, passwordForLegacyBridge);
                break;
            // Final state: builds the ready result from the loaded user and session, and raises
            // Completed right away when auto-open applies, the user asked for this farm, or there
            // is only one farm.
            case TalredexReadyState ready:
                sessionRestoreFailed = false;
                if (!await EnsureLegacyAuthenticatedUserAsync(passwordForLegacyBridge)) {
                    break;
                }

                ReadySession = ready.Session;
                ReadyResult = new LoginReadyResult(AuthenticatedUser!, ready.Session.CurrentOrganisationCode, ready.Session);
                SetFlowState(LoginFlowState.Ready);
                // The shell lifecycle stays at its farm-choosing stage even though the flow state
                // becomes Ready.
                shellLifecycle?.TransitionTo(ShellLifecycleState.ChoosingFarm,
                    "ready session for farm " + ready.Session.CurrentOrganisationCode);
                PopulateOrganisations(ready.Session.AccessibleOrganisations, ready.Session.CurrentOrganisationCode);
                SelectedOrganisation = ready.Session.CurrentOrganisationCode;
                Message = "Signed in. Welcome " + ready.Session.User.Username;
                // Otherwise the ready result is kept, and ShouldOpenReadyFarmWithoutChooser or a
                // later farm choice decides when Completed fires.
                if (ShouldAutoOpenLastFarm || completionRequestedByUser || HasSingleOrganisation) {
                    RaiseCompletedIfReady();
                }

                break;
        }
    }

    /// <summary>
    /// Returns true only when a token was obtained, the token service was updated and an
    /// authenticated user is present; every false return has already moved the view into an error
    /// state.
    /// </summary>
    private async Task<bool> EnsureLegacyAuthenticatedUserAsync(string? passwordForLegacyBridge) {
        try {
            token = await talredexTokenBridge.GetAccessTokenAsync();
            // A missing password is passed as an empty string, which is the case for a restored
            // session. The password is never written to the user config, even with remember-me.
            tokenService.SetCredentials(username, passwordForLegacyBridge ?? string.Empty,
                false);
            await tokenService.SetToken(token);
            // Skips the account lookup when the loaded user already matches the username, compared
            // without case.
            if (AuthenticatedUser == null
                || !string.Equals(AuthenticatedUser.Username, username, StringComparison.OrdinalIgnoreCase)) {
                var user = await accountRepo.GetCurrentUserAsync();
                if (user!.Success) {
                    AuthenticatedUser = user.Result;
                } else if (TalredexConnectivityFailure.IsLikelyConnectivityFailure(user.Message)) {
                    return SetSessionRestoreFailure(
                        TalredexConnectivityFailure.BuildStartupMessage(user.Message));
                }
            }

            if (AuthenticatedUser == null) {
                Message = "Sign in failed: user details could not be loaded.";
                SetFlowState(LoginFlowState.RecoverableError);
                shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError, Message);
                ReadySession = null;
                Token = null;
                SelectedOrganisation = null;
                PopulateOrganisations([], null);
                return false;
            }

            return true;
        } catch (TalredexSessionRestoreException ex) {
            return SetSessionRestoreFailure(ex.Message);
        } catch (Exception ex) when (TalredexConnectivityFailure.IsLikelyConnectivityFailure(ex.Message)) {
            return SetSessionRestoreFailure(TalredexConnectivityFailure.BuildStartupMessage(ex.Message));
        }
    }

    /// <summary>
    /// Always returns false, so callers can both record the failure and report it as their result
    /// in one return statement.
    /// </summary>
    private bool SetSessionRestoreFailure(string message) {
        sessionRestoreFailed = true;
        Message = message;
        SetFlowState(LoginFlowState.RecoverableError);
        shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError, Message);
        ReadySession = null;
        ReadyResult = null;
        completionRaised = false;
        AuthenticatedUser = null;
        Token = null;
        SelectedOrganisation = null;
        PopulateOrganisations([], null);
        return false;
    }

    /// <summary>
    /// Marks the automatic choice before calling the coordinator, so the nested ApplyStateAsync
    /// does not start another one if it receives a farm list again.
    /// </summary>
    private async Task AutoChooseOrganisationAsync(string? organisationCode, string? passwordForLegacyBridge) {
        autoChoosingOrganisation = true;
        IsSigningIn = true;
        Message = "Opening farm " + organisationCode + "...";
        OnPropertyChanged(nameof(Message));
        ChooseOrganisationCommand.RaiseCanExecuteChanged();
        try {
            shellLifecycle?.TransitionTo(ShellLifecycleState.ChoosingFarm,
                "auto farm choice submitted: " + organisationCode);
            // Callers pass this only after checking the code is not blank.
            var response = await loginCoordinator.ChooseOrganisationAsync(organisationCode!);
            if (response.SuccessWithValue) {
                await ApplyStateAsync(response.Value, passwordForLegacyBridge);
            } else {
                Message = "Organisation selection failed: " + response.Message;
                SetFlowState(LoginFlowState.RecoverableError);
                shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                    "auto farm choice failed: " + response.Message);
            }
        } catch (Exception ex) {
            Message = "Organisation selection failed: " + ex.Message;
            SetFlowState(LoginFlowState.RecoverableError);
            shellLifecycle?.TransitionTo(ShellLifecycleState.RecoverableError,
                "auto farm choice threw: " + ex.Message);
        } finally {
            autoChoosingOrganisation = false;
            IsSigningIn = false;
            raise();
        }
    }

    /// <summary>
    /// Notifies only on an actual change; the panel visibility and the two restore commands depend
    /// on this state.
    /// </summary>
    private void SetFlowState(LoginFlowState state) {
        if (FlowState == state) {
            return;
        }

        FlowState = state;
        OnPropertyChanged(nameof(FlowState));
        OnPropertyChanged(nameof(ShowSessionRestoreError));
        OnPropertyChanged(nameof(ShowSignInPanel));
        RetrySessionRestoreCommand.RaiseCanExecuteChanged();
        ChangeUserCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Does nothing without a ready result or once Completed has fired, so repeated triggers from
    /// ready states and farm choices produce one event.
    /// </summary>
    private void RaiseCompletedIfReady() {
        if (completionRaised || ReadyResult == null) {
            return;
        }

        completionRaised = true;
        Completed?.Invoke(this, ReadyResult);
    }

    /// <summary>
    /// Called from the property setter without awaiting, so a failing save is not observed by the
    /// setter.
    /// </summary>
    private async void PersistAutoOpenLastFarm() {
        if (localUserConfig == null) {
            return;
        }

        localUserConfig.Set(AutoOpenLastFarmKey, autoOpenLastFarm);
        await localUserConfig.Save();
    }

    private void PopulateOrganisations(IEnumerable<string>? organisations, string? selectedOrganisation) {
        // Blank codes are dropped and duplicates removed; ToArray materialises the list before
        // knownUserOrgs may be cleared, which lets ReturnToOrganisationChooser pass knownUserOrgs
        // itself.
        var list = organisations?.Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToArray()
                   ?? Array.Empty<string>();
        // The known list is replaced by a list of two or more farms, or by any list when nothing
        // is known yet. For example, known empty and incoming [A, B] stores [A, B], while a later
        // [A] leaves [A, B] stored.
        if (list.Length > 1 || knownUserOrgs.Count == 0) {
            knownUserOrgs.Clear();
            knownUserOrgs.AddRange(list);
        }

        // If the known list is larger than the incoming one, the known list is shown instead.
        // Passing an empty list therefore leaves the known farms visible, as
        // ReturnToOrganisationChooser relies on. A sign-out clears the known list first, so it
        // shows an empty list.
        if (knownUserOrgs.Count > list.Length) {
            list = knownUserOrgs.ToArray();
        }

        userOrgs.Clear();
        foreach (var organisation in list) {
            userOrgs.Add(organisation);
        }

        // Keeps the requested selection only if it is among the shown farms; with exactly one
        // shown farm and no valid request, that farm is selected, so a single farm needs no click.
        var resolvedSelection = userOrgs.Contains(selectedOrganisation) ? selectedOrganisation : null;
        if (string.IsNullOrWhiteSpace(resolvedSelection) && userOrgs.Count == 1) {
            resolvedSelection = userOrgs[0];
        }

        SelectedOrganisation = resolvedSelection;
        // The collection view wraps userOrgs, so it is refreshed after the list has been rebuilt
        // in place.
        UserOrganisations.Refresh();
        OnPropertyChanged(nameof(ShowOrgChooser));
        OnPropertyChanged(nameof(HasSingleOrganisation));
        OnPropertyChanged(nameof(CanReturnToOrganisationChooser));
        OnPropertyChanged(nameof(ShouldOpenReadyFarmWithoutChooser));
    }

    /// <summary>
    /// Broad refresh after state changes made directly on fields; it re-announces every derived
    /// property and re-queries all four commands.
    /// </summary>
    private void raise() {
        OnPropertyChanged(nameof(ReadySession));
        OnPropertyChanged(nameof(ReadyResult));
        OnPropertyChanged(nameof(SigninSucceeded));
        OnPropertyChanged(nameof(ShowSessionRestoreError));
        OnPropertyChanged(nameof(ShowSignInPanel));
        OnPropertyChanged(nameof(ChosenOrganisation));
        OnPropertyChanged(nameof(SelectedOrganisation));
        OnPropertyChanged(nameof(ShowOrgChooser));
        OnPropertyChanged(nameof(HasSingleOrganisation));
        OnPropertyChanged(nameof(CanReturnToOrganisationChooser));
        OnPropertyChanged(nameof(AutoOpenLastFarm));
        OnPropertyChanged(nameof(ShouldAutoOpenLastFarm));
        OnPropertyChanged(nameof(ShouldOpenReadyFarmWithoutChooser));
        OnPropertyChanged(nameof(Message));
        SigninCommand.RaiseCanExecuteChanged();
        ChooseOrganisationCommand.RaiseCanExecuteChanged();
        RetrySessionRestoreCommand.RaiseCanExecuteChanged();
        ChangeUserCommand.RaiseCanExecuteChanged();
    }
}
