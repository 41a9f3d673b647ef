/*
 * Runs the sign-in flow as a sequence of states. StartAsync must come first: it loads or creates
 * the device record and the saved preferences, and it restores the user when a token is stored.
 * SignInAsync, ChooseOrganisationAsync and ChooseLocationAsync then move the flow forward. Each
 * step that reaches DetermineNextStateAsync rebuilds the user's organisation list and then returns
 * either a state asking for input or a ready state, registering the device first when the profile
 * says to. The private fields hold the session shared across these calls, and CurrentState mirrors
 * the last state returned through SetState.
 */
using System.Collections.Concurrent;
using System.Linq;
using Talredex.Client.Auth;
using Talredex.Security;
using Microsoft.Extensions.Logging;

namespace Talredex.Client.Login;

public sealed class TalredexLoginCoordinator : ITalredexLoginCoordinator
{
    /// <summary>
    /// Kept for the app name, version and hardware platform used by CreateDevice. The profile is
    /// read once here, so assigning a new options.Profile later has no effect on this instance.
    /// </summary>
    private readonly TalredexLoginOptions options;
    private readonly TalredexClientProfile profile;
    private readonly ITalredexLoginStore store;
    private readonly ITalredexAuthenticator authenticator;
    private readonly ITalredexTokenService tokenService;
    private readonly UserWebQuery currentUserQuery;
    private readonly ApiClient apiClient;
    private readonly ILogger<TalredexLoginCoordinator> logger;

    /// <summary>
    /// Null until StartAsync runs EnsureDeviceAsync. SignInAsync, ChooseOrganisationAsync and
    /// DetermineNextStateAsync treat null as "not started".
    /// </summary>
    private DeviceCoreInfo? deviceCoreInfo;
    private WappUser? currentUser;
    private string? selectedOrganisation;
    private string? selectedLocation;
    /// <summary>
    /// Rebuilt from the current user on every DetermineNextStateAsync, de-duplicated and sorted
    /// case-insensitively. Chosen codes are checked against this list and replaced by its spelling.
    /// </summary>
    private IReadOnlyList<string> accessibleOrganisations = Array.Empty<string>();
    private TalredexLoginPreferences preferences = TalredexLoginPreferences.Empty;

    public TalredexLoginCoordinator(
        TalredexLoginOptions options,
        ITalredexLoginStore store,
        ITalredexAuthenticator authenticator,
        ITalredexTokenService tokenService,
        UserWebQuery currentUserQuery,
        ApiClient apiClient,
        ILogger<TalredexLoginCoordinator> logger)
    {
        this.options = options;
        profile = options.Profile;
        this.store = store;
        this.authenticator = authenticator;
        this.tokenService = tokenService;
        this.currentUserQuery = currentUserQuery;
        this.apiClient = apiClient;
        this.logger = logger;
    }

    /// <summary>
    /// Plain Result.Fail returns leave this unchanged, so it can still show the previous step.
    /// </summary>
    public TalredexLoginState? CurrentState { get; private set; }

