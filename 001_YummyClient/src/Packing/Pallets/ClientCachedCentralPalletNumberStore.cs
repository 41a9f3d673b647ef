using Yummy.App;
using Yummy.Central;
using Yummy.Client.EventStore;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// The central pallet numbers this user and station have claimed and not used yet. The lowest is the
/// next pallet's number, shown and built on alike; a packed pallet takes its number out of the pool;
/// EnsurePlenty claims more (a claim command, pushed at once by the event syncer) when fewer than a
/// quarter of the user's claim limit are left, then reads back the numbers the server holds as
/// claimed and unused.
/// </summary>
public class ClientCachedCentralPalletNumberStore : IClientCentralPalletNumberStore
{
    private readonly IMessageStream messageStream;
    private readonly CentralPalletWebQuery centralQuery;
    private readonly FarmAppSettings farmApp;
    private readonly Func<IEventSyncer> eventSyncer;
    private readonly SortedSet<int> pool = new();
    private readonly object poolLock = new();

    public ClientCachedCentralPalletNumberStore(IMessageStream messageStream, CentralPalletWebQuery centralQuery, FarmAppSettings farmApp, Func<IEventSyncer> eventSyncer)
    {
        this.messageStream = messageStream;
        this.centralQuery = centralQuery;
        this.farmApp = farmApp;
        this.eventSyncer = eventSyncer;
    }

    public IEnumerable<int> Pool
    {
        get { lock (poolLock) { return pool.ToArray(); } }
    }

    public int? GrabNextCentralPalletNumber()
    {
        lock (poolLock)
        {
            if (pool.Count == 0) { return null; }
            return pool.Min;
        }
    }

    public async Task<ResultMessage> EnsurePlenty()
    {
        var orgCode = farmApp.Org.Code;
        var username = farmApp.YummyUser.Username;
        var stationName = farmApp.StationName;
        var claimed = await centralQuery.GetClaimedUnusedAsync(orgCode, username, stationName);
        if (!claimed.Success) { return ResultMessage.Fail(claimed.Message); }
        if (claimed.Result.Count() < FarmAppSettings.UserClaimLimit / 4)
        {
            var sent = await messageStream.SendAsync(new ClaimCentralPalletNumbersForClientAppCommand(Guid.NewGuid(), orgCode, username, stationName, FarmAppSettings.UserClaimLimit));
            if (!sent.Success) { return sent; }
            await eventSyncer().SyncAllNow(forceAccess: true);
            claimed = await centralQuery.GetClaimedUnusedAsync(orgCode, username, stationName);
            if (!claimed.Success) { return ResultMessage.Fail(claimed.Message); }
        }
        lock (poolLock)
        {
            pool.Clear();
            pool.UnionWith(claimed.Result);
        }
        return ResultMessage.Succeed("");
    }

    public Task ConsumeAsync(IEnvelope<PalletPackedEvent> message)
    {
        if (message.TBody.CentralNumber is int used)
        {
            lock (poolLock) { pool.Remove(used); }
        }
        return Task.CompletedTask;
    }
}
