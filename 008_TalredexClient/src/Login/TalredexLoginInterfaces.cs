/*
 * Declares the contracts for a staged login and for token handling. The coordinator offers steps
 * to start with a device name, sign in, choose an organisation, choose a location and sign out.
 * Each step except sign-out returns a `Result` that carries the resulting `TalredexLoginState`. An
 * authenticator gets and refreshes token sets. Token services and a login store keep the device,
 * preferences and token, and a factory turns a ready session into a `Commander`.
 */
using Talredex.Client.Auth;

namespace Talredex.Client.Login;

public interface ITalredexLoginCoordinator
{
    TalredexLoginState CurrentState { get; }

    Task<Result<TalredexLoginState>> StartAsync(
        string deviceName,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// `rememberUsername` defaults to true, so callers that leave it out still ask for the username
    /// to be kept.
    /// </summary>
    Task<Result<TalredexLoginState>> SignInAsync(
        string username,
        string password,
        bool rememberUsername = true,
        CancellationToken cancellationToken = default);

    Task<Result<TalredexLoginState>> ChooseOrganisationAsync(
        string organisationCode,
        CancellationToken cancellationToken = default);

    Task<Result<TalredexLoginState>> ChooseLocationAsync(
        string locationName,
        CancellationToken cancellationToken = default);

    Task<Result> SignOutAsync(
        CancellationToken cancellationToken = default);
}

public interface ITalredexAuthenticator
{
    /// <summary>
    /// Sign-in and refresh both return the full `ClientTokenInfo`, so the refresh token and expiry
    /// arrive along with the access token.
    /// </summary>
    Task<Result<ClientTokenInfo>> SignInAsync(
        string username,
        string password,
        CancellationToken cancellationToken = default);

    Task<Result<ClientTokenInfo>> RefreshAsync(
        string refreshToken,
        CancellationToken cancellationToken = default);
}

public interface ITalredexTokenService
{
    Task<string?> GetAccessTokenAsync(
        CancellationToken cancellationToken = default);

    Task<string?> RefreshAccessTokenAsync(
        CancellationToken cancellationToken = default);

    Task StoreTokenAsync(
        ClientTokenInfo token,
        CancellationToken cancellationToken = default);

    Task ClearTokenAsync(
        CancellationToken cancellationToken = default);
}

/// <summary>
/// Each getter returns a nullable value, so each of the device, preferences and token may be
/// absent.
/// </summary>
public interface ITalredexLoginStore
{
    Task<DeviceCoreInfo?> GetDeviceAsync(CancellationToken cancellationToken = default);
    Task SaveDeviceAsync(DeviceCoreInfo device, CancellationToken cancellationToken = default);

    Task<TalredexLoginPreferences?> GetPreferencesAsync(CancellationToken cancellationToken = default);
    Task SavePreferencesAsync(TalredexLoginPreferences preferences, CancellationToken cancellationToken = default);

    Task<ClientTokenInfo?> GetTokenAsync(CancellationToken cancellationToken = default);
    Task SaveTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default);
    Task ClearTokenAsync(CancellationToken cancellationToken = default);
}

/// <summary>
/// Creates a Commander from an already-established session.
/// </summary>
public interface ITalredexCommanderFactory
{
    Commander Create(TalredexReadySession session);
}

/// <summary>
/// A narrower contract than `ITalredexTokenService`; it exposes only the read of the access token.
/// </summary>
public interface ITalredexAccessTokenProvider
{
    Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default);
}
