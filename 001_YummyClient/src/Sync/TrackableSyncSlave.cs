/*
 * Keeps a local datastore and an in-memory store of T in step with the server using
 * change-tracking versions. PullChanges reads the stored sync time and version, and falls back to
 * PullAll when either is missing or when the gap exceeds the server's retention time. Otherwise it
 * fetches only records newer than the stored version, merges them and saves the new version.
 * PullAll clears both stores and reloads them whenever the server returns records. Each pull
 * reports progress through the status observables and records metrics. Whenever a pull writes to
 * the store, it saves a server time read at the start of that pull.
 */
using System.Reactive.Linq;
using Yummy.Client;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;
using Yummy.Client.DataStore;

namespace Yummy.Client.Sync;

public class TrackableSyncSlave<T, PK> : ISyncSlave where T : class where PK : IEquatable<PK>
{
    private readonly IChangeTrackingMergeableDatastore<T> store;
    private readonly IChangeTrackingMergeableMemoryStore<T, PK> memstore;
    private readonly YummyWebApiClient webapi;
    private readonly IChangeTrackingQuery<T> query;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// Emits on every assignment to SyncroStatus, including repeats of the same value.
    /// </summary>
    private readonly System.Reactive.Subjects.Subject<SyncerStatus> statusChangedSubject = new System.Reactive.Subjects.Subject<SyncerStatus>();
    /// <summary>
    /// Carries the same status changes as statusChangedSubject, plus the sender and a message;
    /// UpdateSyncStatus fires both.
    /// </summary>
    private readonly System.Reactive.Subjects.Subject<(ISyncSlave slave, SyncerStatus status, string message)> statusChangedDetailedSubject = new ();
    private readonly System.Reactive.Subjects.Subject<Type> dataChangedSubject = new System.Reactive.Subjects.Subject<Type>();
        private TimeSpan refreshPeriod;
    private TimeSpan maxTimeOffline;
    /// <summary>
    /// In-memory copy of the last sync time. It is null until a pull saves a time, and HardReset
    /// and PullAll set it back to null before clearing the store.
    /// </summary>
    private DateTimeOffset? lastSyncTime;

    /// <summary>
    /// The constructor replaces this with NotStarted, so Disabled is not the value seen once
    /// construction finishes.
    /// </summary>
    private SyncerStatus syncroStatus = SyncerStatus.Disabled;

    public TrackableSyncSlave(
        IChangeTrackingMergeableDatastore<T> store,
        IChangeTrackingMergeableMemoryStore<T, PK> memstore,
        YummyWebApiClient webApiClient,
        IChangeTrackingQuery<T> query,
        ILoggerFacade logger,
        TimeSpan maxTimeOffline,
        TimeSpan refreshPeriod,
        string title)
    {
        this.store = store;
        this.memstore = memstore;
        this.webapi = webApiClient;
        this.query = query;
        this.logger = logger;
        this.maxTimeOffline = maxTimeOffline;
        this.refreshPeriod = refreshPeriod;
        this.syncroStatus = SyncerStatus.NotStarted;
        this.Title = title;
    }

    /// <summary>
    /// Supports realtime collab but increases transmission time of requests/response
    /// ... i.e. device must be connected all the time or receive notifications that it should transmit
    /// </summary>
    public bool RequiresPermanentConnection => MaxTimeOffline.TotalMinutes == 0;
    public TimeSpan RefreshPeriod { get => refreshPeriod; set => refreshPeriod = value; }
    public TimeSpan MaxTimeOffline { get => maxTimeOffline; private set => maxTimeOffline = value; }
    public string Title { get; }
    public IObservable<SyncerStatus> SyncStatusChanged => statusChangedSubject.AsObservable();
    public IObservable<(ISyncSlave, SyncerStatus, string?)> SyncStatusChangedDetailed => statusChangedDetailedSubject.AsObservable();
    public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();

    public SyncerStatus SyncroStatus
    {
        get => syncroStatus;
        // There is no equality check here: setting the same value emits again, which is why
        // RefreshStatus compares before updating.
        private set
        {
            syncroStatus = value;
            statusChangedSubject.OnNext(value);
        }
    }

    /// <summary>
    /// The in-memory time is set by each successful sync; until then the time persisted in the
    /// store is read.
    /// </summary>
    public async Task<DateTimeOffset?> GetLastSyncTime()
    {
        if (lastSyncTime != null)
        {
            return lastSyncTime;
        }
        return await this.store.GetSyncTimeAsync();
    }


    /// <summary>
    /// Clears the in-memory time, the stored sync info, the stored records and the memory store.
    /// With no stored time or version left, the next PullChanges goes straight to PullAll.
    /// </summary>
    public async Task<ResultMessage> HardReset()
    {
        this.lastSyncTime = null;
        await store.ClearSyncInfo();
        await this.store.ClearAsync();
        this.memstore.Clear();
        return ResultMessage.EmptySuccess;
    }

