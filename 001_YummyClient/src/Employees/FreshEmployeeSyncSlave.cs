/*
 * Keeps employee summaries in a persistent datastore and an in-memory store in step with the
 * server. A full pull fetches a snapshot that replaces everything. A change pull fetches a delta
 * since the stored sync time, falling back to a snapshot when no sync time exists or the server
 * reports an expired cursor. Both paths go through PullBatch, which marks the syncer Busy,
 * fetches, applies the batch, works out the new status, raises DataChanged and records metrics.
 * Every status change goes through UpdateSyncStatus, which publishes on both the plain and the
 * detailed status streams.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Employees;

public class FreshEmployeeSyncSlave : IFreshSyncSlave
{
    /// <summary>
    /// Compared case-insensitively with each batch's domain in ApplyBatch; a batch for any other
    /// domain is rejected before the stores are touched.
    /// </summary>
    private const string Domain = "employee";

    private readonly IMergeableDatastore<EmployeeSummary> store;
    private readonly IMergeableMemoryStore<EmployeeSummary, int> memstore;
    private readonly YummyWebApiClient webapi;
    private readonly IEmployeeSummarySyncBatchQuery query;
    private readonly ILoggerFacade logger;
    private readonly Subject<SyncerStatus> statusChangedSubject = new();
    private readonly Subject<(ISyncSlave Syncer, SyncerStatus newStatus, string message)> statusChangedDetailedSubject = new();
    private readonly Subject<Type> dataChangedSubject = new();
    /// <summary>
    /// Stays NeedsSyncing until a pull or RefreshStatus sets something else.
    /// </summary>
    private SyncerStatus syncroStatus = SyncerStatus.NeedsSyncing;

    public FreshEmployeeSyncSlave(
        IMergeableDatastore<EmployeeSummary> store,
        IMergeableMemoryStore<EmployeeSummary, int> memstore,
        YummyWebApiClient webapi,
        IEmployeeSummarySyncBatchQuery query,
        ILoggerFacade logger,
        TimeSpan maxTimeOffline,
        TimeSpan refreshPeriod,
        string title)
    {
        this.store = store;
        this.memstore = memstore;
        this.webapi = webapi;
        this.query = query;
        this.logger = logger;
        MaxTimeOffline = maxTimeOffline;
        RefreshPeriod = refreshPeriod;
        Title = title;
    }

    /// <summary>
    /// Only an offline limit of exactly zero counts; 30 seconds gives TotalMinutes 0.5, so that
    /// syncer is not treated as needing a permanent connection.
    /// </summary>
    public bool RequiresPermanentConnection => MaxTimeOffline.TotalMinutes == 0;

    public TimeSpan RefreshPeriod { get; set; } = TimeSpan.Zero;

    public TimeSpan MaxTimeOffline { get; }

    public string Title { get; }

    public IObservable<SyncerStatus> SyncStatusChanged => statusChangedSubject.AsObservable();

    public IObservable<(ISyncSlave Syncer, SyncerStatus Status, string Reason)> SyncStatusChangedDetailed => statusChangedDetailedSubject.AsObservable();

    public IObservable<Type> DataChanged => dataChangedSubject.AsObservable();

    /// <summary>
    /// The setter publishes on every assignment, even when the value is unchanged; RefreshStatus
    /// does its own comparison to avoid that.
    /// </summary>
    public SyncerStatus SyncroStatus
    {
        get => syncroStatus;
        private set
        {
            syncroStatus = value;
            statusChangedSubject.OnNext(value);
        }
    }

    public async Task<DateTimeOffset?> GetLastSyncTime()
    {
        return await store.GetSyncTimeAsync();
    }

    public async Task<ResultMessage> HardReset()
    {
        // Clearing the sync time means the next PullChanges finds it null and pulls a full
        // snapshot.
        await store.ClearSyncInfo();
        await store.ClearAsync();
        memstore.Clear();
        UpdateSyncStatus(SyncerStatus.NeedsSyncing, "Reset");
        return ResultMessage.EmptySuccess;
    }

    public async Task<ResultMessage> PullAll()
    {
        var requestedAt = DateTimeOffset.UtcNow;
        // Always a snapshot, which empties both stores before applying the result.
        return ToResultMessage(await PullSnapshot(requestedAt, fresh: false, pullMode: nameof(PullAll)));
    }

    public async Task<ResultMessage> PullChanges()
    {
        var requestedAt = DateTimeOffset.UtcNow;
        return ToResultMessage(await PullChanges(requestedAt, fresh: false, pullMode: nameof(PullChanges)));
    }

    /// <summary>
    /// Same delta logic as PullChanges, but with the fresh flag passed to the query. On success,
    /// the batch's timing, domain and freshness are returned as text instead of being discarded.
    /// </summary>
    public async Task<ResultMessage<SyncFreshnessResult>> PullFreshChanges()
    {
        var requestedAt = DateTimeOffset.UtcNow;
        var result = await PullChanges(requestedAt, fresh: true, pullMode: nameof(PullFreshChanges));
        if (!result.Success)
        {
            return ResultMessage<SyncFreshnessResult>.Fail(result.Message);
        }

        var batch = result.Result;
        return ResultMessage<SyncFreshnessResult>.Succeed(
            new SyncFreshnessResult(batch.RequestedAt, batch.ServerAsOf, batch.Domain, batch.Freshness.ToString()),
            string.Empty);
    }

    public async Task RefreshStatus()
    {
        // Skipped while a pull is running, so a status check cannot overwrite Busy in the middle
        // of a sync.
        if (syncroStatus == SyncerStatus.Busy)
        {
            return;
        }

        var newStatus = await SyncUtil.WotsMyStatus(this, webapi);
        if (syncroStatus != newStatus)
        {
            UpdateSyncStatus(newStatus);
        }
    }

    private async Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullChanges(DateTimeOffset requestedAt, bool fresh, string pullMode)
    {
        var lastSyncTime = await store.GetSyncTimeAsync();
        // No sync time means nothing has been applied since the last reset, so a delta has no
        // starting point.
        if (lastSyncTime is null)
        {
            return await PullSnapshot(requestedAt, fresh, pullMode);
        }

        return await PullBatch(
            requestedAt,
            fresh,
            pullMode,
            () => query.PullChangesAsync(lastSyncTime.Value, fresh, requestedAt),
            resetBeforeApply: false);
    }

    private Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullSnapshot(DateTimeOffset requestedAt, bool fresh, string pullMode)
    {
        return PullBatch(
            requestedAt,
            fresh,
            pullMode,
            () => query.PullSnapshotAsync(fresh, requestedAt),
            resetBeforeApply: true);
    }

    /// <summary>
    /// The fetch delegate lets delta and snapshot pulls share one path for status, error handling
    /// and metrics. resetBeforeApply is true only for snapshots.
    /// </summary>
    private async Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullBatch(
        DateTimeOffset requestedAt,
        bool fresh,
        string pullMode,
        Func<Task<ResultMessage<SyncBatch<EmployeeSummary, int>>>> fetch,
        bool resetBeforeApply)
    {
        var metrics = SyncMetrics.Start(webapi);
        SyncerStatus newStatus;

        // Set before the fetch so RefreshStatus leaves the status alone until this call ends.
        UpdateSyncStatus(SyncerStatus.Busy, SyncerStatus.Busy.ToString());

        try
        {
            var result = await fetch();
            if (!result.Success || result.Result is null)
            {
                // The status after a failed fetch comes from SyncUtil.WotsMyStatus rather than a
                // fixed value.
                newStatus = await SyncUtil.WotsMyStatus(this, webapi);
                UpdateSyncStatus(newStatus, result.Message);
                SyncMetrics.Completed(
                    logger,
                    metrics,
                    Title,
                    nameof(FreshEmployeeSyncSlave),
                    nameof(EmployeeSummary),
                    pullMode,
                    success: false,
                    errorMessage: result.Message);
                return ResultMessage<SyncBatch<EmployeeSummary, int>>.Fail(result.Message);
            }

            SyncMetrics.ApiCompleted(metrics);
            var batch = result.Result;
            // Only a delta can fall back here; a snapshot passes resetBeforeApply true, so the
            // fallback happens at most once. The snapshot call then handles status and metrics
            // itself.
            if (batch.CursorExpired && !resetBeforeApply)
            {
                return await PullSnapshot(requestedAt, fresh, pullMode);
            }

            var applyResult = await ApplyBatch(batch, resetBeforeApply);
            if (!applyResult.Success)
            {
                newStatus = await SyncUtil.WotsMyStatus(this, webapi);
                UpdateSyncStatus(newStatus, applyResult.Message);
                SyncMetrics.Completed(
                    logger,
                    metrics,
                    Title,
                    nameof(FreshEmployeeSyncSlave),
                    nameof(EmployeeSummary),
                    pullMode,
                    success: false,
                    recordCount: batch.Changes?.Count,
                    errorMessage: applyResult.Message);
                return ResultMessage<SyncBatch<EmployeeSummary, int>>.Fail(applyResult.Message);
            }

            UpdateSyncStatus(SyncerStatus.UpToDate, string.Empty);
            // A snapshot always raises DataChanged, even when empty, because it cleared the
            // stores. A delta raises it only when it carried changes.
            if (resetBeforeApply || batch.Changes.Count > 0)
            {
                dataChangedSubject.OnNext(typeof(EmployeeSummary));
            }

            SyncMetrics.Completed(
                logger,
                metrics,
                Title,
                nameof(FreshEmployeeSyncSlave),
                nameof(EmployeeSummary),
                pullMode,
                success: true,
                recordCount: batch.Changes.Count(a => a.Operation == SyncChangeOperation.Upsert),
                deletedCount: batch.Changes.Count(a => a.Operation == SyncChangeOperation.Delete),
                message: fresh ? "fresh" : null);
            return ResultMessage<SyncBatch<EmployeeSummary, int>>.Succeed(batch, string.Empty);
        }
        catch (Exception ex)
        {
            // The exception is passed on so the computed status can take it into account.
            newStatus = await SyncUtil.WotsMyStatus(this, webapi, ex);
            UpdateSyncStatus(newStatus, ex.Message);
            logger.Error(ex);
            SyncMetrics.Completed(
                logger,
                metrics,
                Title,
                nameof(FreshEmployeeSyncSlave),
                nameof(EmployeeSummary),
                pullMode,
                success: false,
                errorMessage: ex.Message);
            return ResultMessage<SyncBatch<EmployeeSummary, int>>.Fail("Failed to sync EmployeeSummary: " + ex.Message);
        }
    }

    /// <summary>
    /// Both checks run before anything is cleared or merged, so a rejected batch leaves the stores
    /// as they were. Upserts whose value is null are dropped.
    /// </summary>
    private async Task<ResultMessage> ApplyBatch(SyncBatch<EmployeeSummary, int> batch, bool resetBeforeApply)
    {
        if (!string.Equals(batch.Domain, Domain, StringComparison.OrdinalIgnoreCase))
        {
            return ResultMessage.Fail($"Unexpected sync domain '{batch.Domain}'");
        }

        if (batch.Changes.Where(a => a.Operation == SyncChangeOperation.Delete).ToList().Count > 0)
        {
            return ResultMessage.Fail("Employee fresh sync does not yet support hard delete tombstones");
        }

        var employees = batch.Changes
            .Where(a => a.Operation == SyncChangeOperation.Upsert)
            .Select(a => a.Value)
            .Where(a => a is not null)
            .ToList();

        // After this clear, a failed merge leaves the store empty with no sync time, so the next
        // PullChanges falls back to a snapshot.
        if (resetBeforeApply)
        {
            await store.ClearSyncInfo();
            await store.ClearAsync();
            memstore.Clear();
        }

        // An empty list skips the merge, but the sync time still moves to the batch's ServerAsOf.
        if (employees.Count > 0 && !await store.MergeAsync(employees))
        {
            return ResultMessage.Fail("Merging employee summaries to datastore failed");
        }

        // Written only after the merge succeeds; it becomes the start point of the next delta.
        await store.SetSyncTimeAsync(batch.ServerAsOf);

        // A snapshot loads the memory store outright. A delta merges into it only if it is already
        // initialized; otherwise it stays unloaded.
        if (resetBeforeApply)
        {
            memstore.LoadAll(employees);
        }
        else if (memstore.Initialized)
        {
            memstore.Merge(employees);
        }

        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// Drops the batch and keeps only success or the failure message, for the public pull methods.
    /// </summary>
    private static ResultMessage ToResultMessage(ResultMessage<SyncBatch<EmployeeSummary, int>> result)
    {
        if (!result.Success)
        {
            return ResultMessage.Fail(result.Message);
        }

        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// The plain stream is published first (through the property), then the detailed tuple with
    /// this syncer and the message.
    /// </summary>
    private void UpdateSyncStatus(SyncerStatus newStatus, string message = "")
    {
        SyncroStatus = newStatus;
        statusChangedDetailedSubject.OnNext((this, newStatus, message));
    }
}
