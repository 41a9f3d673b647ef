using System.Text;
using ServiceBusQueue;
using Talredex.Client.Azure;
using Microsoft.EntityFrameworkCore;
using Xunit;
using Yummy.Client.DataStore;
using Yummy.Central;
using Yummy.Client.EventStore;
using Yummy.Employees;
using Yummy.Serialisation;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The event-store job: the station's unsynced events, in the program's local event store, sent through AzureServiceBusClientV2 to the
/// field app queue (the Service Bus stand-in), marked synced, and the station marked as synced.
/// </summary>
public class EventStoreSyncTests
{
    [Fact]
    public async Task UnsyncedEventsGoToTheQueueInOrderAndAFailedSendKeepsThemUnsynced()
    {
        var logger = new TestLogger();
        var events = new[] { new EmployeeActivatedEvent(Guid.NewGuid(), 31), new EmployeeActivatedEvent(Guid.NewGuid(), 32) }
            .Select(e => EventRecord.FromEnvelope(e.Envelop("BERRY1", "grower@farm.test", "office"))).ToArray();
        var dbPath = Path.Combine(Path.GetTempPath(), $"yummy-events-{Guid.NewGuid():N}.db");
        using (var db = new ClientDataStoreContext(dbPath)) await db.Database.MigrateAsync();
        var store = new ClientEventStore(dbPath, logger);
        foreach (var e in events) await store.Save(e);
        var bus = new ServiceBusQueueStandIn();
        var client = new AzureServiceBusClientV2(Utils.GetSerializer(), bus.CreateSender("fieldapp"), logger);
        var syncer = new AzureEventStoreSyncer(client, "2.1.0", store, new PrePostFailMediator("BERRY1", "grower@farm.test", "office", logger), logger, 1, "BERRY1", "grower@farm.test", "office", null!);

        bus.Refuse("fieldapp");
        Assert.False((await syncer.SyncAllNow()).Success);
        Assert.Equal(2, (await store.GetUnsynchronisedEvents()).Count());

        bus.Refuse("fieldapp", false);
        Assert.True((await syncer.SyncAllNow()).Success);

        var sent = bus.Messages("fieldapp");
        Assert.Equal(events.Select(a => a.EventId.ToString()), sent.Where(a => a.Subject == "EventRecord").Select(a => a.MessageId));
        Assert.Empty(await store.GetUnsynchronisedEvents());
        Assert.Equal(0, syncer.Unsynced);
        var marked = Utils.GetSerializer().Deserialize<CommandRecord>(Encoding.UTF8.GetString(sent.Single(a => a.Subject == "CommandRecord").Body.ToArray()));
        Assert.Equal(("MarkStationAsSyncedCommand", "office"), (marked.CommandType, marked.StationName));
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(dbPath);
    }
}
