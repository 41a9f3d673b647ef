/*
 * Serves access tokens from the local store and refreshes them when they have expired. An expired
 * token that has a refresh token is exchanged through the refresher, and the new token is saved. A
 * missing token, a missing refresh token or a failed refresh clears the store and throws
 * `LoginRequiredException`. Logout and save pass straight through to the store.
 */
namespace Talredex.Client.Auth;

public class RegularTokenService : IUserTokenService
{
    private readonly ILocalTokenStore _tokenStore;
    private readonly ITokenRefresher loginService;

    public RegularTokenService(
        ILocalTokenStore tokenStore,
        ITokenRefresher loginService)
    {
        _tokenStore = tokenStore ?? throw new ArgumentNullException(nameof(tokenStore));
        this.loginService = loginService ?? throw new ArgumentNullException(nameof(loginService));
    }

    public async Task<string> GetTokenAsync(
        CancellationToken cancellationToken = default)
    {
        var token = await _tokenStore.GetTokenAsync();

        if (token == null)
        {
            throw new LoginRequiredException("we need a token");
        }

        // A token that has not expired is returned as it is, without contacting the refresher.
        if (token.IsExpired)
        {
            if (!string.IsNullOrEmpty(token?.RefreshToken))
            {
                var refreshed = await loginService.RefreshTokensAsync(token.RefreshToken);
                if (refreshed.Success)
                {
                    token = refreshed.Value;
                    // Storing the refreshed token means the next call finds an unexpired token and
                    // skips the refresh.
                    await _tokenStore.SaveTokenAsync(token);
                }
                else
                {
                    // The stored token is removed before throwing, so later calls fail at the null
                    // check instead of retrying the same failed refresh.
                    await _tokenStore.RemoveTokenAsync();
                    throw new LoginRequiredException("Failed to refresh token.");
                }
            }
            else
            {
                await _tokenStore.RemoveTokenAsync();
                throw new LoginRequiredException("token expired, no refresh");
            }
        }

        return token.AccessToken;
    }
    
    public async Task LogoutAsync(CancellationToken cancellationToken = default)
    {
        await _tokenStore.RemoveTokenAsync();
    }
    
    public Task SaveTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default)
        => _tokenStore.SaveTokenAsync(token);
}
