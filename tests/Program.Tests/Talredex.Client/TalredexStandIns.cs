/*
 * Hosts the SignInServer and FarmApi apps in process and builds client service providers wired to
 * them. StartAsync has to run first. It starts both apps on ports chosen by the OS and records
 * their bound addresses in Issuer and ApiBase, which Client reads when it sets the login options.
 * Every provider made by Client shares one temporary storage folder, and ReadyAsync takes one of
 * them through sign-in to a ready session. DisposeAsync shuts both apps down and then deletes that
 * folder.
 */
using FarmApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using SignInServer;
using Talredex.Client.Login;

namespace Program.Tests;

/// <summary>
/// Starts the SignInServer and FarmApi stand-ins on free 127.0.0.1 ports and builds the client
/// through AddTalredexLogin, pointed at them by the login options and storing in a temp folder.
/// </summary>
sealed class TalredexStandIns : IAsyncDisposable
{
    readonly WebApplication signIn;
    readonly WebApplication farmApi;
    /// <summary>
    /// Created when the instance is built, so each instance has its own folder.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("talredex-client-").FullName;

    TalredexStandIns(WebApplication signIn, WebApplication farmApi)
    {
        this.signIn = signIn;
        this.farmApi = farmApi;
    }

    public FarmApiState Api => farmApi.Services.GetRequiredService<FarmApiState>();

    public Uri Issuer { get; private set; } = null!;

    public Uri ApiBase { get; private set; } = null!;

    /// <summary>
    /// Port 0 lets the OS pick a free port. The token lifetime reaches the sign-in host as a
    /// command-line setting.
    /// </summary>
    public static async Task<TalredexStandIns> StartAsync(int tokenLifetimeSeconds = 3600)
    {
        var standIns = new TalredexStandIns(
            SignInServerHost.Create(["--urls", "http://127.0.0.1:0", "--AccessTokenLifetimeSeconds", tokenLifetimeSeconds.ToString()]),
            FarmApiHost.Create(["--urls", "http://127.0.0.1:0"]));
        // Issuer and ApiBase stay null until these awaits finish, so Client must not be called
        // before StartAsync returns.
        standIns.Issuer = await StartAsync(standIns.signIn);
        standIns.ApiBase = await StartAsync(standIns.farmApi);
        return standIns;
    }

    public Task StopApiAsync() => farmApi.StopAsync();

    /// <summary>
    /// Each call builds a new provider, which the caller owns and must dispose. A null profile
    /// keeps whatever default AddTalredexLogin set.
    /// </summary>
    public ServiceProvider Client(TalredexClientProfile? profile = null) =>
        new ServiceCollection()
            .AddLogging()
            .AddTalredexLogin(options =>
            {
                options.AuthIssuer = Issuer;
                options.ApiBaseUri = ApiBase;
                options.LocalStorageFolder = folder;
                options.Profile = profile ?? options.Profile;
            })
            .BuildServiceProvider();

    /// <summary>
    /// Signs the single-organisation picker in through the coordinator, up to the ready session.
    /// </summary>
    public async Task<(ServiceProvider Client, TalredexReadySession Session)> ReadyAsync()
    {
        var client = Client();
        var coordinator = client.GetRequiredService<ITalredexLoginCoordinator>();
        await coordinator.StartAsync("bench-pc");
        var state = await coordinator.SignInAsync("picker@farm.test", "punnets");
        // The cast throws if sign-in ends in any state other than ready, which fails the calling
        // test.
        return (client, ((TalredexReadyState)state.Value).Session);
    }

    static async Task<Uri> StartAsync(WebApplication app)
    {
        await app.StartAsync();
        // With port 0 the address is known only after start, and the first one listed is used.
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        // The trailing slash makes relative paths resolve beneath the base instead of replacing
        // its last segment.
        return new Uri(address.TrimEnd('/') + "/");
    }

    public async ValueTask DisposeAsync()
    {
        await signIn.DisposeAsync();
        await farmApi.DisposeAsync();
        // Runs after both apps are disposed; recursive also removes anything the clients stored
        // there.
        Directory.Delete(folder, recursive: true);
    }
}
