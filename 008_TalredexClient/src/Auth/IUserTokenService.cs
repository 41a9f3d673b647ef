/*
 * Hands out the current access token string, and saves or clears the stored token.
 */
namespace Talredex.Client.Auth;

public interface IUserTokenService
{
    Task LogoutAsync(CancellationToken cancellationToken = default);
    Task SaveTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default);
    Task<string?> GetTokenAsync(CancellationToken cancellationToken = default);
}