    /// <summary>
    /// Clears any previous user and selections so a restart resolves everything again. The stored
    /// preferences stay in place. With no token the user goes straight to sign-in, and the last
    /// username is prefilled only when RememberUsername is set.
    /// </summary>
    public async Task<Result<TalredexLoginState>> StartAsync(string deviceName, CancellationToken cancellationToken = default)
    {
        await EnsureDeviceAsync(deviceName, cancellationToken);
        preferences = await store.GetPreferencesAsync(cancellationToken);
        selectedOrganisation = null;
        selectedLocation = null;
        currentUser = null;
        accessibleOrganisations = Array.Empty<string>();

        var token = await store.GetTokenAsync(cancellationToken);
        if (token is null)
        {
            return SetState(new TalredexSignInRequiredState(
                preferences,
                preferences.RememberUsername ? preferences.LastUsername : null,
                profile.PromptForEmail ? "Please sign in with your email address." : "Please sign in."));
        }

        // A stored token is tested by loading the user. Failures whose message looks like a
        // connectivity problem give a restore-failed state. Any other failure, including a
        // rejected token that TryLoadCurrentUserAsync has already cleared, asks for sign-in with
        // that message.
        var userResult = await TryLoadCurrentUserAsync(cancellationToken);
        if (!userResult.SuccessWithValue)
        {
            if (TalredexConnectivityFailure.IsLikelyConnectivityFailure(userResult.Message))
                return SetState(new TalredexSessionRestoreFailedState(preferences, preferences.RememberUsername ? preferences.LastUsername : null, TalredexConnectivityFailure.BuildStartupMessage(userResult.Message)));
            return SetState(new TalredexSignInRequiredState(preferences, preferences.RememberUsername ? preferences.LastUsername : null, userResult.Message));
        }

        currentUser = userResult.Value!;
        return await DetermineNextStateAsync(cancellationToken);
    }

    /// <summary>
    /// Rejected credentials still return a successful Result, holding a sign-in-required state with
    /// the authenticator's message. Result.Fail is used only when StartAsync has not run.
    /// </summary>
    public async Task<Result<TalredexLoginState>> SignInAsync(string username, string password, bool rememberUsername = true, CancellationToken cancellationToken = default)
    {
        if (deviceCoreInfo is null) return Result.Fail<TalredexLoginState>("Call StartAsync before SignInAsync.");
        try
        {
            var tokenResult = await authenticator.SignInAsync(username, password, cancellationToken);
            if (!tokenResult.SuccessWithValue) return SetState(new TalredexSignInRequiredState(preferences, username, tokenResult.Message));

            // The token is stored before preferences are saved and the user is loaded. If a later
            // step throws, the catch block clears it again.
            await tokenService.StoreTokenAsync(tokenResult.Value!, cancellationToken);
            // Example: ("bob", rememberUsername: false) saves LastUsername = null and
            // RememberUsername = false, which wipes any earlier remembered name.
            preferences = preferences with { LastUsername = rememberUsername ? username : null, RememberUsername = rememberUsername };
            await store.SavePreferencesAsync(preferences, cancellationToken);

            var userResult = await TryLoadCurrentUserAsync(cancellationToken);
            if (!userResult.SuccessWithValue)
            {
                if (TalredexConnectivityFailure.IsLikelyConnectivityFailure(userResult.Message))
                    return SetState(new TalredexSessionRestoreFailedState(preferences, rememberUsername ? username : null, TalredexConnectivityFailure.BuildStartupMessage(userResult.Message)));
                return SetState(new TalredexSignInRequiredState(preferences, rememberUsername ? username : null, userResult.Message));
            }

            currentUser = userResult.Value!;
            // Resets the choices from an earlier session. A saved LastOrganisationCode can still
            // be reused during resolution.
            selectedOrganisation = null;
            selectedLocation = null;
            return await DetermineNextStateAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure resets the session and tries to clear the token, so a
            // half-finished sign-in leaves no stored token behind.
            logger.LogError(ex, "Sign-in flow failed.");
            currentUser = null;
            accessibleOrganisations = Array.Empty<string>();
            selectedOrganisation = null;
            selectedLocation = null;
            await TryClearTokenAsync(cancellationToken);
            return SetState(new TalredexSignInRequiredState(preferences, rememberUsername ? username : null, $"Sign in failed: {ex.Message}"));
        }
    }

