using System.Reactive.Subjects;
using System.Reactive.Linq;
using Yummy.Sync;
using Yummy.Types;
using Yummy.Client.App;

namespace Yummy.Client.Sync
{
    /// <summary>
    /// This syncer operates on its provided syncers serially.
    /// That is to say, only one is synced at any given time.
    /// This is because SQLite only performs best on a single thread, so it doesn't make 
    /// sense to sync concurrently, when they're all using the same disk/DB anyway.
    /// 
    /// This SyncMaster makes the simplifying assumption that the master require a connection to sync.
    /// It checks for connection by which SyncSlaves are "Online".
    /// Other SyncMasters may reconsider this assumption.
    /// </summary>
    public class SyncMasterSerial : ISyncMaster 
    {
        /// <summary>
        /// Enumerated on every status read and sync pass, so a lazy sequence passed in is
        /// re-evaluated each time; the constructor subscribes to the instances it yields first.
        /// </summary>
        public IEnumerable<ISyncSlave> Syncers => syncers;
        private IEnumerable<ISyncSlave> syncers;

        public IObservable<SyncerStatus> SyncStatusChanged => syncStatusChangedSubject.AsObservable();
        private Subject<SyncerStatus> syncStatusChangedSubject = new Subject<SyncerStatus>();

        public IObservable<(ISyncSlave, SyncerStatus, string)> SyncStatusChangedDetailed => syncStatusChangedDetailedSubject.AsObservable();
        private Subject<(ISyncSlave, SyncerStatus, string)> syncStatusChangedDetailedSubject = new Subject<(ISyncSlave, SyncerStatus, string)>();

        public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();
        private Subject<Type> dataChangedSubject = new Subject<Type>();

        public SyncerStatus SyncStatus => getStatus();

        public bool IsDisposed { get; private set; } = false;

        private readonly ConnectionManager connectionManager;
        private DateTime lastConnectionsCheck;


        private List<IDisposable> subs = new List<IDisposable>();

        /// <summary>
        /// Subscribes to every slave's three streams once; the subscriptions live until Dispose.
        /// </summary>
        public SyncMasterSerial(IEnumerable<ISyncSlave> syncers, ConnectionManager connectionManager)
        {
            this.syncers = syncers;
            this.connectionManager = connectionManager;
            token = default;
            foreach(var syncer in syncers)
            {
                subs.Add(syncer.SyncStatusChanged.Subscribe(SlaveStatusChangedHandler));
                subs.Add(syncer.SyncStatusChangedDetailed.Subscribe(SlaveStatusChangedDetailedHandler));
                subs.Add(syncer.DataChanged.Subscribe(DataChangedHandler));
            }
            // The array is discarded; subs itself stays the list that Dispose walks.
            subs.ToArray();

            // Starts the ten-minute connection check timer from construction, so the first check
            // in the loop comes ten minutes later, not immediately.
            lastConnectionsCheck = DateTime.Now;   
        }

        CancellationToken token;
        CancellationTokenSource? source;
        Task<ResultMessage>? hardResetTask;

        /// <summary>
        /// Callers that arrive while a reset is running share that reset task; a call after it has
        /// finished starts a new reset.
        /// </summary>
        public async Task<ResultMessage> HardReset()
        {
            if(hardResetTask == null || hardResetTask.IsCompleted) //we dont want the user hitting button many times, creating a storm. but its fine to have a first one, awake
            {
                hardResetTask = Task.Run(async () => {
                // Slaves reset concurrently here, unlike the pull methods, which run them one at a
                // time.
                var r = await Task.WhenAll(syncers.Select(a => a.HardReset()));

                ResultMessage? fail = r.FirstOrDefault(a => !a.Success);
                if (fail != null)
                {
                    return fail;
                }
                else
                {
                    // First() throws on an empty syncer list; with at least one slave, success
                    // returns the first slave's result.
                    return r.First();
                }
                });
            }

            

            return await hardResetTask;            
        }

        /// <summary>
        /// Slaves are pulled one after another, each awaited before the next starts, and every
        /// slave is attempted even after one fails.
        /// </summary>
        public async Task<ResultMessage> PullAll()
        {
            List<ResultMessage> results = new List<ResultMessage>();
            foreach(var syncer in syncers)
            {
                results.Add(await syncer.PullAll());
            }

            // The first failure in syncer order wins; later failures are not reported.
            ResultMessage? fail = results.FirstOrDefault(a => !a.Success);
            if (fail != default)
            {
                return fail;
            }
            else
            {
                return results.First();
            }
        }

