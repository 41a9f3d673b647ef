/*
 * Keeps a local datastore and an in-memory store of T in step with the server. Each pull fetches
 * every record inside a trailing keep window and replaces the local contents wholesale. PullAll
 * publishes Syncing, fetches through the query, then clears and refills the datastore, stores the
 * estimated server time as the last sync time, loads the memory store and publishes Online plus a
 * data-changed event. On failure it publishes a status worked out by SyncUtil.WotsMyStatus.
 * PullChanges delegates to PullAll, and RefreshStatus recomputes the status from the time elapsed
 * since the last sync.
 */
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Yummy.Sync;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.Sync
{
    /// <summary>
    /// The base implementation for a SyncSlave.
    /// </summary>
    /// <typeparam name="T">The Entity type that this sync slave will synchronize</typeparam>
    /// <typeparam name="PK">The primary key type used by this entity.</typeparam>
    public class TimeframeSyncSlave<T, PK> : ISyncSlave where T : class where PK : IEquatable<PK>
    {
        /// <summary>
        /// Persistent records and the stored sync time; PullAll clears and refills it on each fetch
        /// that succeeds.
        /// </summary>
        private readonly ISeriousDatastore<T> store;
        /// <summary>
        /// In-memory copy, loaded from the same records only after the datastore write and the sync
        /// time have succeeded.
        /// </summary>
        private readonly ISeriousMemoryStore<T, PK> memstore;
        private readonly YummyWebApiClient webapi;
        private readonly ITimeframeQuery<T> query;

        private readonly ILoggerFacade logger;

        /// <summary>
        /// Time elapsed since the last sync after which WotsMyStatus reports OutOfDate.
        /// </summary>
        private TimeSpan refreshPeriod;

        /// <summary>
        /// Time elapsed since the last sync after which WotsMyStatus reports Disconnected; zero
        /// makes RequiresPermanentConnection true.
        /// </summary>
        private TimeSpan maxTimeOffline;

        /// <summary>
        /// How far back PullAll reaches; a seven-day window requests records from seven days before
        /// the current device time.
        /// </summary>
        private TimeSpan keepWindow;

        /// <summary>
        /// Null until a pull succeeds and again after HardReset; while it is null, GetLastSyncTime
        /// falls back to the datastore.
        /// </summary>
        private DateTimeOffset? lastSyncTime;

        // Triggered when a new state is given to the provider.
        public IObservable<SyncerStatus> SyncStatusChanged => statusChangedSubject.AsObservable();
        private readonly Subject<SyncerStatus> statusChangedSubject = new Subject<SyncerStatus>();

        // Triggered when a new state is given to the provider.
        public IObservable<(ISyncSlave, SyncerStatus, string)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();
        private readonly Subject<(ISyncSlave, SyncerStatus, string)> syncStatusChangedDetailedSubject = new Subject<(ISyncSlave, SyncerStatus, string)>();

        // Triggered when new data is synced.
        public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();
        private readonly Subject<Type> dataChangedSubject = new Subject<Type>();

        /// <summary>
        /// TotalMinutes is fractional, so only an exact zero qualifies. WotsMyStatus then reports
        /// Disconnected whenever a last sync time exists.
        /// </summary>
        public bool RequiresPermanentConnection => maxTimeOffline.TotalMinutes == 0;

        public TimeSpan RefreshPeriod { get => refreshPeriod; set => refreshPeriod = value; }
        public TimeSpan MaxTimeOffline { get => maxTimeOffline; private set => maxTimeOffline = value; }
        public TimeSpan KeepWindow { get => keepWindow; private set => keepWindow = value; }
        public string Title { get; }

        private SyncerStatus syncroStatus = SyncerStatus.Disconnected;

        public SyncerStatus SyncroStatus
        {
            get => syncroStatus;
            // Publishes on every assignment, even when the value is unchanged; RefreshStatus skips
            // equal values itself.
            private set
            {
                syncroStatus = value;
                statusChangedSubject.OnNext(value);
            }
        }

        public TimeframeSyncSlave(ISeriousDatastore<T> store, ISeriousMemoryStore<T, PK> memstore, YummyWebApiClient webApiClient, ITimeframeQuery<T> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string title)
        {
            this.store = store;
            this.memstore = memstore;
            this.webapi = webApiClient;
            this.query = query;
            this.logger = logger;

            this.maxTimeOffline = maxTimeOffline;
            this.refreshPeriod = refreshPeriod;
            this.keepWindow = keepWindow;

            // Assigned to the field rather than the property, so the starting value emits no
            // status event.
            syncroStatus = SyncerStatus.OutOfDate;
            Title = title;
        }

        public async Task<DateTimeOffset?> GetLastSyncTime()
        {
            if(lastSyncTime != null)
            {
                return lastSyncTime;
            }else
            {
                return await store.GetSyncTimeAsync();
            }
        }

        /// <summary>
        /// Leaves the status as it is and publishes nothing; afterwards GetLastSyncTime returns
        /// whatever the datastore's cleared sync info yields.
        /// </summary>
        public async Task<ResultMessage> HardReset()
        {
            lastSyncTime = null;
            await store.ClearSyncInfo();
            await store.ClearAsync();
            memstore.Clear();
            return ResultMessage.EmptySuccess;
        }

        public async Task<ResultMessage> PullAll()
        {
            var metrics = SyncMetrics.Start(webapi);
            UpdateSyncStatus (SyncerStatus.Syncing, SyncerStatus.Syncing.ToString()); // starts Transfer Icon

            IEnumerable<T> things = null;

            // Taken before the query runs; on success this value, not the completion time, becomes
            // the stored sync time.
            DateTimeOffset serverTime = await SyncUtil.GetCurrentServerTime(webapi);
            try
            {
                // The cutoff uses raw device time, not the server-adjusted serverTime.
                var pullTask = query.PullSinceAsync (DateTimeOffset.Now.Add(-keepWindow));
                await Task.WhenAll(pullTask);

                var result = await pullTask;
                if (result.Success)
                {
                    things = result.Result.ToList();
                }
                else
                {
                    // The query reported failure without throwing. The status comes from the
                    // previous sync time, so a recent earlier sync can still give Online.
                    SyncerStatus status = await SyncUtil.WotsMyStatus(this, webapi);
                    UpdateSyncStatus (status, result.Message);
                    SyncMetrics.Completed(logger, metrics, Title, "TimeframeSyncSlave", typeof(T).Name, "PullAll",
                        success: false, message: result.Message);
                    return ResultMessage.Fail(result.Message);
                }
            }
            catch (Exception ex)
            {
                SyncerStatus status = await SyncUtil.WotsMyStatus(this, webapi, ex);
                UpdateSyncStatus (status, ex.Message);
                logger.Error(ex);
                SyncMetrics.Completed(logger, metrics, Title, "TimeframeSyncSlave", typeof(T).Name, "PullAll", false, message: ex.Message);
                return ResultMessage.Fail(ex.Message);
            }

            // Local data is touched only after a successful fetch. A failure here can leave the
            // datastore cleared or partly written while lastSyncTime keeps its earlier value.
            try
            {
                SyncMetrics.ApiCompleted(metrics);
                // Clearing first makes this a full replace, so local records older than the keep
                // window disappear.
                await store.ClearAsync ();
                if (!await store.InsertManyAsync(things))
                {
                    throw new Exception("Datastore insert failed");
                }
                await store.SetSyncTimeAsync(serverTime);
                lastSyncTime = serverTime;

                memstore.LoadAll(things);

                // Online is published before the data-changed event, so listeners see the new
                // status when they react to the data.
                UpdateSyncStatus (SyncerStatus.Online); // updates Transfer Icon
                dataChangedSubject.OnNext(typeof(T));

                SyncMetrics.Completed(logger, metrics, Title, "TimeframeSyncSlave", typeof(T).Name, "PullAll", true, recordCount: things.Count());
                return ResultMessage.EmptySuccess;
            }
            catch (Exception ex)
            {
                SyncerStatus status = await SyncUtil.WotsMyStatus(this, webapi, ex);
                UpdateSyncStatus (status, ex.Message);
                logger.Error(ex);
                SyncMetrics.Completed(logger, metrics, Title, "TimeframeSyncSlave", typeof(T).Name, "PullAll", false, recordCount: things?.Count(), message: ex.Message);
                return ResultMessage.Fail("Failed to sync " + typeof(T).FullName + ": " + ex.Message);
            }
        }

        // This is an out-of-order update. But the sync provider doesn't know about these exceptions.
        // Allows us to only have UI updates read from the SyncProvider.
        // This function is not threadsafe. Only call it from the sync thread.
        private void UpdateSyncStatus(SyncerStatus newStatus, string message = "")
        {
            // The setter emits on SyncStatusChanged first; the detailed tuple follows, with an
            // empty message by default.
            SyncroStatus = newStatus;
            syncStatusChangedDetailedSubject.OnNext((this, newStatus, message));
        }

        public Task<ResultMessage> PullChanges()
        {
            return PullAll (); // no incremental sync for this slave
        }

        /// <summary>
        /// Example: with a 5-minute refresh period and 60 minutes allowed offline, a last sync 10
        /// minutes ago gives OutOfDate and one 70 minutes ago gives Disconnected. A status is
        /// published only when it changes.
        /// </summary>
        public async Task RefreshStatus()
        {
            if (syncroStatus == SyncerStatus.Syncing)
            {
                return;
            }
            var newStatus = await SyncUtil.WotsMyStatus(this, webapi);

            if (syncroStatus == newStatus)
            {
                return;
            }

            UpdateSyncStatus(newStatus);
        }
    }
}