    /// <summary>
    /// The code is matched case-insensitively and stored in the list's spelling. For example,
    /// "farm1" against ["FARM1"] selects "FARM1". That value is saved as LastOrganisationCode
    /// before the next state is worked out.
    /// </summary>
    public async Task<Result<TalredexLoginState>> ChooseOrganisationAsync(string organisationCode, CancellationToken cancellationToken = default)
    {
        if (currentUser is null || deviceCoreInfo is null) return Result.Fail<TalredexLoginState>("Sign in before choosing an organisation.");
        if (!accessibleOrganisations.Contains(organisationCode, StringComparer.OrdinalIgnoreCase)) return Result.Fail<TalredexLoginState>($"The signed-in user cannot access organisation '{organisationCode}'.");

        selectedOrganisation = accessibleOrganisations.First(o => string.Equals(o, organisationCode, StringComparison.OrdinalIgnoreCase));
        preferences = preferences with { LastOrganisationCode = selectedOrganisation };
        await store.SavePreferencesAsync(preferences, cancellationToken);
        return await DetermineNextStateAsync(cancellationToken);
    }

    /// <summary>
    /// Any non-blank name is accepted; it is not checked against a list. A missing user is caught
    /// later by DetermineNextStateAsync.
    /// </summary>
    public async Task<Result<TalredexLoginState>> ChooseLocationAsync(string locationName, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(locationName)) return Result.Fail<TalredexLoginState>("Location is required.");
        if (selectedOrganisation is null) return Result.Fail<TalredexLoginState>("Choose an organisation before choosing a location.");

