/*
 * Keeps one client token locally. It can save it, read it back (nullable) or remove it.
 */
namespace Talredex.Client.Auth;

public interface ILocalTokenStore
{
    Task SaveTokenAsync(ClientTokenInfo token, CancellationToken cancellationToken = default);
    Task<ClientTokenInfo?> GetTokenAsync(CancellationToken cancellationToken = default);
    Task RemoveTokenAsync(CancellationToken cancellationToken = default);
}
