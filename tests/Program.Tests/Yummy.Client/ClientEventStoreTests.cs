/*
 * Tests the local event store on a fresh SQLite file for each test instance. Store applies the
 * migrations through ClientDataStoreContext before it opens ClientEventStore on the same path.
 * Dispose clears the connection pools before it deletes the file. One test checks that saved
 * events stay unsynchronised until they are marked and come back per aggregate in event-time
 * order. The other checks which process may hold the claim to synchronise.
 */
using Microsoft.EntityFrameworkCore;
using Yummy.Central;
using Yummy.Client.DataStore;
using Yummy.Client.EventStore;
using Xunit;

namespace Program.Tests;

public class ClientEventStoreTests : IDisposable
{
    /// <summary>
    /// The GUID in the name gives each test its own database file, because xUnit makes a new
    /// instance for every test.
    /// </summary>
    private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"yummy-events-{Guid.NewGuid():N}.db");

    public void Dispose()
    {
        // Pooled SQLite connections can keep the file open, so they are cleared first to let the
        // delete succeed.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (File.Exists(dbPath)) File.Delete(dbPath);
    }

    async Task<ClientEventStore> Store()
    {
        // The migration must finish, and its context must be disposed, before the store opens the
        // same file.
        using (var db = new ClientDataStoreContext(dbPath)) await db.Database.MigrateAsync();
        return new ClientEventStore(dbPath, new TestLogger());
    }

    /// <summary>
    /// Only the aggregate and the minute vary. For example, minute 5 gives 08:05 at +10:00 on 1
    /// March 2025, which lets two events on one aggregate be ordered.
    /// </summary>
    static EventRecord Event(Guid aggregateId, int minute) => new()
    {
        EventId = Guid.NewGuid(), EventType = "TestEvent", OrgCode = "farm", Username = "ann", StationName = "pc1",
        AggregateId = aggregateId, EventTime = new DateTimeOffset(2025, 3, 1, 8, minute, 0, TimeSpan.FromHours(10)), Data = "{}",
    };

    [Fact]
    public async Task SavedEventsWaitUntilMarkedAsSynchronised()
    {
        var store = await Store();
        var aggregate = Guid.NewGuid();
        var later = Event(aggregate, 5);
        var earlier = Event(aggregate, 1);
        // The later event is saved first, so the ordered read below proves sorting by event time
        // and not by insertion.
        await store.Save(later);
        await store.Save(earlier);
        await store.Save(Event(Guid.NewGuid(), 3));

        Assert.Equal(3, (await store.GetUnsynchronisedEvents()).Count());
        await store.MarkAsSynchronised(earlier.EventId);

        Assert.DoesNotContain(await store.GetUnsynchronisedEvents(), a => a.EventId == earlier.EventId);
        // A synchronised event stays in its aggregate's history: both are returned, earliest
        // first.
        Assert.Equal(new[] { earlier.EventId, later.EventId }, (await store.GetEventsFor(aggregate)).Select(a => a.EventId));
    }

    [Fact]
    public async Task OnlyOneRunningProcessMaySync()
    {
        var store = await Store();
        var running = Environment.ProcessId;
        const int gone = int.MaxValue;

        Assert.True(await store.OfferToSynchronise(running));
        // A second process is refused while the first holds the claim, but forcePermission lets it
        // take the claim over.
        Assert.False(await store.OfferToSynchronise(running + 1));
        Assert.True(await store.OfferToSynchronise(running + 1, forcePermission: true));

        // The claim is now held by a process that is not running, so it passes on.
        Assert.True(await store.OfferToSynchronise(gone, forcePermission: true));
        Assert.True(await store.OfferToSynchronise(running));
    }
}