    public async Task<ResultMessage> PullAll()
    {
        object metrics = SyncMetrics.Start(this.webapi);
        UpdateSyncStatus(SyncerStatus.Loading, SyncerStatus.Loading.ToString());
        IEnumerable<ChangeTrackingRecord<T>>? things = null;
        // Read before the pull, so the saved sync time is not later than the data it is saved
        // with.
        DateTimeOffset serverTime = await SyncUtil.GetCurrentServerTime(this.webapi);
        try
        {
            var result = await query.PullAllAsync();
            if (result.Success)
            {
                // Materialised once, so the Count, Max and Where calls below do not enumerate the
                // query result again.
                things = result.Result.ToList();
            }
            else
            {
                // The reported status comes from SyncUtil.WotsMyStatus rather than from a fixed
                // failure value.
                var status = await SyncUtil.WotsMyStatus(this, webapi);
                UpdateSyncStatus(status, result.Message);
                SyncMetrics.Completed(logger, metrics, Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                    nameof(PullAll), false, null, null, null, null, result.Message);
                return ResultMessage.Fail(result.Message);
            }
        }
        catch (Exception ex)
        {
            var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
            UpdateSyncStatus(status, ex.Message);
            logger.Error(ex);
            SyncMetrics.Completed(logger, metrics, Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                nameof(PullAll), false, null, null, null, null, ex.Message);
            return ResultMessage.Fail(ex.Message);
        }

        try
        {
            SyncMetrics.ApiCompleted(metrics);
            long? maxSeqId = null;
            // An empty result keeps the existing local data and only records the time; a non-empty
            // result replaces everything.
            if (things.Count() != 0)
            {
                // lastSyncTime is cleared together with the stored sync info, so GetLastSyncTime
                // cannot report a time for data already wiped.
                this.lastSyncTime = null;
                await store.ClearSyncInfo();
                await store.ClearAsync();
                memstore.Clear();
                // The highest CurrentVersion becomes the saved version; for example, versions 5, 9
                // and 7 save 9.
                maxSeqId = things.Max(a => a.CurrentVersion);
                var success = await store.MergeAsync(things);
                if (!success)
                {
                    // Caught below and returned as a failed ResultMessage, with the store left
                    // cleared.
                    throw new Exception("Merging records to datastore failed");
                }

                // The version is saved only after a successful merge, so a failed merge leaves no
                // version and the next sync does a full pull.
                await store.SetSyncVersionAsync(serverTime, maxSeqId!.Value);
                lastSyncTime = serverTime;
                // Only records whose Operation is 'I' or 'U' are loaded; 'D' records are skipped,
                // since the memory store was just cleared and holds nothing to delete.
                memstore.LoadAll(things.Where(a => "IU".Contains(a.Operation)).Select(b => b.Value)); // Update Memory Store that never expires.
            }
            else
            {
                await store.SetSyncTimeAsync(serverTime);
                lastSyncTime = serverTime;
            }

            UpdateSyncStatus(SyncerStatus.Ok);
            // Fires even when the pull returned no records, unlike PullChanges.
            dataChangedSubject.OnNext(typeof(T));
            // Records other than 'D' and 'D' records are counted separately in the metrics.
            SyncMetrics.Completed(logger, metrics, Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                nameof(PullAll), true, things.Count(a => a.Operation != 'D'), things.Count(a => a.Operation == 'D'), null, maxSeqId);
            return ResultMessage.EmptySuccess;
        }
        catch (Exception ex)
        {
            var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
            UpdateSyncStatus(status, ex.Message);
            logger.Error(ex);
            SyncMetrics.Completed(logger, metrics, Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                nameof(PullAll), false, things?.Count(), null, null, null, ex.Message);
            // The message adds the full type name, so failures from slaves of different T can be
            // told apart.
            return ResultMessage.Fail($"Failed to sync {typeof(T).FullName}: {ex.Message}");
        }
    }

