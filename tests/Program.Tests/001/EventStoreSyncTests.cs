using System.Text;
using ServiceBusQueue;
using Talredex.Client.Azure;
using Xunit;
using Yummy.Central;
using Yummy.Client.EventStore;
using Yummy.Employees;
using Yummy.Serialisation;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// The event-store job: the station's unsynced events sent through AzureServiceBusClientV2 to the
/// field app queue (the Service Bus stand-in), marked synced, and the station marked as synced.
/// </summary>
public class EventStoreSyncTests
{
    /// <summary>
    /// The station's local event store; no implementation is shipped, so the test keeps the events.
    /// </summary>
    sealed class LocalEvents(params EventRecord[] events) : IClientEventStore
    {
        public HashSet<Guid> Synced { get; } = new();
        public Task Save(EventRecord @event) => throw new NotSupportedException();
        public Task<IEnumerable<EventRecord>> GetEventsFor(Guid aggregateId) => throw new NotSupportedException();
        public Task MarkAsSynchronised(Guid eventId) { Synced.Add(eventId); return Task.CompletedTask; }
        public Task<IEnumerable<EventRecord>> GetUnsynchronisedEvents() => Task.FromResult(events.Where(a => !Synced.Contains(a.EventId)));
        public Task<bool> OfferToSynchronise(int processId, bool forcePermission = false) => Task.FromResult(true);
        public Task ConsumeAsync(IEnvelope<IYummyEvent> message) => Task.CompletedTask;
    }

    [Fact]
    public async Task UnsyncedEventsGoToTheQueueInOrderAndAFailedSendKeepsThemUnsynced()
    {
        var logger = new TestLogger();
        var events = new[] { new EmployeeActivatedEvent(Guid.NewGuid(), 31), new EmployeeActivatedEvent(Guid.NewGuid(), 32) }
            .Select(e => EventRecord.FromEnvelope(e.Envelop("BERRY1", "grower@farm.test", "office"))).ToArray();
        var store = new LocalEvents(events);
        var bus = new ServiceBusQueueStandIn();
        var client = new AzureServiceBusClientV2(Utils.GetSerializer(), bus.CreateSender("fieldapp"), logger);
        var syncer = new AzureEventStoreSyncer(client, "2.1.0", store, new PrePostFailMediator("BERRY1", "grower@farm.test", "office", logger), logger, 1, "BERRY1", "grower@farm.test", "office", null!);

        bus.Refuse("fieldapp");
        Assert.False((await syncer.SyncAllNow()).Success);
        Assert.Empty(store.Synced);

        bus.Refuse("fieldapp", false);
        Assert.True((await syncer.SyncAllNow()).Success);

        var sent = bus.Messages("fieldapp");
        Assert.Equal(events.Select(a => a.EventId.ToString()), sent.Where(a => a.Subject == "EventRecord").Select(a => a.MessageId));
        Assert.Equal(events.Select(a => a.EventId), store.Synced);
        Assert.Equal(0, syncer.Unsynced);
        var marked = Utils.GetSerializer().Deserialize<CommandRecord>(Encoding.UTF8.GetString(sent.Single(a => a.Subject == "CommandRecord").Body.ToArray()));
        Assert.Equal(("MarkStationAsSyncedCommand", "office"), (marked.CommandType, marked.StationName));
    }
}
