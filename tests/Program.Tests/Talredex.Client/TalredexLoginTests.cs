using Microsoft.Extensions.DependencyInjection;
using System.Text.Json.Nodes;
using Talredex;
using Talredex.Client;
using Talredex.Client.Auth;
using Talredex.Client.Login;
using Xunit;

namespace Program.Tests;

public class TalredexLoginTests
{
    [Fact]
    public async Task PasswordSignIn_ThenTokenNearExpiry_IsRefreshed()
    {
        // Tokens live 60 s, inside the 2-minute refresh buffer, so the next read refreshes.
        await using var standIns = await TalredexStandIns.StartAsync(tokenLifetimeSeconds: 60);
        using var client = standIns.Client();
        var authenticator = client.GetRequiredService<ITalredexAuthenticator>();
        var tokens = client.GetRequiredService<ITalredexTokenService>();

        var wrong = await authenticator.SignInAsync("picker@farm.test", "nope");
        Assert.False(wrong.Success);
        Assert.Equal("invalid_grant The user name or password is wrong.", wrong.Message);

        var signedIn = await authenticator.SignInAsync("picker@farm.test", "punnets");
        Assert.True(signedIn.SuccessWithValue, signedIn.Message);
        await tokens.StoreTokenAsync(signedIn.Value);

        // The stored token is near expiry, so reading it triggers a refresh; both the access token
        // and the refresh token are replaced in the store.
        var refreshed = await tokens.GetAccessTokenAsync();
        Assert.NotEqual(signedIn.Value.AccessToken, refreshed);
        var stored = await client.GetRequiredService<ITalredexLoginStore>().GetTokenAsync();
        Assert.Equal(refreshed, stored!.AccessToken);
        Assert.NotEqual(signedIn.Value.RefreshToken, stored.RefreshToken);
    }

    [Fact]
    public async Task RejectedRefresh_ClearsTheTokenAndAsksForSignIn()
    {
        await using var standIns = await TalredexStandIns.StartAsync(tokenLifetimeSeconds: 60);
        using var client = standIns.Client();
        var tokens = client.GetRequiredService<ITalredexTokenService>();
        await tokens.StoreTokenAsync(new ClientTokenInfo("stale", "spent-refresh-token", DateTimeOffset.UtcNow.AddSeconds(30)));

        // The rejected refresh throws LoginRequiredException and removes the stored token.
        await Assert.ThrowsAsync<LoginRequiredException>(() => tokens.GetAccessTokenAsync());
        Assert.Null(await client.GetRequiredService<ITalredexLoginStore>().GetTokenAsync());
    }

    [Fact]
    public async Task Coordinator_FromStartToReady_AsksOrganisationAndLocationAndRegistersTheDevice()
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        // The profile Program.cs gives: an organisation is required and the location is asked on
        // every start.
        var profile = new TalredexClientProfile(TalredexOrganisationMode.Required, TalredexLocationMode.AskEveryStartup, promptForEmail: true, supportsOfflineContinue: false, requestLocationContext: true, initializeLocationAutomatically: true, doneAction: "unknown");
        using (var client = standIns.Client(profile))
        {
            var coordinator = client.GetRequiredService<ITalredexLoginCoordinator>();
            // With promptForEmail set, the first state asks for a sign-in by email address.
            var start = await coordinator.StartAsync("bench-pc");
            Assert.Equal("Please sign in with your email address.", Assert.IsType<TalredexSignInRequiredState>(start.Value).Message);

            var signedIn = await coordinator.SignInAsync("grower@farm.test", "berries");
            var organisations = Assert.IsType<TalredexOrganisationSelectionState>(signedIn.Value);
            Assert.Equal(["BERRY1", "HILL2"], organisations.OrganisationCodes);

            // The code is given in lower case and still resolves to BERRY1.
            var chosen = await coordinator.ChooseOrganisationAsync("berry1");
            Assert.Equal("unknown", Assert.IsType<TalredexLocationSelectionState>(chosen.Value).SuggestedLocationName);

            // Choosing a location completes the session and registers the device.
            var ready = Assert.IsType<TalredexReadyState>((await coordinator.ChooseLocationAsync("Packhouse")).Value);
            Assert.Equal("BERRY1", ready.Session.CurrentOrganisationCode);
            Assert.Equal("Packhouse", ready.Session.CurrentLocation);
            Assert.True(ready.Session.DeviceRegistrationAttempted);

            // Registration is the only card posted during the whole flow; it is addressed to the
            // chosen organisation and carries the location in its body.
            var card = Assert.Single(standIns.Api.Posted);
            Assert.Equal("RegisterDevice", (string?)card["messageType"]);
            Assert.Equal("BERRY1", (string?)card["orgCode"]);
            Assert.Equal("Packhouse", (string?)card["body"]!["locationName"]);
            Assert.Equal(ready.Session.Device.DeviceId, (Guid)card["deviceId"]!);
        }

        // The next start restores the session and the organisation, and asks the location again,
        // suggesting the last one.
        using (var client = standIns.Client(profile))
        {
            var restarted = await client.GetRequiredService<ITalredexLoginCoordinator>().StartAsync("bench-pc");
            var location = Assert.IsType<TalredexLocationSelectionState>(restarted.Value);
            Assert.Equal("BERRY1", location.OrganisationCode);
            Assert.Equal("Packhouse", location.SuggestedLocationName);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task DeviceRegistration_WithTheApiUnreachable_ContinuesOfflineOnlyWhenTheProfileAllows(bool supportsOfflineContinue)
    {
        await using var standIns = await TalredexStandIns.StartAsync();
        // Location is optional here, so choosing the organisation is the step that registers the
        // device.
        var profile = new TalredexClientProfile(TalredexOrganisationMode.Required, TalredexLocationMode.Optional, promptForEmail: false, supportsOfflineContinue, requestLocationContext: true, initializeLocationAutomatically: true, doneAction: "unknown");
        using var client = standIns.Client(profile);
        var coordinator = client.GetRequiredService<ITalredexLoginCoordinator>();
        await coordinator.StartAsync("bench-pc");
        Assert.IsType<TalredexOrganisationSelectionState>((await coordinator.SignInAsync("grower@farm.test", "berries")).Value);

        // Stopping the API after sign-in makes device registration fail.
        await standIns.StopApiAsync();
        var chosen = await coordinator.ChooseOrganisationAsync("HILL2");

        // With offline continue allowed, the coordinator still reaches Ready; without it, the
        // result fails with a registration message.
        Assert.Equal(supportsOfflineContinue, chosen.Success);
        if (supportsOfflineContinue)
            Assert.Equal("HILL2", Assert.IsType<TalredexReadyState>(chosen.Value).Session.CurrentOrganisationCode);
        else
            Assert.StartsWith("Device registration failed", chosen.Message);
    }
}
