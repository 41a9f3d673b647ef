using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Central;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.EventStore;

/// <summary>
/// The farm's events kept in the local farm database until the event syncer has sent them. An
/// event published on the stream is saved as it comes in; a sent event stays, marked as
/// synchronised. Only one process syncs at a time: the claim names the process holding it.
/// </summary>
public class ClientEventStore(string fullPath, ILoggerFacade logger) : IClientEventStore
{
    private static readonly Guid SyncClaimId = new("5f8b2d9e-0c1a-4d7e-9a37-6f0e2b4c8d11");
    private readonly SqliteDataStore store = new(fullPath, logger);

    public Task ConsumeAsync(IEnvelope<IYummyEvent> message) => Save(EventRecord.FromEnvelope(message));

    public Task Save(EventRecord @event) => store.InsertAsync(new StoredEvent(@event, false), @event.EventId);

    public async Task<IEnumerable<EventRecord>> GetEventsFor(Guid aggregateId)
    {
        var all = await store.GetRecordsAsync<StoredEvent>();
        return all.Where(a => a.Event.AggregateId == aggregateId).Select(a => a.Event).OrderBy(a => a.EventTime).ToList();
    }

    public async Task MarkAsSynchronised(Guid eventId)
    {
        var stored = await store.GetAsync<StoredEvent>(eventId);
        if (stored is null)
        {
            logger.Warn("Event store: no event {0} to mark as synchronised", eventId);
            return;
        }
        await store.UpdateAsync(stored with { Synchronised = true }, eventId);
    }

    public async Task<IEnumerable<EventRecord>> GetUnsynchronisedEvents()
    {
        var all = await store.GetRecordsAsync<StoredEvent>();
        return all.Where(a => !a.Synchronised).Select(a => a.Event).OrderBy(a => a.EventTime).ToList();
    }

    /// <summary>
    /// Grants the sync to processId when no running process other than it holds the claim, or
    /// when forcePermission is set; the claim then passes to processId.
    /// </summary>
    public async Task<bool> OfferToSynchronise(int processId, bool forcePermission = false)
    {
        var claim = await store.GetAsync<SyncClaim>(SyncClaimId);
        if (claim is not null && claim.ProcessId != processId && !forcePermission && IsRunning(claim.ProcessId))
        {
            return false;
        }
        if (claim is null)
        {
            await store.InsertAsync(new SyncClaim(processId), SyncClaimId);
        }
        else if (claim.ProcessId != processId)
        {
            await store.UpdateAsync(new SyncClaim(processId), SyncClaimId);
        }
        return true;
    }

    private static bool IsRunning(int processId)
    {
        try
        {
            return !Process.GetProcessById(processId).HasExited;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    private record StoredEvent(EventRecord Event, bool Synchronised);

    private record SyncClaim(int ProcessId);
}
