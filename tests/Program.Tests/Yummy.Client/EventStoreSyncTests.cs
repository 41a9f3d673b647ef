using Azure.Messaging.ServiceBus;
using Talredex.Client.Azure;
using Xunit;
using Yummy.Central;
using Yummy.Client.Central;
using Yummy.Client.EventStore;
using Yummy.Employees;
using Yummy.Serialisation;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The event-store job: the station's unsynced events, in the program's local event store, sent through AzureServiceBusClientV2 on a
/// Service Bus client made as FarmAppService makes it from the farm's connections, reach the farm server's namespace in order, are
/// marked synced, and the station is marked as synced.
/// </summary>
public class EventStoreSyncTests
{
    static AzureEventStoreSyncer Syncer(ServiceBusSender sender, ClientEventStore store, TestLogger logger) =>
        new(new AzureServiceBusClientV2(Utils.GetSerializer(), sender, logger), "2.1.0", store, new PrePostFailMediator("BERRY1", "grower@farm.test", "office", logger), logger, 1, "BERRY1", "grower@farm.test", "office", null!);

    [Fact]
    public async Task UnsyncedEventsReachTheFarmServerInOrderAndAFailedSendKeepsThemUnsynced()
    {
        await using var api = await FarmApiSession.StartAsync();
        var events = new[] { new EmployeeActivatedEvent(Guid.NewGuid(), 31), new EmployeeActivatedEvent(Guid.NewGuid(), 32) }
            .Select(e => EventRecord.FromEnvelope(e.Envelop("BERRY1", "grower@farm.test", "office"))).ToArray();
        var store = new ClientEventStore(api.DbPath, api.Logger);
        foreach (var e in events) await store.Save(e);
        var connections = await new ConnectionsWebQuery(api.Client).GetConnectionsAsync("BERRY1");

        // A namespace that does not answer: the send fails and the events stay unsynced.
        var closed = connections.FieldBusSender.Replace(api.StandIns.ApiBase.Authority, "127.0.0.1:9");
        var unreachable = new ServiceBusClient(closed, new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets, RetryOptions = new ServiceBusRetryOptions { MaxRetries = 0 } });
        Assert.False((await Syncer(unreachable.CreateSender(connections.FieldAppQueueName), store, api.Logger).SyncAllNow()).Success);
        Assert.Equal(2, (await store.GetUnsynchronisedEvents()).Count());

        var options = new ServiceBusClientOptions { TransportType = ServiceBusTransportType.AmqpWebSockets };
        await using var bus = new ServiceBusClient(connections.FieldBusSender, options);
        var syncer = Syncer(bus.CreateSender(connections.FieldAppQueueName), store, api.Logger);
        Assert.True((await syncer.SyncAllNow()).Success);

        var received = api.StandIns.Api.BusRecords.ToArray();
        Assert.Equal(events.Select(a => a.EventId.ToString()), received.Where(a => a["eventType"] is not null).Select(a => (string?)a["eventId"]));
        Assert.Equal(("MarkStationAsSyncedCommand", "office"), ((string?)received.Last()["commandType"], (string?)received.Last()["stationName"]));
        Assert.Empty(await store.GetUnsynchronisedEvents());
        Assert.Equal(0, syncer.Unsynced);
    }
}
