/*
 * Gets tokens from the OpenIddict client, using the OAuth password grant to sign in and the
 * refresh-token grant to renew. Each outcome becomes a Result<ClientTokenInfo>. Both requests use
 * the issuer from the options and the same scope list, built once in the constructor. A response
 * counts as success only when it has no error, an access token and an expiration date. Protocol
 * errors and other exceptions become failure results, while cancellation is rethrown to the
 * caller.
 */
using Talredex.Client.Auth;
using Microsoft.Extensions.Logging;
using OpenIddict.Abstractions;
using OpenIddict.Client;
using static OpenIddict.Client.OpenIddictClientModels;

namespace Talredex.Client.Login;

public sealed class PasswordGrantTalredexAuthenticator : ITalredexAuthenticator
{
	private readonly OpenIddictClientService clientService;
	private readonly TalredexLoginOptions options;
	private readonly ILogger<PasswordGrantTalredexAuthenticator> logger;
	private readonly List<string> scopes;

	public PasswordGrantTalredexAuthenticator(
		OpenIddictClientService clientService,
		TalredexLoginOptions options,
		ILogger<PasswordGrantTalredexAuthenticator> logger)
	{
		this.clientService = clientService;
		this.options = options;
		this.logger = logger;
		// Default scopes come first, then the configured ones. Distinct keeps each first
		// occurrence in order, so a configured "email" is sent only once.
		scopes = new[] { "offline_access", "email", "profile", "roles" }
			.Concat(options.Scopes)
			.Distinct(StringComparer.Ordinal)
			.ToList();
	}

	public async Task<Result<ClientTokenInfo>> SignInAsync(string username, string password, CancellationToken cancellationToken = default)
	{
		try
		{
			PasswordAuthenticationRequest request = new()
			{
				Issuer = options.AuthIssuer,
				Scopes = scopes,
				Username = username,
				Password = password,
			};

			PasswordAuthenticationResult result = await clientService.AuthenticateWithPasswordAsync(request);

			if (result.TokenResponse.Error is null
				&& result.TokenResponse.AccessToken is not null
				&& result.AccessTokenExpirationDate.HasValue)
			{
				return Result.Succeed(new ClientTokenInfo(
					result.TokenResponse.AccessToken,
					result.TokenResponse.RefreshToken ?? string.Empty,
					result.AccessTokenExpirationDate.Value), "ok");
			}

			return Result.Fail<ClientTokenInfo>(BuildTokenFailureMessage(result.TokenResponse.Error, result.TokenResponse.ErrorDescription));
		}
		catch (OperationCanceledException)
		{
			// Rethrown so that cancellation reaches the caller instead of being reported as a
			// failed sign-in.
			throw;
		}
		catch (OpenIddictExceptions.ProtocolException ex)
		{
			// The server refused the grant (for example a wrong password): the protocol error and
			// its description are the failure message.
			return Result.Fail<ClientTokenInfo>(BuildTokenFailureMessage(ex.Error, ex.ErrorDescription));
		}
		catch (Exception ex)
		{
			logger.LogError(ex, "Password sign-in failed.");
			return Result.Fail<ClientTokenInfo>($"Sign in failed: {ex.Message}");
		}
	}

	public async Task<Result<ClientTokenInfo>> RefreshAsync(string refreshToken, CancellationToken cancellationToken = default)
	{
		try
		{
			RefreshTokenAuthenticationRequest request = new()
			{
				Issuer = options.AuthIssuer,
				Scopes = scopes,
				RefreshToken = refreshToken,
			};

			RefreshTokenAuthenticationResult result = await clientService.AuthenticateWithRefreshTokenAsync(request);

			if (result.TokenResponse.Error is null
				&& result.TokenResponse.AccessToken is not null
				&& result.AccessTokenExpirationDate.HasValue)
			{
				return Result.Succeed(new ClientTokenInfo(
					result.TokenResponse.AccessToken,
					result.TokenResponse.RefreshToken ?? refreshToken,
					result.AccessTokenExpirationDate.Value), "ok");
			}

			return Result.Fail<ClientTokenInfo>(BuildTokenFailureMessage(result.TokenResponse.Error, result.TokenResponse.ErrorDescription));
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (OpenIddictExceptions.ProtocolException ex)
		{
			return Result.Fail<ClientTokenInfo>(BuildTokenFailureMessage(ex.Error, ex.ErrorDescription));
		}
		catch (Exception ex)
		{
			logger.LogError(ex, "Token refresh failed.");
			return Result.Fail<ClientTokenInfo>($"Token refresh failed: {ex.Message}");
		}
	}

	/// <summary>
	/// Joins error and description with a space, then trims. For example, "invalid_grant" with a
	/// null description gives "invalid_grant", and two nulls give "Authentication failed.".
	/// </summary>
	private static string BuildTokenFailureMessage(string? error, string? description)
	{
		string combined = $"{error} {description}".Trim();
		return string.IsNullOrWhiteSpace(combined) ? "Authentication failed." : combined;
	}
}
