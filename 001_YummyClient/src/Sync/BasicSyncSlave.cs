/*
 * Keeps a local copy of one record type in step with the server by full download. PullAll fetches
 * every record through the query, replaces the persistent store's contents, saves the server time
 * as the last sync time and reloads the in-memory store. Status changes go through
 * UpdateSyncStatus into two Rx subjects, and a successful pull also publishes the record type on
 * DataChanged. PullChanges simply runs PullAll, HardReset clears sync info and memory, and
 * RefreshStatus asks SyncUtil for the current status between pulls.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Sync
{
    public class BasicSyncSlave<T, PK> : ISyncSlave where T : class where PK : IEquatable<PK>
    {
        IBasicDatastore<T> store;
        IMemoryStore<T, PK> memstore;
        protected readonly YummyWebApiClient webapi;
        protected readonly IBasicSyncQuery<T> query;
        protected readonly ILoggerFacade logger;

        #region Fields
        private TimeSpan refreshPeriod;
        private TimeSpan maxTimeOffline;
        /// <summary>
        /// Set after a successful pull and cleared by HardReset; while it is null, GetLastSyncTime
        /// falls back to the store.
        /// </summary>
        private DateTimeOffset? lastSyncTime;
        #endregion
        public string Title { get; }
        /// <summary>
        /// Plain subjects keep no history, so a subscriber only sees statuses raised after it
        /// subscribes.
        /// </summary>
        private readonly Subject<SyncerStatus> statusChangedSubject = new Subject<SyncerStatus>();
        private readonly Subject<(ISyncSlave syncer, SyncerStatus status, string message)> syncStatusChangedDetailedSubject = new Subject<(ISyncSlave syncer, SyncerStatus status, string message)>();
        private readonly Subject<Type> dataChangedSubject = new Subject<Type>();
        public BasicSyncSlave(IBasicDatastore<T> store, IMemoryStore<T, PK> memstore,
            YummyWebApiClient webApiClient, IBasicSyncQuery<T> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, string title)
        {
            this.store = store;
            this.memstore = memstore;
            this.webapi = webApiClient;
            this.query = query;
            this.logger = logger;

            this.maxTimeOffline = maxTimeOffline;
            this.refreshPeriod = refreshPeriod;
            // Field initializers run before the constructor body, so a new instance starts as
            // Unknown, not NeedFirstUpdate.
            this.syncroStatus = SyncerStatus.Unknown;
            this.Title = title;
        }

        #region Properties
        /// <summary>
        /// True only for exactly zero: a MaxTimeOffline of 30 seconds gives TotalMinutes 0.5 and so
        /// false.
        /// </summary>
        public bool RequiresPermanentConnection => MaxTimeOffline.TotalMinutes == 0;
        public TimeSpan RefreshPeriod
        {
            get => refreshPeriod;
            set => refreshPeriod = value;
        }
        public TimeSpan MaxTimeOffline
        {
            get => maxTimeOffline;
            private set => maxTimeOffline = value;
        }
        public IObservable<SyncerStatus> SyncStatusChanged
        {
            get => statusChangedSubject.AsObservable();
        }

        public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();

        public IObservable<Type> DataChanged
        {
            get => dataChangedSubject.AsObservable();
        }

        private SyncerStatus syncroStatus = SyncerStatus.NeedFirstUpdate;
        public SyncerStatus SyncroStatus
        {
            get => syncroStatus;
            // Every assignment publishes, even when the value is unchanged; RefreshStatus filters
            // out repeats before calling it.
            protected set
            {
                syncroStatus = value;
                statusChangedSubject.OnNext(value);
            }
        }
        #endregion


        /// <summary>
        /// The value read from the store is returned but not cached, so each call before the first
        /// pull reads the store again.
        /// </summary>
        public async Task<DateTimeOffset?> GetLastSyncTime()
        {
            if (this.lastSyncTime.HasValue)
            {
                return this.lastSyncTime;
            }
            return await store.GetSyncTimeAsync();
        }
        /// <summary>
        /// Sets the sync info to null in memory and removes the sync info from data store
        /// restores it back to post constructor state
        /// </summary>
        /// <returns></returns>
        public virtual async Task<ResultMessage> HardReset()
        {
            this.lastSyncTime = null;
            await store.ClearSyncInfo();
            memstore.Clear();
            return ResultMessage.EmptySuccess;
        }
        public virtual async Task<ResultMessage> PullAll()
        {
            // The same metrics object is passed to every SyncMetrics call below, including
            // ApiCompleted once the download has succeeded.
            object metrics = SyncMetrics.Start(webapi);
            UpdateSyncStatus(SyncerStatus.Syncing, SyncerStatus.Syncing.ToString());
            System.Collections.Generic.IEnumerable<T> things = null;
            // Server time is taken before the pull, so records changed during the download fall
            // after the recorded sync time.
            DateTimeOffset serverTime;
            try
            {
                serverTime = await SyncUtil.GetCurrentServerTime(this.webapi);
                var pullAllTask = query.PullAllAsync();
                await Task.WhenAll(pullAllTask);
                var result = await pullAllTask;
                // A failed result is not thrown: the status is worked out through SyncUtil, and
                // the message goes both to status listeners and to the caller.
                if (result.Success)
                {
                    // Materialized once, so the same list feeds the store, the memory store and
                    // the final count.
                    things = result.Result.ToList();
                }
                else
                {
                    var status = await SyncUtil.WotsMyStatus(this, webapi);
                    UpdateSyncStatus(status, result.Message);
                    SyncMetrics.Completed(logger, metrics, this.Title, nameof(BasicSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), false, errorType: result.Message);
                    return ResultMessage.Fail(result.Message);
                }

            }
            catch (Exception ex)
            {
                var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
                UpdateSyncStatus(status, ex.Message);
                logger.Error(ex);
                SyncMetrics.Completed(logger, metrics, this.Title, nameof(BasicSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), false, errorType: ex.Message);
                return ResultMessage.Fail(ex.Message);
            }
            // This second block covers only local writes, so its failure message names the syncer
            // title and record type, unlike the network errors above.
            try
            {
                SyncMetrics.ApiCompleted(metrics);
                // The store is emptied before the insert, so a pull replaces existing records
                // instead of merging with them.
                await store.ClearAsync();
                if (!await store.InsertManyAsync(things))
                {
                    throw new Exception("Datastore update failed");
                }
                // The sync time is saved only after the insert has succeeded, and then copied into
                // lastSyncTime.
                await store.SetSyncTimeAsync(serverTime);
                this.lastSyncTime = serverTime;
                memstore.LoadAll(things);
                UpdateSyncStatus(SyncerStatus.Ok, "");
                // Raised after the status becomes Ok, so DataChanged handlers see the syncer as
                // finished.
                this.dataChangedSubject.OnNext(typeof(T));
                SyncMetrics.Completed(logger, metrics, this.Title, nameof(BasicSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), true, things.Count());
                return ResultMessage.EmptySuccess;
            }
            catch (Exception ex)
            {
                var status = await SyncUtil.WotsMyStatus(this, webapi, ex);
                UpdateSyncStatus(status, ex.Message);
                logger.Error(ex);
                SyncMetrics.Completed(logger, metrics, this.Title, nameof(BasicSyncSlave<T, PK>), typeof(T).Name, nameof(PullAll), false, things?.Count(), errorType: ex.Message);
                return ResultMessage.Fail($"Failed to sync {this.Title}:{typeof(T).ToString()} info: {ex.Message}");
            }

        }

        public virtual Task<ResultMessage> PullChanges()
        {
            return PullAll();
        }


        /// <summary>
        /// Sets the simple status first, which notifies SyncStatusChanged, and then publishes the
        /// detailed tuple with the message.
        /// </summary>
        private void UpdateSyncStatus(SyncerStatus newStatus, string message = "")
        {
            this.SyncroStatus = newStatus;
            syncStatusChangedDetailedSubject.OnNext((this, newStatus, message));
        }
        public async Task RefreshStatus()
        {


            //If currently syncing, ignore, it'll end up where it needs to be
            if (syncroStatus == SyncerStatus.Syncing)
            {
                return;
            }
            var newStatus = await SyncUtil.WotsMyStatus(this, webapi);

            // Only a real change is published, and it carries an empty message.
            if (syncroStatus == newStatus)
            {
                return;
            }
            UpdateSyncStatus(newStatus);
        }
    }
}
