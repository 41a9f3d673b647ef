/*
 * Presents SaleLocalQuery as a syncer, and each pull reloads every central sale through
 * RefreshAsync. PullAll first sets Syncing, then sets Error and returns a failure if the refresh
 * throws. On success it stamps the sync time, sets Ok and announces a Sale data change, in that
 * order. PullChanges does the same as PullAll, and each status change goes to both status streams.
 * The last sync time is held only in memory and stays null until the first successful pull.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.Sales;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Sales;

/// <summary>
/// Keeps the sale local query in step with the central sales: every pull reloads all of them.
/// There is no stored copy, so the last sync time is the one of this run.
/// </summary>
public class SaleSyncSlave(SaleLocalQuery saleQuery, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, string title) : ISyncSlave
{
    private readonly Subject<SyncerStatus> statusChanged = new();
    private readonly Subject<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> statusChangedDetailed = new();
    private readonly Subject<Type> dataChanged = new();
    private DateTimeOffset? lastSyncTime;

    public IObservable<SyncerStatus> SyncStatusChanged => statusChanged.AsObservable();
    public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => statusChangedDetailed.AsObservable();
    public IObservable<Type> DataChanged => dataChanged.AsObservable();
    public SyncerStatus SyncroStatus { get; private set; } = SyncerStatus.Unknown;
    /// <summary>
    /// A MaxTimeOffline of zero minutes means the syncer needs a permanent connection.
    /// </summary>
    public bool RequiresPermanentConnection => MaxTimeOffline.TotalMinutes == 0;
    public TimeSpan RefreshPeriod => refreshPeriod;
    public TimeSpan MaxTimeOffline => maxTimeOffline;
    public string Title => title;

    public async Task<ResultMessage> PullAll()
    {
        SetStatus(SyncerStatus.Syncing, "");
        try
        {
            // Any exception from the customer or sale reads ends in the catch, so a failed pull
            // never throws to the caller.
            await saleQuery.RefreshAsync();
        }
        catch (Exception ex)
        {
            SetStatus(SyncerStatus.Error, ex.Message);
            return ResultMessage.Fail($"Failed to sync {title}: {ex.Message}");
        }
        // Stamped only after success, so a failed pull keeps the earlier time.
        lastSyncTime = DateTimeOffset.Now;
        SetStatus(SyncerStatus.Ok, "");
        // Raised after the status is set to Ok, so subscribers see the new status before the data
        // change.
        dataChanged.OnNext(typeof(Sale));
        return ResultMessage.EmptySuccess;
    }

    public Task<ResultMessage> PullChanges() => PullAll();

    public Task<ResultMessage> HardReset()
    {
        // Only the sync time is forgotten, and the sales already loaded stay in the store until
        // the next pull.
        lastSyncTime = null;
        return Task.FromResult(ResultMessage.EmptySuccess);
    }

    public Task<DateTimeOffset?> GetLastSyncTime() => Task.FromResult(lastSyncTime);

    /// <summary>
    /// The status only changes during a pull, so there is nothing to recheck here.
    /// </summary>
    public Task RefreshStatus() => Task.CompletedTask;

    /// <summary>
    /// Sets the property before notifying, so a subscriber that reads SyncroStatus sees the new
    /// value.
    /// </summary>
    private void SetStatus(SyncerStatus status, string reason)
    {
        SyncroStatus = status;
        statusChanged.OnNext(status);
        statusChangedDetailed.OnNext((this, status, reason));
    }
}
