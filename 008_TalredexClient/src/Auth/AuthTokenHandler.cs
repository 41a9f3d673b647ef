/*
 * Adds a bearer token to each outgoing HTTP request. It asks the token service for the current
 * token, then passes the request on to the next handler.
 */
using System.Net.Http.Headers;

namespace Talredex.Client.Auth;

public class AuthTokenHandler : DelegatingHandler
{
    private readonly IUserTokenService _tokenService;

    public AuthTokenHandler(IUserTokenService tokenService)
    {
        _tokenService = tokenService;
    }

    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // If the token service throws, for example `LoginRequiredException`, the exception
        // propagates and the request is never sent.
        var tokenInfo = await _tokenService.GetTokenAsync(cancellationToken);

        // A null, empty or whitespace token skips the assignment, so any existing Authorization
        // header is left as it was.
        if (!string.IsNullOrWhiteSpace(tokenInfo))
        {
            request.Headers.Authorization =
                new AuthenticationHeaderValue("Bearer", tokenInfo);
        }

        return await base.SendAsync(request, cancellationToken);
    }
}
