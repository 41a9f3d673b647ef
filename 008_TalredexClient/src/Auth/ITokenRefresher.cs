/*
 * Exchanges a refresh token for a new token set, reporting failure as a `Result`.
 */
namespace Talredex.Client.Auth;

public interface ITokenRefresher
{
    Task<Result<ClientTokenInfo>> RefreshTokensAsync(string token);
}