        public async Task<ResultMessage> PullChanges()
        {
            List<ResultMessage> results = new List<ResultMessage>();
            foreach (var syncer in syncers)
            {
                results.Add(await syncer.PullChanges());
            }

            ResultMessage? fail = results.FirstOrDefault(a => !a.Success);
            if (fail != default)
            {
                return fail;
            }
            else
            {
                return results.First();
            }
        }
        /// <summary>
        /// Runs until StopSyncer cancels the token; it is meant to be started once and awaited for
        /// as long as syncing should continue.
        /// </summary>
        public async Task KeepSyncersUpdated()
        {
            // The loop wakes at the shortest refresh period of any slave, so the fastest slave
            // sets the pace; Min throws on an empty list.
            var minRefresh = syncers.Min(a => a.RefreshPeriod);
            
            // A second call cancels the earlier loop, which keeps its own token, and replaces the
            // source.
            if (source != null)
            {
                source.Cancel();
                source.Dispose();
            }
            source = new CancellationTokenSource();
            token = source.Token;
            var loopToken = token;
            while (!loopToken.IsCancellationRequested)
            {
                if ((DateTime.Now - lastConnectionsCheck).TotalMinutes > 10)
                {
                    await connectionManager.EnsureValidConnections();
                    lastConnectionsCheck = DateTime.Now;
                }

                foreach (var syncer in syncers)
                {
                    // All statuses are refreshed before any pull so each slave is judged against
                    // the same pass.
                    await syncer.RefreshStatus();
                }

                foreach (var syncer in syncers)
                {
                    // Every slave not already Online is pulled, including Disconnected and Errored
                    // ones.
                    if (syncer.SyncroStatus != SyncerStatus.Online)
                    {
                        await syncer.PullChanges();
                    }

                    if (loopToken.IsCancellationRequested)
                    {
                        break;
                    }
                }



                // Cancelling during the delay throws TaskCanceledException out of this method
                // instead of leaving the loop quietly.
                await Task.Delay(minRefresh, loopToken);
            }
        }

        /// <summary>
        /// Order matters: all Online wins, then any Syncing, Disconnected, OutOfDate. A mix such as
        /// Online plus Errored falls through and reports Syncing.
        /// </summary>
        private SyncerStatus getStatus()
        {
            if (syncers.All(a => a.SyncroStatus == SyncerStatus.Online)){ return SyncerStatus.Online; }
            if (syncers.Any(a => a.SyncroStatus == SyncerStatus.Syncing)){ return SyncerStatus.Syncing; }
            if (syncers.Any(a => a.SyncroStatus == SyncerStatus.Disconnected)){return SyncerStatus.Disconnected; }
            if (syncers.Any(a => a.SyncroStatus == SyncerStatus.OutOfDate)){ return SyncerStatus.OutOfDate; }

            return SyncerStatus.Syncing;
        }

        // Callback functions for status changing
        private void SlaveStatusChangedHandler(SyncerStatus status)
        {
            // The slave's own status is ignored; the combined status is recomputed and published.
            syncStatusChangedSubject.OnNext(getStatus());
        }

        // Callback functions for status changing
        private void SlaveStatusChangedDetailedHandler((ISyncSlave, SyncerStatus, string) response)
        {
            syncStatusChangedDetailedSubject.OnNext(response);
        }
        private void DataChangedHandler(Type dataTypeChanged)
        {
            dataChangedSubject.OnNext(dataTypeChanged);
        }

        public async Task StopSyncer()
        {
            if (source != null)
            {
                source.Cancel();
                source.Dispose();
                source = null;
            }
            
        }

        /// <summary>
        /// Cancels a running update loop, then releases subscriptions and subjects.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed) 
                return;
            source?.Cancel();

            if (subs != null)
            {
                foreach (var sub in subs)
                {
                    sub.Dispose();

                }

                subs.Clear();
            }

            if (syncStatusChangedSubject != null)
            {
                syncStatusChangedSubject.Dispose();
            }

            if (syncStatusChangedDetailedSubject != null)
            {
                syncStatusChangedDetailedSubject.Dispose();
            }

            if (dataChangedSubject != null)
            {
                dataChangedSubject.Dispose();
            }

            IsDisposed = true;

    }
    }
}
