using Microsoft.EntityFrameworkCore;
using Xunit;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Client.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Client.Lists;
using Yummy.Client.Sales;
using Yummy.Client.Sync;
using Yummy.List;
using Yummy.Packing;
using Yummy.Serialisation;
using Yummy.Central;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.Central;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// YummyWebApiClient as AppComposer builds it, signed in through UserTokenService, against the
/// sign-in and farm API stand-ins.
/// </summary>
public class WebClientTests
{
    sealed class Api : IAsyncDisposable
    {
        /// <summary>
        /// Created as soon as the instance exists, with a unique name so parallel tests never share
        /// a config file; DisposeAsync deletes it.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("yummy-web-").FullName;
        public TalredexStandIns StandIns { get; private set; } = null!;
        public LocalConfig Config { get; private set; } = null!;
        public UserTokenService Tokens { get; private set; } = null!;
        public YummyWebApiClient Client { get; private set; } = null!;
        public TestLogger Logger { get; } = new();

        public static async Task<Api> StartAsync()
        {
            var api = new Api();
            api.StandIns = await TalredexStandIns.StartAsync();
            api.Config = new LocalConfig(api.folder, "userConfig", api.Logger);
            await api.Config.LoadAsync();
            api.Tokens = new UserTokenService(api.Config, new Uri(api.StandIns.Issuer, "connect/token"), api.Logger);
            // The tests that request or refresh a token rely on these credentials being held by
            // the token service.
            api.Tokens.SetCredentials("grower@farm.test", "berries", rememberPassword: true);
            api.Client = new YummyWebApiClient(api.StandIns.ApiBase, api.Logger, new PrePostFailMediator("BERRY1", "grower@farm.test", "office", api.Logger), api.Tokens);
            return api;
        }

        /// <summary>
        /// Leaves an expired token of the stand-ins' form in userConfig, as after a long time offline.
        /// </summary>
        public Task ExpireToken() => Tokens.SetToken("Z3Jvd2VyQGZhcm0udGVzdA.1.00");

        public async ValueTask DisposeAsync()
        {
            await StandIns.DisposeAsync();
            Directory.Delete(folder, recursive: true);
        }
    }

    [Fact]
    public async Task ConnectionDiscoveryReadsTheOrganisationsConnections()
    {
        await using var api = await Api.StartAsync();
        // Signs in first, so the call starts with a valid token.
        await api.Tokens.RequestTokenAsync();

        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("BERRY1");

        Assert.Equal(api.StandIns.ApiBase.AbsoluteUri, connections.ApiRoot);
        // The token endpoint is the API base with "connect/token" appended, the same path the
        // token service was built with.
        Assert.Equal(api.StandIns.ApiBase.AbsoluteUri + "connect/token", connections.ApiToken);
        Assert.Null(connections.IbexLicenceV6);
    }

    [Fact]
    public async Task CommandIsPostedAndQueuedCommandIsQueued()
    {
        await using var api = await Api.StartAsync();
        await api.Tokens.RequestTokenAsync();
        var commands = new CommandWebClient(api.Client);
        var record = new CommandRecord { CommandId = Guid.NewGuid(), CommandType = "CloseBalanceCommand", OrgCode = "BERRY1", Username = "grower@farm.test", StationName = "office", Time = DateTimeOffset.Now, Data = "{}" };

        Assert.True((await commands.ExecuteAsync(record)).Success);
        Assert.True((await commands.EnqueueAsync(record)).Success);

        Assert.Contains(record.CommandId.ToString(), Assert.Single(api.StandIns.Api.AppCommands).ToJsonString());
        Assert.Contains("CloseBalanceCommand", Assert.Single(api.StandIns.Api.AppCommandQueue).ToJsonString());
    }

    [Fact]
    public async Task GetRefreshesAnExpiredTokenOnceAndRetries()
    {
        await using var api = await Api.StartAsync();
        // No token is requested here, so the GET can succeed only if the client refreshes the
        // token and tries again.
        await api.ExpireToken();

        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("BERRY1");

        Assert.Equal(api.StandIns.ApiBase.AbsoluteUri, connections.ApiRoot);
        Assert.NotEqual("Z3Jvd2VyQGZhcm0udGVzdA.1.00", api.Tokens.GetToken());
    }

    [Fact]
    public async Task PostAfterA401RefreshesButDoesNotResend()
    {
        await using var api = await Api.StartAsync();
        await api.ExpireToken();
        var record = new CommandRecord { CommandId = Guid.NewGuid(), CommandType = "X", OrgCode = "BERRY1", Data = "{}" };

        // With an expired token the POST gets a 401.
        var result = await new CommandWebClient(api.Client).ExecuteAsync(record);

        Assert.False(result.Success);
        Assert.Equal("Unauthorized. Your session was refreshed; please try again.", result.Message);
        // Nothing was recorded, which shows the client refreshed the token without resending. The
        // caller has to send again itself, as the last assertion does.
        Assert.Empty(api.StandIns.Api.AppCommands);
        Assert.NotEqual("Z3Jvd2VyQGZhcm0udGVzdA.1.00", api.Tokens.GetToken());
        // The next post goes through with the refreshed token.
        Assert.True((await new CommandWebClient(api.Client).ExecuteAsync(record)).Success);
    }

    [Fact]
    public async Task CustomerListIsReadAndAFailedReadGivesNoCustomers()
    {
        await using var api = await Api.StartAsync();
        await api.Tokens.RequestTokenAsync();
        var customers = new CustomerWebQuery(api.Client);

        Assert.Equal(["Fresh Market", "Coast Wholesale"], (await customers.GetAllAsync()).Select(a => a.Name));
        // Once the API is stopped, GetAllAsync gives an empty list rather than throwing.
        await api.StandIns.StopApiAsync();
        Assert.Empty(await customers.GetAllAsync());
    }
}

/// <summary>
/// TMPDIR is process-wide, so this collection runs apart from the others. Otherwise their temp
/// files could land in the folder checked here, or theirs would be redirected.
/// </summary>
[CollectionDefinition(nameof(OwnTempFolder), DisableParallelization = true)]
public class OwnTempFolder;

/// <summary>
/// Downloads with the temp folder pointed at a folder of the test's own, which no other test
/// writes to while it runs.
/// </summary>
[Collection(nameof(OwnTempFolder))]
public class WebClientDownloadTests
{
    [Fact]
    public async Task DownloadLeavesNoTempFileOnceReadOrFailed()
    {
        await using var session = await FarmApiSession.StartAsync();
        var temp = Directory.CreateTempSubdirectory("yummy-download-").FullName;
        // Kept so the finally block can restore it. If it was unset, the null clears the variable
        // again.
        var given = Environment.GetEnvironmentVariable("TMPDIR");
        // On Unix, .NET's Path.GetTempPath reads TMPDIR, so temp files from the downloads land in
        // this folder.
        Environment.SetEnvironmentVariable("TMPDIR", temp);
        try
        {
            var read = await session.Client.GetFromDownload<PalletType>("pallet/types", SerializationMethod.JSON, null!, CancellationToken.None);
            var missing = await session.Client.ProcessFromDownload<PalletType>("no/such/path", SerializationMethod.JSON, _ => Task.CompletedTask, CancellationToken.None);

            // A good read has no "Failed at url" message and the bad path does. In both cases the
            // folder must end up empty.
            Assert.Equal((false, true), (read.Message.StartsWith("Failed at url"), missing.Message.StartsWith("Failed at url")));
            Assert.Empty(Directory.GetFiles(temp));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TMPDIR", given);
            Directory.Delete(temp, recursive: true);
        }
    }
}
