/*
 * Adapts a login token service to the API token provider interface. It passes access-token and
 * refresh requests, with their cancellation tokens, straight through and returns the service's
 * tasks unchanged.
 */
using Talredex.Client.Login;

namespace Yummy.Client.App
{
    public sealed class TalredexYummyApiTokenProvider : IYummyApiTokenProvider
    {
        readonly ITalredexTokenService tokenService;

        public TalredexYummyApiTokenProvider(ITalredexTokenService tokenService)
        {
            this.tokenService = tokenService;
        }

        public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            return tokenService.GetAccessTokenAsync(cancellationToken);
        }

        public Task<string> RefreshAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            return tokenService.RefreshAccessTokenAsync(cancellationToken);
        }
    }
}
