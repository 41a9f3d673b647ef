/*
 * Tests the sign-in paths that produce bearer tokens and checks each token by calling the farm API
 * with it. UserTokenService runs the password grant against the issuer's "connect/token" endpoint
 * and keeps its token and credentials in a LocalConfig file; AppHelper.PersistLoginInput writes
 * the same file under remember-me; TalredexYummyApiTokenProvider hands on the tokens an
 * ITalredexTokenService issues and refreshes. Every test that touches a config file gets its own
 * temporary folder and deletes it in a finally block, so nothing kept by one test is read by
 * another.
 */
using System.Net;
using System.Net.Http.Headers;
using Microsoft.Extensions.DependencyInjection;
using Talredex.Client.Login;
using Xunit;
using Yummy.Client;
using Yummy.Client.App;

namespace Program.Tests;

/// <summary>
/// Sign-in as AppComposer does it: the password grant of UserTokenService against the sign-in
/// stand-in, and the 008 token service behind TalredexYummyApiTokenProvider; the farm API stand-in
/// takes the tokens either gives.
/// </summary>
public class SignInTests
{
    /// <summary>
    /// Reads only the status code of GET "user" sent with the token as a bearer header, so each
    /// test can assert OK as proof that the API accepts that token.
    /// </summary>
    static async Task<HttpStatusCode> UserStatus(TalredexStandIns standIns, string token)
    {
        using var http = new HttpClient { BaseAddress = standIns.ApiBase };
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return (await http.GetAsync("user")).StatusCode;
    }

    /// <summary>
    /// Loads the "userConfig" file before returning it, so a second call on the same folder sees
    /// whatever an earlier service or PersistLoginInput saved there.
    /// </summary>
    static async Task<LocalConfig> Config(string folder, TestLogger logger)
    {
        var config = new LocalConfig(folder, "userConfig", logger);
        await config.LoadAsync();
        return config;
    }

    [Fact]
    public async Task UserTokenServiceSignsInAndKeepsTheTokenInUserConfig()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        // A fresh subfolder keeps this test's saved token away from the other tests; the finally
        // block removes it even when an assertion fails.
        var folder = Directory.CreateTempSubdirectory("yummy-signin-").FullName;
        try
        {
            var logger = new TestLogger();
            var tokenUri = new Uri(standIns.Issuer, "connect/token");
            var service = new UserTokenService(await Config(folder, logger), tokenUri, logger);
            // Passing rememberPassword as true is what lets the second service read the password
            // back further down.
            service.SetCredentials("grower@farm.test", "berries", rememberPassword: true);

            Assert.True((await service.RequestTokenAsync()).Success);
            Assert.Equal(ApiStatusCode.Good, service.ApiStatus);
            var token = await service.GetAccessTokenAsync();
            Assert.Equal(HttpStatusCode.OK, await UserStatus(standIns, token));

            // A second service on the same userConfig file reads the kept token and credentials.
            var again = new UserTokenService(await Config(folder, logger), tokenUri, logger);
            // The second service never requests a token itself, so an equal token can only have
            // come from the userConfig file the first service wrote.
            Assert.Equal(token, await again.GetAccessTokenAsync());
            Assert.Equal(("grower@farm.test", "berries"), again.GetSavedCredentials());
        }
        finally
        {
            Directory.Delete(folder, recursive: true);
        }
    }

    [Fact]
    public async Task RememberMeKeepsTheUserAndTokenButNotThePassword()
    {
        var folder = Directory.CreateTempSubdirectory("yummy-signin-").FullName;
        try
        {
            var logger = new TestLogger();
            var user = new Yummy.Central.YummyUser(1, "grower@farm.test", "Grower", "grower@farm.test", [], [], []);
            // As the shell saves the sign-in input when the farm opens.
            Assert.True(await ZensaRix.App.AppHelper.PersistLoginInput(await Config(folder, logger), user, rememberMe: true, "the-token", "berries"));

            // Loading the file again checks what was actually written: "berries" was passed in,
            // but with rememberMe only the user name and token are expected to be kept.
            var again = await Config(folder, logger);
            Assert.Equal(("grower@farm.test", "the-token"), (again.Get("username"), again.Get("token")));
            Assert.Null(again.Get("password"));
        }
        finally
        {
            Directory.Delete(folder, recursive: true);
        }
    }

    [Fact]
    public async Task WrongPasswordFailsWithTheServersReason()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        var folder = Directory.CreateTempSubdirectory("yummy-signin-").FullName;
        try
        {
            var logger = new TestLogger();
            var service = new UserTokenService(await Config(folder, logger), new Uri(standIns.Issuer, "connect/token"), logger);
            service.SetCredentials("grower@farm.test", "nope", rememberPassword: false);

            var result = await service.RequestTokenAsync();
            Assert.False(result.Success);
            Assert.Equal("The user name or password is wrong.", result.Message);
            // A rejected grant sets ApiStatus to ServerError, where the successful sign-in above
            // ends with Good.
            Assert.Equal(ApiStatusCode.ServerError, service.ApiStatus);
        }
        finally
        {
            Directory.Delete(folder, recursive: true);
        }
    }

    [Fact]
    public async Task TalredexProviderHandsOnTheSignedInTokenAndItsRefresh()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        // ReadyAsync returns a service provider that already holds a signed-in token service; the
        // using block disposes it once the test ends.
        var (client, _) = await standIns.ReadyAsync();
        using (client)
        {
            var provider = new TalredexYummyApiTokenProvider(client.GetRequiredService<ITalredexTokenService>());

            var token = await provider.GetAccessTokenAsync();
            Assert.Equal(HttpStatusCode.OK, await UserStatus(standIns, token));
            var refreshed = await provider.RefreshAccessTokenAsync();
            // The refreshed token must differ from the first one and still be accepted by the API.
            Assert.NotEqual(token, refreshed);
            Assert.Equal(HttpStatusCode.OK, await UserStatus(standIns, refreshed));
        }
    }
}
