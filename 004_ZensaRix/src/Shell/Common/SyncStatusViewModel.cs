/*
 * Turns the state of a sync master, which is a set of download syncers, and an event syncer that
 * uploads, into bindable progress values, per-syncer rows and a status sentence. Start starts the
 * uploader and subscribes to per-syncer status changes. It then rebuilds the rows, pulls once and
 * leaves a 30-second refresh loop running until Stop or Dispose. TryToSync and HardReset push,
 * then pull, under the same isSyncing guard that enables both commands. Upload progress arrives
 * separately as ProgressMessage envelopes on the UI message stream.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.Types;
using Yummy.Client.EventStore;
using Yummy.Client.Sync;
using Yummy.Sync;

namespace ZensaRix.Shell.Common
{
    public class SyncStatusViewModel : BindableBase
    {
        Yummy.Sync.ISyncMaster syncMaster;
        Yummy.Client.EventStore.IEventSyncer eventSyncer;
        Yummy.Types.IMessageStream uiStream;
        /// <summary>
        /// Holds the text of the latest failed attempt. It is emptied when an attempt begins and
        /// when a download succeeds, and SyncInformation shows it.
        /// </summary>
        private string lastAttemptMessage = string.Empty;
        private string currentSyncOperation = string.Empty;
        /// <summary>
        /// Blocks overlapping Start, TryToSync and HardReset calls and drives CanRetry for both
        /// commands.
        /// </summary>
        private bool isSyncing = false;
        private bool isDisposed = false;
        ObservableCollection<SyncStatusVM> syncStatusVMs;
        /// <summary>
        /// Keeps updateLooper going. Start sets it; Stop and Dispose clear it.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Set only by MarkDownloadSyncSucceeded. While it is null, SyncInformation uses its
        /// never-synced wording.
        /// </summary>
        private DateTime? lastSyncedAt;
        private DateTime? lastAttemptAt;
        private IDisposable? syncStatusSubscription;
        private int uploadSyncProgress;
        private string uploadSyncMessage;
        private Yummy.Sync.SyncerStatus uploadSyncStatus;
        private Yummy.Sync.SyncerStatus syncStatus;
        private readonly Yummy.Logging.ILoggerFacade logger;
        /// <summary>
        /// The last error message logged, so that a repeated status message from a failing syncer
        /// is logged once.
        /// </summary>
        private string lastmessage = "";

        /// <summary>
        /// Fills in fixed sample values without any services or commands.
        /// </summary>
        public SyncStatusViewModel()
        {
            this.uploadSyncProgress = 80;
            this.DownloadSyncProgress = 20;
            this.lastSyncedAt = DateTime.Now.AddMinutes(-20);
            this.SyncStatus = Yummy.Sync.SyncerStatus.Bad;
        }

        public SyncStatusViewModel(Yummy.Sync.ISyncMaster syncMaster
            , Yummy.Client.EventStore.IEventSyncer eventSyncer
            , Yummy.Types.IMessageStream uiStream
            , Yummy.Logging.ILoggerFacade logger)
        {
            this.eventSyncer = eventSyncer ?? throw new ArgumentNullException(nameof(eventSyncer));
            this.syncMaster = syncMaster;
            this.uiStream = uiStream;
            this.logger = logger;
            uiStream.Subscribe<Yummy.Client.App.ProgressMessage>(UpdateUploadMessage);

            syncStatusVMs = new ObservableCollection<SyncStatusVM>();
            // Both commands share CanRetry, so both are disabled while any operation runs.
            this.RetryCommand = new DelegateCommand(ExecuteRetry, CanRetry);
            this.HardResetCommand = new DelegateCommand(ExecuteHardReset, CanRetry);
        }

        public ObservableCollection<SyncStatusVM> SyncStatusVMs => syncStatusVMs;

        public Yummy.Sync.ISyncMaster SyncMaster => syncMaster;
        public int UploadSyncProgress
        {
            get { return uploadSyncProgress; }
            set { uploadSyncProgress = value; OnPropertyChanged(nameof(UploadSyncProgress)); }
        }
        public string UploadSyncMessage
        {
            get => uploadSyncMessage;
            set { uploadSyncMessage = value; OnPropertyChanged(nameof(UploadSyncMessage)); }
        }
        public Yummy.Sync.SyncerStatus UploadSyncStatus
        {
            get => uploadSyncStatus;
            set { uploadSyncStatus = value; OnPropertyChanged(nameof(UploadSyncStatus)); }
        }

        public Yummy.Sync.SyncerStatus SyncStatus
        {
            get => syncStatus;
            set
            {
                // SyncInformation depends on the status, so it is announced together with it.
                if (value != syncStatus)
                {
                    syncStatus = value;
                    OnPropertyChanged(nameof(SyncStatus));
                    OnPropertyChanged(nameof(SyncInformation));
                }
            }
        }

        public int DownloadSyncProgress { get; private set; }
        public string SyncProgressMessage { get; private set; }
        public string SyncInformation
        {
            get
            {
                // While an operation runs or the overall status is Bad, only the operation text
                // shows, falling back to "Syncing...".
                if (isSyncing || SyncStatus == Yummy.Sync.SyncerStatus.Bad)
                {
                    return string.IsNullOrWhiteSpace(currentSyncOperation)
                        ? "Syncing..."
                        : currentSyncOperation;
                }

                // With no recorded success, the checks run in order: sign-in, then the latest
                // failure, then Never, then Old.
                if (lastSyncedAt == null)
                {
                    if (SyncStatus == Yummy.Sync.SyncerStatus.AuthRequired)
                        return "Sign in required before sync can continue";

                    if (lastAttemptAt != null && !string.IsNullOrWhiteSpace(lastAttemptMessage))
                        return $"Sync attempted {FormatAge(lastAttemptAt.Value).ToLowerInvariant()}: {lastAttemptMessage}";

                    if (SyncStatus == Yummy.Sync.SyncerStatus.Never)
                        return "Never synced. Pull or reset to load local data.";

                    if (SyncStatus == Yummy.Sync.SyncerStatus.Old)
                        return "Sync required. Last sync time unknown.";

                    return "Never synced";
                }

                // Example: a last sync 5 minutes ago, status Old and no failure text give "Last
                // synced about 5 minutes ago; refresh due."
                var lastSync = FormatLastSyncedAt(lastSyncedAt.Value);
                if (SyncStatus == Yummy.Sync.SyncerStatus.OK)
                    return lastSync;

                if (!string.IsNullOrWhiteSpace(lastAttemptMessage))
                    return $"{lastSync}; latest attempt: {lastAttemptMessage}";

                if (SyncStatus == Yummy.Sync.SyncerStatus.Old)
                    return $"{lastSync}; refresh due.";

                if (SyncStatus == Yummy.Sync.SyncerStatus.Never)
                    return $"{lastSync}; sync required.";

                if (SyncStatus == Yummy.Sync.SyncerStatus.AuthRequired)
                    return $"{lastSync}; sign in required.";

                return lastSync;
            }
        }

        /// <summary>
        /// When disposed or already syncing, this returns a failed result instead of throwing. An
        /// exception from the pull is recorded and then rethrown.
        /// </summary>
        public async Task<Yummy.Types.ResultMessage> Start()
        {
            if (this.isDisposed)
            { return Yummy.Types.ResultMessage.Fail("sync status has been disposed"); }
            if (this.isSyncing)
            { return new Yummy.Types.ResultMessage(false, "already syncing"); }

            this.isSyncing = true;
            this.currentSyncOperation = "Initial sync running...";
            this.lastAttemptAt = DateTime.Now;
            this.lastAttemptMessage = string.Empty;
            this.isRunning = true;
            RetryCommand.RaiseCanExecuteChanged();
            HardResetCommand.RaiseCanExecuteChanged();

            this.eventSyncer.Start();

            // Dropping the earlier subscription stops a repeated Start from delivering each status
            // change twice.
            syncStatusSubscription?.Dispose();
            syncStatusSubscription = syncMaster.SyncStatusChangedDetailed.Subscribe(onSyncStatusChanged);

            // Rows are built before the pull, so status changes during the pull find their row by
            // title.
            setupSyncVMs();
            
            try
            {
                var syncResult = await this.syncMaster.PullChanges();
                RecordSyncResult(syncResult);
                this.syncMaster.KeepSyncersUpdated();
                // The refresh loop is started without being awaited, and only when the pull did
                // not throw.
                _ = updateLooper();

                return syncResult;
            }
            catch (Exception ex)
            {
                SyncProgressMessage = ex.Message;
                lastAttemptMessage = ex.Message;
                throw;
            }
            finally
            {
                // Clears the busy state and refreshes both commands whether the pull succeeded or
                // threw.
                this.isSyncing = false;
                this.currentSyncOperation = string.Empty;
                RetryCommand.RaiseCanExecuteChanged();
                HardResetCommand.RaiseCanExecuteChanged();
                raiseSyncy();
            }
        }

        /// <summary>
        /// The loop checks isRunning only between 30-second waits, so it can run one more refresh
        /// after Stop.
        /// </summary>
        public async Task Stop()
        {
            if (isDisposed) return;

            isRunning = false;
            eventSyncer?.Stop();

            if (syncMaster != null)
                await syncMaster.StopSyncer();
        }

        /// <summary>
        /// After this runs, isDisposed makes later Dispose and Stop calls return at once, and makes
        /// Start return a failure.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            isRunning = false;

            if (syncStatusSubscription != null)
            {
                syncStatusSubscription.Dispose();
                syncStatusSubscription = null;
            }

            this.syncMaster?.StopSyncer();
            eventSyncer?.Stop();
            syncMaster?.Dispose();
        }

        /// <summary>
        /// Pushes pending local events, then pulls. Unlike Start, it keeps exceptions as message
        /// text and does not rethrow them.
        /// </summary>
        public async Task TryToSync()
        {
            if (isSyncing) return;

            isSyncing = true;
            currentSyncOperation = "Pulling latest changes...";
            lastAttemptAt = DateTime.Now;
            lastAttemptMessage = string.Empty;
            RetryCommand.RaiseCanExecuteChanged();
            HardResetCommand.RaiseCanExecuteChanged();
            setupSyncVMs();
            try
            {
                await this.eventSyncer.SyncAllNow(false);
                var pullResult = await this.syncMaster.PullChanges();
                RecordSyncResult(pullResult);
            }
            catch (Exception ex)
            {
                SyncProgressMessage = ex.Message;
                lastAttemptMessage = ex.Message;
            }
            finally
            {
                isSyncing = false;
                currentSyncOperation = string.Empty;
            }

            RetryCommand.RaiseCanExecuteChanged();
            HardResetCommand.RaiseCanExecuteChanged();
            raiseSyncy();
        }

        /// <summary>
        /// Pushes pending local events, resets through the sync master, then pulls everything
        /// again. Errors are kept as message text, as in TryToSync.
        /// </summary>
        public async Task HardReset()
        {
            if (isSyncing) return;

            isSyncing = true;
            currentSyncOperation = "Resetting and pulling all data...";
            lastAttemptAt = DateTime.Now;
            lastAttemptMessage = string.Empty;
            RetryCommand.RaiseCanExecuteChanged();
            HardResetCommand.RaiseCanExecuteChanged();
            setupSyncVMs();

            try
            {
                await this.eventSyncer.SyncAllNow(false);
                await this.syncMaster.HardReset();
                // This change is published only by raiseSyncy at the end of the method.
                DownloadSyncProgress = 0;
                var syncResult = await this.syncMaster.PullChanges();
                RecordSyncResult(syncResult);
            }
            catch (Exception ex)
            {
                SyncProgressMessage = ex.Message;
                lastAttemptMessage = ex.Message;
            }
            finally
            {
                isSyncing = false;
                currentSyncOperation = string.Empty;
            }

            RetryCommand.RaiseCanExecuteChanged();
            HardResetCommand.RaiseCanExecuteChanged();
            raiseSyncy();
        }

        /// <summary>
        /// The overall status is read from the sync master, not taken from the single change. A
        /// change that moves progress to 100 counts as a completed download. Example: with 3
        /// syncers, progress goes from 66 to 100 when the third reports OK, so lastSyncedAt is set.
        /// Later changes while progress is already 100 do not set it again.
        /// </summary>
        void onSyncStatusChanged((ISyncSlave syncer, SyncerStatus status, string message) change)
        {
            SyncStatus = syncMaster.SyncStatus;
            SyncProgressMessage = change.message;
            var nextDownloadSyncProgress = CalculateDownloadProgress();
            var syncedCompleted = DownloadSyncProgress < 100 && nextDownloadSyncProgress == 100;
            DownloadSyncProgress = nextDownloadSyncProgress;

            // Changes from syncers that have no row are ignored, apart from the overall values
            // above.
            var syncVM = syncStatusVMs.FirstOrDefault(a => a.Title == change.syncer.Title);
            if (syncVM != null)
            {
                syncVM.Status = change.status;
                syncVM.Message = change.message;
                if(syncVM.SyncedBad){
                    // A failing syncer's message is recorded and logged only when it is not empty
                    // and differs from the last one logged.
                    if( change.message != lastmessage && !string.IsNullOrEmpty( change.message) ){
                        lastAttemptAt = DateTime.Now;
                        lastAttemptMessage = change.message;
                        logger.Error(change.message);
                        lastmessage = change.message;
                    }
                }
            }
            if (syncedCompleted)
            {
                MarkDownloadSyncSucceeded();
            }
            raiseSyncy();
        }

        /// <summary>
        /// Rebuilds the rows sorted by title, each starting with an empty message and a value of 0,
        /// then refreshes the overall status and progress.
        /// </summary>
        void setupSyncVMs()
        {
            this.syncStatusVMs.Clear();
            foreach (var syncer in syncMaster.Syncers.OrderBy(a=>a.Title))
            {
                this.syncStatusVMs.Add(new SyncStatusVM (syncer.Title, syncer.SyncroStatus, "", 0));
            }
            SyncStatus = syncMaster.SyncStatus;
            DownloadSyncProgress = CalculateDownloadProgress();
            raiseSyncy();
        }


        /// <summary>
        /// Reacts only to the "Sync upload" job. 100 gives OK. 0 or any other positive value,
        /// including values above 100, gives Bad with that progress; for example, 45 shows 45 and
        /// Bad. A negative value shows 0, Never, and the message appended.
        /// </summary>
        async void UpdateUploadMessage(Yummy.Types.IEnvelope<Yummy.Client.App.ProgressMessage> progressEnv)
        {
            var progress = progressEnv.TBody;
            if (progress.Job == "Sync upload")
            {
                UploadSyncMessage = $"{eventSyncer.Unsynced} to sync";
                if (progress.ProgressPercent == 100)
                {
                    UploadSyncProgress = progress.ProgressPercent;
                    UploadSyncStatus = Yummy.Sync.SyncerStatus.OK;
                }
                else if (progress.ProgressPercent == 0)
                {
                    UploadSyncProgress = progress.ProgressPercent;
                    UploadSyncStatus = Yummy.Sync.SyncerStatus.Bad;
                }
                else if (progress.ProgressPercent > 0)
                {
                    UploadSyncProgress = progress.ProgressPercent;
                    UploadSyncStatus = Yummy.Sync.SyncerStatus.Bad;
                }
                else
                {
                    UploadSyncProgress = 0;
                    UploadSyncStatus = Yummy.Sync.SyncerStatus.Never;
                    UploadSyncMessage = $"{eventSyncer.Unsynced} to sync. {progress.Message}";
                }
            }
        }

        /// <summary>
        /// Every 30 seconds it refreshes all syncers at the same time and updates the status and
        /// progress. A failure is logged and the loop goes on. DownloadSyncProgress has no change
        /// notification of its own, so its new value reaches bindings through raiseSyncy at the
        /// start of the next pass.
        /// </summary>
        private async Task updateLooper()
        {
            while (isRunning)
            {
                try
                {
                    raiseSyncy();

                    await Task.WhenAll(syncMaster.Syncers.Select(a => a.RefreshStatus()));
                    SyncStatus = syncMaster.SyncStatus;
                    DownloadSyncProgress = CalculateDownloadProgress();
                }
                catch (Exception ex)
                {
                    logger.Warn("FMS sync status refresh failed: {0}", ex.Message);
                    logger.Error(ex);
                }

                await Task.Delay(30 * 1000);
            }

        }

        /// <summary>
        /// Gives the share of syncers with status OK as a whole-number percentage, using integer
        /// division: 1 of 3 gives 33. With no syncers it gives 100.
        /// </summary>
        private int CalculateDownloadProgress()
        {
            var total = syncMaster.Syncers.Count();
            if (total == 0)
                return 100;
            return syncMaster.Syncers.Count(a => a.SyncroStatus == SyncerStatus.OK) * 100 / total;
        }

        /// <summary>
        /// Counts as a success only when the result succeeded and the overall status is OK. In any
        /// other case the result's message becomes the failure text, even when the result itself
        /// succeeded.
        /// </summary>
        private void RecordSyncResult(Yummy.Types.ResultMessage result)
        {
            SyncStatus = syncMaster.SyncStatus;
            DownloadSyncProgress = CalculateDownloadProgress();

            if (result.Success && SyncStatus == Yummy.Sync.SyncerStatus.OK)
            {
                MarkDownloadSyncSucceeded();
                return;
            }

            lastAttemptMessage = result.Message;
        }

        private void MarkDownloadSyncSucceeded()
        {
            lastSyncedAt = DateTime.Now;
            lastAttemptMessage = string.Empty;
        }

        private string FormatLastSyncedAt(DateTime value)
        {
            return "Last synced " + FormatAge(value).ToLowerInvariant();
        }

        /// <summary>
        /// Checks from the shortest age up. 90 seconds gives "about 1 minute ago". 3h25m gives 34
        /// tenths, so "about 3.4 hours ago". From 10 hours, a time on the previous calendar date
        /// gives "yesterday", and one on another date under a day old gives whole hours. Days round
        /// up, so 2.2 days gives "about 3 days ago". A future time falls into the first check.
        /// </summary>
        private string FormatAge(DateTime value)
        {
            var diff = DateTime.Now - value;
            var diffDays = (int)Math.Ceiling(diff.TotalDays);
            if (diff.TotalSeconds < 40)
                return "a few seconds ago";
            if (diff.TotalMinutes < 2)
                return "about 1 minute ago";
            if (diff.TotalHours < 1)
                return $"about {(int)diff.TotalMinutes} minutes ago";
            if (diff.TotalHours < 1.5)
                return "about 1 hour ago";
            if (diff.TotalHours < 10.0)
                return $"about {(int)(diff.TotalHours * 10) / 10f:F1} hours ago";
            if (value.Date == DateTime.Today.AddDays(-1))
                return "yesterday";
            if (diff.TotalDays < 1)
                return $"about {(int)diff.TotalHours} hours ago";
            if (diffDays < 7)
                return $"about {diffDays} days ago";
            return $"on {value.ToShortDateString()}";
        }

        /// <summary>
        /// DownloadSyncProgress and SyncProgressMessage are plain auto-properties, so bindings see
        /// their changes only through this method.
        /// </summary>
        private void raiseSyncy()
        {
            OnPropertyChanged(nameof(SyncInformation));
            OnPropertyChanged(nameof(DownloadSyncProgress));
            OnPropertyChanged(nameof(SyncProgressMessage));
        }

        public DelegateCommand RetryCommand { get; private set; }
        public DelegateCommand HardResetCommand { get; private set; }

        private async void ExecuteRetry()
        {
            // Checks the guard again here, because the command can still be invoked while CanRetry
            // is false.
            if (CanRetry() == false)
                return;

            await this.TryToSync();
        }

        //Can Execute
        private bool CanRetry()
        {
            return isSyncing == false;
        }
        private async void ExecuteHardReset()
        {
            if (CanRetry() == false)
                return;

            await this.HardReset();
        }
    }
}