    public async Task<ResultMessage> PullChanges()
    {
        object metrics = SyncMetrics.Start(this.webapi);
        UpdateSyncStatus(SyncerStatus.Loading, SyncerStatus.Loading.ToString());

        IEnumerable<ChangeTrackingRecord<T>>? things = null;
        long? syncVersionBefore = null;
        long? syncVersionAfter = null;
        var serverTime = await SyncUtil.GetCurrentServerTime(this.webapi);

        try
        {
            var storeTime = await this.store.GetSyncTimeAsync();
            var storeVer = await this.store.GetSyncVersionAsync();
            syncVersionBefore = storeVer;
            // With no stored time or version there is no base to diff from; PullAll then runs with
            // its own metrics and status updates.
            if (storeTime == null || storeVer == null)
            {
                return await PullAll();
            }

            ResultMessage<ChangeTrackingStatus> result = await query.GetChangeTrackingStatus();
            if (!result.Success || result.Result == null)
            {
                var status = await SyncUtil.WotsMyStatus(this, webapi);
                UpdateSyncStatus(status, result.Message);
                SyncMetrics.Completed(logger, metrics, Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                    nameof(PullChanges), false, null, null, syncVersionBefore, null, result.Message);
                return ResultMessage.Fail(result.Message);
            }

            ChangeTrackingStatus trackingStatus = result.Result;

            // For example, with a RetentionTime of 2 days and a stored time 3 days behind the
            // server time, the gap is too large and a full pull runs.
            if (serverTime - storeTime > trackingStatus.RetentionTime)
            {
                return await PullAll();
            }
            else if (storeVer.Value == trackingStatus.SyncVersion)
            {
                SyncMetrics.ApiCompleted(metrics); // Not necessary to call a completed.
                UpdateSyncStatus(SyncerStatus.Ok);
                SyncMetrics.Completed(logger, metrics, this.Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                    nameof(PullChanges), true, 0, 0, storeVer, trackingStatus.SyncVersion, "already up to date");
                return ResultMessage.EmptySuccess;
            }
            else
            {
                // get recent changes
                var request = await query.PullChangesAsync(storeVer.Value);
                if (!request.Success || request.Result == null)
                {
                    var status = await SyncUtil.WotsMyStatus(this, webapi);
                    UpdateSyncStatus(status, request.Message);
                    SyncMetrics.Completed(logger, metrics, this.Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                        nameof(PullChanges), false, null, null, syncVersionBefore, trackingStatus.SyncVersion, request.Message);
                    return ResultMessage.Fail(request.Message);
                }
                SyncMetrics.ApiCompleted(metrics); // Just the api request timed.
                // Assigned before the merge so the catch can report how many records arrived.
                things = request.Result.ToList();

                if (things.Count() != 0)
                {
                    // Note that we will filter things in MERGE, in case it's already been inserted into store via Set___Sync methods.
                    long maxSeqId = things.Max(a => a.CurrentVersion);
                    var res = await this.store.MergeAsync(things);
                    if (!res)
                    {
                        throw new Exception("Merging records to datastore failed");
                    }

                    // For example, a stored version of 40 and changes up to version 45 save 45
                    // together with this pull's server time.
                    await this.store.SetSyncVersionAsync(serverTime, maxSeqId);
                    lastSyncTime = serverTime;
                    syncVersionAfter = maxSeqId;
                    // An uninitialised memory store is left untouched; only the datastore receives
                    // the changes.
                    if (memstore.Initialized) // Hardly think we need this.
                    {
                        memstore.Merge(things); // Update Memory Store that never expires.
                    }
                }
                else
                {
                    // With no changes, only the time moves forward and the version stays at
                    // storeVer.
                    await this.store.SetSyncTimeAsync(serverTime);
                    lastSyncTime = serverTime;
                    syncVersionAfter = storeVer;
                }
            }
        }
        catch (Exception ex)
        {
            var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
            UpdateSyncStatus(status, ex.Message);
            logger.LogError(ex);
            SyncMetrics.Completed(logger, metrics, this.Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
                nameof(PullChanges), false, things?.Count(), null, syncVersionBefore, syncVersionAfter, ex.Message);
            return ResultMessage.Fail($"Failed to sync {typeof(T).FullName}: {ex.Message}");
        }

        // things is non-null here because every path through the try that leaves it null returns
        // early.
        if (things.Count() > 0)
        {
            dataChangedSubject.OnNext(typeof(T));
        }

        UpdateSyncStatus(SyncerStatus.Ok);
        SyncMetrics.Completed(logger, metrics, this.Title, nameof(TrackableSyncSlave<T, PK>), typeof(T).Name,
            nameof(PullChanges), true,
            things.Count(a => a.Operation != 'D'), things.Count(a => a.Operation == 'D'), syncVersionBefore, syncVersionAfter);
        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// Feeds both observables: the plain one through the SyncroStatus setter, and the detailed one
    /// with the sender and a message that defaults to empty.
    /// </summary>
    private void UpdateSyncStatus(SyncerStatus newStatus, string message = "")
    {
        this.SyncroStatus = newStatus;
        this.statusChangedDetailedSubject.OnNext((this, newStatus, message));
    }

    public async Task RefreshStatus()
    {
        if (this.syncroStatus != SyncerStatus.Loading) // Leave the status alone while loading
        {
            var currentStatus = await SyncUtil.WotsMyStatus(this, this.webapi);
            // Emits only on an actual change, since the setter by itself would emit repeats.
            if (this.syncroStatus != currentStatus)
            {
                UpdateSyncStatus(currentStatus);
            }
        }
    }
}
