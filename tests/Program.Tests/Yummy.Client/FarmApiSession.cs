using Azure.Messaging.ServiceBus;
using Talredex.Client.Azure;
using Yummy.App;
using Yummy.Types;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.Central;
using Yummy.Client.DataStore;
using Yummy.Client.EventStore;
using Microsoft.EntityFrameworkCore;

namespace Program.Tests;

/// <summary>
/// The sign-in and farm API stand-ins with YummyWebApiClient signed in as AppComposer joins it, and
/// a migrated local database file for the stores.
/// </summary>
sealed class FarmApiSession : IAsyncDisposable
{
    /// <summary>
    /// A fresh folder per session, holding the user configuration and farm.db, so tests never share
    /// files.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("yummy-001-").FullName;
    /// <summary>
    /// Assigned in StartAsync; until then this is null.
    /// </summary>
    public TalredexStandIns StandIns { get; private set; } = null!;
    public YummyWebApiClient Client { get; private set; } = null!;
    public UserTokenService Tokens { get; private set; } = null!;
    public TestLogger Logger { get; } = new();
    public string DbPath => Path.Combine(folder, "farm.db");
    /// <summary>
    /// Created only by FarmStreamAsync, so it stays null for sessions that never open the stream.
    /// </summary>
    ServiceBusClient? bus;

    public static async Task<FarmApiSession> StartAsync()
    {
        var session = new FarmApiSession();
        session.StandIns = await TalredexStandIns.StartAsync();
        var config = new LocalConfig(session.folder, "userConfig", session.Logger);
        await config.LoadAsync();
        var tokens = session.Tokens = new UserTokenService(config, new Uri(session.StandIns.Issuer, "connect/token"), session.Logger);
        tokens.SetCredentials("grower@farm.test", "berries", rememberPassword: true);
        await tokens.RequestTokenAsync();
        session.Client = new YummyWebApiClient(session.StandIns.ApiBase, session.Logger, new PrePostFailMediator("BERRY1", "grower@farm.test", "office", session.Logger), tokens);
        // Migrating creates the schema that the event store and other stores expect; the using
        // block disposes the context before the session is handed out.
        using (var db = new ClientDataStoreContext(session.DbPath)) await db.Database.MigrateAsync();
        return session;
    }

    /// <summary>
    /// The farm's message stream as FarmAppService composes it: commands posted to the server, events kept
    /// in the local event store and sent by the event syncer over the farm's Service Bus.
    /// </summary>
    public async Task<(IMessageStream Stream, AzureEventStoreSyncer Events)> FarmStreamAsync()
    {
        var connections = await new ConnectionsWebQuery(Client).GetConnectionsAsync("BERRY1");
        bus = new ServiceBusClient(connections.FieldBusSender, new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets });
        var (stream, store) = (new Mediator("BERRY1", "grower@farm.test", "office", Logger), new ClientEventStore(DbPath, Logger));
        var events = new AzureEventStoreSyncer(new AzureServiceBusClientV2(Yummy.Serialisation.Utils.GetSerializer(), bus.CreateSender(connections.FieldAppQueueName), Logger), "2.1.0", store, stream, Logger,
            1, "BERRY1", "grower@farm.test", "office", null!);
        // Connects the stream's consumers to the event store, the syncer and a command client over
        // the signed-in web client.
        ZensaRix.MessageConfig.RegisterMainStreamConsumers(stream, store, events, null!, new CommandWebClient(Client), Logger);
        return (stream, events);
    }

    public async ValueTask DisposeAsync()
    {
        // Null when FarmStreamAsync was never called.
        if (bus is not null) await bus.DisposeAsync();
        await StandIns.DisposeAsync();
        // Pooled SQLite connections can keep farm.db open, which would make the folder delete
        // fail, so the pools are cleared first.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        Directory.Delete(folder, recursive: true);
    }
}
