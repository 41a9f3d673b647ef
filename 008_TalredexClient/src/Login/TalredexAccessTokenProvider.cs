/*
 * Supplies access tokens by passing each request, with its cancellation token, straight to the
 * injected token service.
 */
using System.Threading;

namespace Talredex.Client.Login;

public sealed class TalredexAccessTokenProvider : ITalredexAccessTokenProvider
{
  readonly ITalredexTokenService tokenService;

  public TalredexAccessTokenProvider(ITalredexTokenService tokenService)
  {
    this.tokenService = tokenService;
  }

  public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default) =>
    tokenService.GetAccessTokenAsync(cancellationToken);
}