        selectedLocation = locationName;
        preferences = preferences with { LastLocationName = locationName };
        await store.SavePreferencesAsync(preferences, cancellationToken);
        return await DetermineNextStateAsync(cancellationToken);
    }

    /// <summary>
    /// Sets CurrentState directly instead of through SetState. Preferences and the device record
    /// are kept, so the remembered username persists and SignInAsync can follow without another
    /// StartAsync. If ClearTokenAsync throws, the session fields are left as they were.
    /// </summary>
    public async Task<Result> SignOutAsync(CancellationToken cancellationToken = default)
    {
        await tokenService.ClearTokenAsync(cancellationToken);
        currentUser = null;
        accessibleOrganisations = Array.Empty<string>();
        selectedOrganisation = null;
        selectedLocation = null;
        CurrentState = new TalredexSignInRequiredState(preferences, preferences.RememberUsername ? preferences.LastUsername : null, "Signed out.");
        return Result.Succeed("ok");
    }

    /// <summary>
    /// The device ID is created once and then kept. Only the name is updated, and only when it
    /// differs by ordinal comparison, so a change in letter case alone also triggers a save.
    /// </summary>
    private async Task EnsureDeviceAsync(string deviceName, CancellationToken cancellationToken)
    {
        var existing = await store.GetDeviceAsync(cancellationToken);
        if (existing is null)
        {
            deviceCoreInfo = new DeviceCoreInfo(Guid.NewGuid(), deviceName);
            await store.SaveDeviceAsync(deviceCoreInfo, cancellationToken);
            return;
        }

        if (!string.Equals(existing.DeviceName, deviceName, StringComparison.Ordinal))
        {
            deviceCoreInfo = existing with { DeviceName = deviceName };
            await store.SaveDeviceAsync(deviceCoreInfo, cancellationToken);
            return;
        }

        deviceCoreInfo = existing;
    }

    /// <summary>
    /// Turns every exception into a failed Result, including OperationCanceledException, unlike
    /// SignInAsync. LoginRequiredException means the stored token was refused, so it is cleared and
    /// the next StartAsync goes straight to sign-in.
    /// </summary>
    private async Task<Result<WappUser>> TryLoadCurrentUserAsync(CancellationToken cancellationToken)
    {
        try { return await currentUserQuery.GetCurrent(); }
        catch (LoginRequiredException ex)
        {
            logger.LogInformation(ex, "Stored token is no longer usable.");
            await tokenService.ClearTokenAsync(cancellationToken);
            return Result.Fail<WappUser>("Please sign in.");
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to load the current user.");
            return Result.Fail<WappUser>(ex.Message);
        }
    }

    /// <summary>
    /// Best-effort clearing for SignInAsync's catch block. A failure here is only logged, so the
    /// caller sees the original sign-in error.
    /// </summary>
    private async Task TryClearTokenAsync(CancellationToken cancellationToken)
    {
        try { await tokenService.ClearTokenAsync(cancellationToken); }
        catch (OperationCanceledException) { throw; }
        catch (Exception ex) { logger.LogWarning(ex, "Failed to clear token after sign-in failure."); }
    }

    /// <summary>
    /// Example: GetOrgs returning ["b", "A", "a"] gives ["A", "b"]; "a" is dropped as a
    /// case-insensitive duplicate of "A". An empty list is a plain failure that leaves CurrentState
    /// unchanged. Dashboard mode skips both selection steps.
    /// </summary>
    private async Task<Result<TalredexLoginState>> DetermineNextStateAsync(CancellationToken cancellationToken)
    {
        if (currentUser is null || deviceCoreInfo is null) return Result.Fail<TalredexLoginState>("The login session is not ready.");

        accessibleOrganisations = currentUser.GetOrgs().Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(a => a, StringComparer.OrdinalIgnoreCase).ToArray();
        if (accessibleOrganisations.Count == 0) return Result.Fail<TalredexLoginState>("The signed-in user is not associated with any organisations.");

        if (profile.OrganisationMode == TalredexOrganisationMode.MultiOrganisationDashboard)
            return await BuildReadyStateAsync(cancellationToken);

        // The organisation is resolved before the location, because the location state carries
        // selectedOrganisation.
        if (!TryResolveSelectedOrganisation(out var orgState)) return SetState(orgState!);
        if (!TryResolveSelectedLocation(out var locationState)) return SetState(locationState!);
        return await BuildReadyStateAsync(cancellationToken);
    }

    /// <summary>
    /// Resolution order: the current choice, then the saved code if ReuseLastOrganisation is set,
    /// then the only organisation if auto-select is on. Otherwise it returns false with a selection
    /// state prefilled with the saved code, which may not be in the list.
    /// </summary>
    private bool TryResolveSelectedOrganisation(out TalredexLoginState? state)
    {
        state = null;

        if (!string.IsNullOrWhiteSpace(selectedOrganisation) && accessibleOrganisations.Contains(selectedOrganisation, StringComparer.OrdinalIgnoreCase))
        {
            selectedOrganisation = accessibleOrganisations.First(o => string.Equals(o, selectedOrganisation, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        if (profile.ReuseLastOrganisation && !string.IsNullOrWhiteSpace(preferences.LastOrganisationCode) && accessibleOrganisations.Contains(preferences.LastOrganisationCode, StringComparer.OrdinalIgnoreCase))
        {
            selectedOrganisation = accessibleOrganisations.First(o => string.Equals(o, preferences.LastOrganisationCode, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        if (profile.AutoSelectSingleOrganisation && accessibleOrganisations.Count == 1)
        {
            selectedOrganisation = accessibleOrganisations[0];
            return true;
        }

        var device = CreateDevice(currentUser!);
        state = new TalredexOrganisationSelectionState(preferences, TalredexSessionUser.From(currentUser!), device, accessibleOrganisations, preferences.LastOrganisationCode);
        return false;
    }

    /// <summary>
    /// Resolution order: current choice, last saved location, profile default, then none if the
    /// location is optional; only a required location with nothing found asks the user, and
    /// AskEveryStartup asks whenever nothing was chosen in this run.
    /// </summary>
    private bool TryResolveSelectedLocation(out TalredexLoginState? state)
    {
        state = null;
        // In this mode any chosen location is dropped, even one set through ChooseLocationAsync.
        if (profile.LocationMode == TalredexLocationMode.None)
        {
            selectedLocation = null;
            return true;
        }

        if (!string.IsNullOrWhiteSpace(selectedLocation)) return true;
        // Asked on every start: the last location and the default only prefill the question.
        if (profile.LocationMode == TalredexLocationMode.AskEveryStartup)
        {
            // Example: with ReuseLastLocation false and DefaultLocation "Shed", the prefill is
            // "Shed". With it true but no saved name, the prefill also falls back to "Shed".
            state = new TalredexLocationSelectionState(preferences, TalredexSessionUser.From(currentUser!), CreateDevice(currentUser!), selectedOrganisation!, (profile.ReuseLastLocation ? preferences.LastLocationName : null) ?? profile.DefaultLocation);
            return false;
        }

        if (profile.ReuseLastLocation && !string.IsNullOrWhiteSpace(preferences.LastLocationName)) { selectedLocation = preferences.LastLocationName; return true; }
        if (!string.IsNullOrWhiteSpace(profile.DefaultLocation)) { selectedLocation = profile.DefaultLocation; return true; }
        // An optional location with nothing found still reaches the ready state, with a null
        // location.
        if (profile.LocationMode == TalredexLocationMode.Optional) { selectedLocation = null; return true; }

        // Reached by any other mode with no location found. The user is asked, with only the saved
        // name as the prefill and not the default.
        state = new TalredexLocationSelectionState(preferences, TalredexSessionUser.From(currentUser!), CreateDevice(currentUser!), selectedOrganisation!, preferences.LastLocationName);
        return false;
    }

    /// <summary>
    /// The scope is a single organisation when one is chosen, otherwise all accessible
    /// organisations. Registration gets a new Guid as its first argument on each call, so every
    /// ready transition posts a separate registration.
    /// </summary>
    private async Task<Result<TalredexLoginState>> BuildReadyStateAsync(CancellationToken cancellationToken)
    {
        var device = CreateDevice(currentUser!);
        var attemptedRegistration = false;
        var scope = selectedOrganisation is not null ? (TalredexAccessScope)new TalredexAccessScope.SingleOrganisation(selectedOrganisation) : new TalredexAccessScope.MultiOrganisation(accessibleOrganisations);
        if (profile.RegisterDeviceWhenOrganisationSelected && selectedOrganisation is not null)
        {
            var result = await Commander.PostStatic(new RegisterDevice(Guid.NewGuid(), device.DeviceId, device.DeviceName, device.AppName, device.AppVersion, device.HardwarePlatform, device.Username, selectedLocation, device.IpAddress), apiClient, selectedOrganisation, device.DeviceId);
            attemptedRegistration = true;
            // A failed registration returns a failure without changing CurrentState, unless the
            // profile lets the session continue offline when the server could not be reached.
            if (!result.Success && !(profile.SupportsOfflineContinue && TalredexConnectivityFailure.IsLikelyConnectivityFailure(result.Message))) return Result.Fail<TalredexLoginState>("Device registration failed: " + result.Message);
        }

        // LastLocationName is overwritten even with null. Example: Optional mode,
        // ReuseLastLocation false, saved "North", no default: the location resolves to null and
        // "North" is erased.
        if (selectedOrganisation is not null)
        {
            preferences = preferences with { LastOrganisationCode = selectedOrganisation, LastLocationName = selectedLocation };
            await store.SavePreferencesAsync(preferences, cancellationToken);
        }

        // attemptedRegistration is also true when registration failed but the session was allowed
        // to continue offline.
        var readySession = new TalredexReadySession(currentUser!, device, scope, selectedLocation, attemptedRegistration, profile);
        return SetState(new TalredexReadyState(preferences, readySession));
    }

    /// <summary>
    /// Validate only checks that AppVersion is not blank, so its format is first tested when it is
    /// parsed here.
    /// </summary>
    private Device CreateDevice(WappUser user) => deviceCoreInfo!.CreateDevice(user.Username, options.AppName, SemVersion.Parse(options.AppVersion), options.HardwarePlatform);

    /// <summary>
    /// Every state, including sign-in-required and selection states, comes back as a successful
    /// Result, and callers branch on the state type. Result.Fail means the request itself was
    /// refused.
    /// </summary>
    private Result<TalredexLoginState> SetState(TalredexLoginState state)
    {
        CurrentState = state;
        return Result.Succeed(state, "ok");
    }
}
