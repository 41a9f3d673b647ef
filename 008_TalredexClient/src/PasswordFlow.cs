/*
 * Gets OAuth tokens from the auth server for the current run mode through the OpenIddict client,
 * first with a username and password and later with a refresh token, which is how it serves as an
 * ITokenRefresher. Both calls request the same scope list and keep the latest returned principal,
 * which Principal exposes. Success is judged on the token response and packed into a
 * ClientTokenInfo. Otherwise the server's error code and description become the failure message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Talredex.Central;
using Talredex.Client.Auth;
using OpenIddict.Client;
using static OpenIddict.Abstractions.OpenIddictConstants;
using static OpenIddict.Client.OpenIddictClientModels;

namespace Talredex.Client;

public class PasswordFlow : ITokenRefresher
{
    private readonly OpenIddictClientService clientService;

    private ClaimsPrincipal? principal;

    /// <summary>
    /// The fixed client scopes plus the API scopes passed in. offline_access is the standard scope
    /// that asks for the refresh token RefreshTokensAsync needs.
    /// </summary>
    private List<string> scopes;

    public readonly string Issuer;

    public PasswordFlow(OpenIddictClientService clientService, string [] api_scopes)
    {
        this.clientService = clientService;
        // The issuer is resolved from the global run mode at construction, so a later run-mode
        // change does not affect this instance.
        Issuer = AppUrls.GetAuthServer(RunModeApi.RunMode);

        List<string> client_scopes = new () 
        { 
            Scopes.OfflineAccess,
            Scopes.Email,
            Scopes.Profile, 
            Scopes.Roles};

        scopes = [.. client_scopes.Concat(api_scopes)];
    }
    
    public ClaimsPrincipal? Principal => principal;

    public async Task<Result<ClientTokenInfo>> Login(string username, string password)
    {
        PasswordAuthenticationRequest request = new()
        {
            Issuer = new Uri(Issuer, UriKind.Absolute),
            Scopes = scopes,
            Username = username,
            Password = password
        };

        PasswordAuthenticationResult response = await clientService.AuthenticateWithPasswordAsync(request);

        // Principal is replaced by whatever this response carries before success is checked, so it
        // changes even on a failed login.
        principal = response.Principal;

        if (response.TokenResponse.Error == null && response.TokenResponse.AccessToken != null)
        {
            return Result.Succeed(
                new ClientTokenInfo(response.TokenResponse.AccessToken, response.TokenResponse.RefreshToken, response.AccessTokenExpirationDate!.Value)
                , "ok");
        }

        // When there is no error code and also no access token, the message is just a space
        // followed by the description.
        return Result.Fail<ClientTokenInfo>(response.TokenResponse.Error + " " + response.TokenResponse.ErrorDescription);
    }

    /// <summary>
    /// Requests the same issuer and scopes as Login.
    /// </summary>
    public async Task<Result<ClientTokenInfo>> RefreshTokensAsync(string token)
    {
        RefreshTokenAuthenticationRequest request = new()
        {
            Issuer = new Uri(Issuer, UriKind.Absolute),
            Scopes = scopes,
            RefreshToken = token
        };

        RefreshTokenAuthenticationResult response = await clientService.AuthenticateWithRefreshTokenAsync(request);

        principal = response.Principal;

        if (response.TokenResponse.Error == null && response.TokenResponse.AccessToken != null)
        {
            return Result.Succeed(
                new ClientTokenInfo(response.TokenResponse.AccessToken, response.TokenResponse.RefreshToken, response.AccessTokenExpirationDate!.Value)
                , "ok");
        }

        return Result.Fail<ClientTokenInfo>(response.TokenResponse.Error + " " + response.TokenResponse.ErrorDescription);
    }
}
