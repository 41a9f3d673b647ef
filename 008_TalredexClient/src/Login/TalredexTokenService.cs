/*
 * Hands out access tokens from the login store. It refreshes them through the authenticator when
 * they are within two minutes of expiry, or when a caller forces a refresh. Refreshes run one at a
 * time under a semaphore. The store is re-read inside the lock, so callers that waited reuse a
 * token another caller has just saved. The adapter class exposes this service through
 * IUserTokenService.
 */
using Talredex.Client.Auth;

namespace Talredex.Client.Login;

public sealed class TalredexTokenService : ITalredexTokenService
{
	/// <summary>
	/// Example: a token that expires at 12:00:00 is refreshed from 11:58:00 on.
	/// </summary>
	private static readonly TimeSpan RefreshBuffer = TimeSpan.FromMinutes(2);
	private readonly ITalredexLoginStore store;
	private readonly ITalredexAuthenticator authenticator;
	private readonly SemaphoreSlim refreshLock = new(1, 1);

	public TalredexTokenService(ITalredexLoginStore store, ITalredexAuthenticator authenticator)
	{
		this.store = store;
		this.authenticator = authenticator;
	}

	public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
	{
		ClientTokenInfo? token = await store.GetTokenAsync(cancellationToken);
		if (token is null)
			throw new LoginRequiredException("No saved token.");

		// Fast path that skips the lock; only tokens near expiry go through the locked refresh.
		if (!ShouldRefresh(token))
			return token.AccessToken;

		return await RefreshAccessTokenAsync(forceRefresh: false, cancellationToken);
	}

	public Task<string> RefreshAccessTokenAsync(CancellationToken cancellationToken = default) =>
		RefreshAccessTokenAsync(forceRefresh: true, cancellationToken);

	public Task StoreTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default) =>
		store.SaveTokenAsync(token, cancellationToken);

	public Task ClearTokenAsync(CancellationToken cancellationToken = default) =>
		store.ClearTokenAsync(cancellationToken);

	private async Task<string> RefreshAccessTokenAsync(bool forceRefresh, CancellationToken cancellationToken)
	{
		await refreshLock.WaitAsync(cancellationToken);
		try
		{
			ClientTokenInfo? token = await store.GetTokenAsync(cancellationToken);
			if (token is null)
				throw new LoginRequiredException("No saved token.");

			if (!forceRefresh && !ShouldRefresh(token))
				return token.AccessToken;

			// Sign-in stores an empty refresh token when none was issued. Such a token cannot be
			// renewed, so it is cleared and a new login is required.
			if (string.IsNullOrWhiteSpace(token.RefreshToken))
			{
				await store.ClearTokenAsync(cancellationToken);
				throw new LoginRequiredException("Token expired and no refresh token is available.");
			}

			Result<ClientTokenInfo> refresh = await authenticator.RefreshAsync(token.RefreshToken, cancellationToken);
			if (!refresh.SuccessWithValue)
			{
				// A connectivity failure leaves the saved token in place and reports a restore
				// error. Any other refresh failure clears the token and requires a new login.
				if (TalredexConnectivityFailure.IsLikelyConnectivityFailure(refresh.Message))
					throw new TalredexSessionRestoreException(TalredexConnectivityFailure.BuildStartupMessage(refresh.Message));

				await store.ClearTokenAsync(cancellationToken);
				throw new LoginRequiredException(refresh.Message);
			}

			await store.SaveTokenAsync(refresh.Value, cancellationToken);
			return refresh.Value.AccessToken;
		}
		finally
		{
			refreshLock.Release();
		}
	}

	private static bool ShouldRefresh(ClientTokenInfo token) =>
		DateTimeOffset.UtcNow >= token.ExpiresAt - RefreshBuffer;
}

public sealed class TalredexUserTokenServiceAdapter : IUserTokenService
{
	private readonly ITalredexTokenService tokenService;

	public TalredexUserTokenServiceAdapter(ITalredexTokenService tokenService)
	{
		this.tokenService = tokenService;
	}

	public Task<string> GetTokenAsync(CancellationToken cancellationToken = default) =>
		tokenService.GetAccessTokenAsync(cancellationToken);

	/// <summary>
	/// Logout maps to clearing the stored token.
	/// </summary>
	public Task LogoutAsync(CancellationToken cancellationToken = default) =>
		tokenService.ClearTokenAsync(cancellationToken);

	public Task SaveTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default) =>
		tokenService.StoreTokenAsync(token, cancellationToken);
}
