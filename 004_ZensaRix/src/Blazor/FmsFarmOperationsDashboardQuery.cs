/*
 * Serves farm dashboard snapshots for one organisation and work date from a single in-memory cache
 * slot, backed by a device disk cache and a background refresh. GetSnapshotAsync returns the
 * cached copy only while it is at most 30 seconds old and complete. Otherwise it starts at most
 * one refresh per key and returns a stale copy, a disk copy or an assembling placeholder with a
 * retry delay, so callers poll. A refresh asks the server API for a ready snapshot first and
 * assembles one locally when none is usable. Every cache field is read and written under one
 * semaphore.
 */
using Talredex.Central;
using Talredex.Dashboard;

using NorraRel.Farm.Contracts;

using System.Diagnostics;

using Yummy.Agronomy;
using Yummy.Dashboard;
using Yummy.Logging;
using Yummy.Performance;
using Yummy.Sync;
using Yummy.Types;

namespace ZensaRix.Blazor;

public sealed class FmsFarmOperationsDashboardQuery : IFarmOperationsDashboardQuery, IFarmDashboardSnapshotQuery
{
    /// <summary>
    /// Age up to which a cached snapshot counts as fresh. GetSnapshotAsync compares it against now
    /// minus cachedAt, so a cachedAt of DateTimeOffset.MinValue always fails the check.
    /// </summary>
    private static readonly TimeSpan FreshDuration = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Delay suggested to callers on every stale or placeholder answer, telling them when to ask
    /// again.
    /// </summary>
    private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(2);

    private readonly FmsBlazorHostState hostState;
    private readonly IFmsDashboardSnapshotDiskCache diskCache;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// One-slot semaphore that guards every mutable field below. It is awaited asynchronously
    /// everywhere, so a refresh started while it is held simply queues behind the current holder.
    /// </summary>
    private readonly SemaphoreSlim gate = new(1, 1);
    /// <summary>
    /// Keys whose next read must wait for a new refresh instead of getting a stale or disk copy.
    /// InvalidateSnapshotAsync adds a key here, and only a completed refresh in RefreshCacheAsync
    /// removes it.
    /// </summary>
    private readonly HashSet<string> invalidatedKeys = [];
    /// <summary>
    /// Identifies which organisation and date cachedSnapshot belongs to. Only one key is cached at
    /// a time, so reading a different key replaces the slot once its refresh finishes.
    /// </summary>
    private string? cachedKey;
    private DateTimeOffset cachedAt;
    private FarmDashboardSnapshot? cachedSnapshot;
    /// <summary>
    /// Key of the refresh currently in flight. RefreshCacheAsync and CompleteRefreshAsNotReadyAsync
    /// publish their result only while this still equals their own key, so clearing or replacing it
    /// discards an older refresh.
    /// </summary>
    private string? loadingKey;
    private Task? loadingTask;

    public FmsFarmOperationsDashboardQuery(FmsBlazorHostState hostState, IFmsDashboardSnapshotDiskCache diskCache, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.diskCache = diskCache;
        this.logger = logger;
    }

    /// <summary>
    /// Uses the machine's local date, then converts the generic snapshot through
    /// FarmOperationsDashboardSnapshotAdapter.
    /// </summary>
    public async Task<FarmOperationsDashboardSnapshot> GetTodayAsync(OrgSumm organisation, CancellationToken cancellationToken = default)
        => FarmOperationsDashboardSnapshotAdapter.FromDashboardSnapshot(await GetSnapshotAsync(organisation, DateOnly.FromDateTime(DateTime.Today), cancellationToken));

    public async Task<FarmDashboardSnapshot> GetSnapshotAsync(OrgSumm organisation, DateOnly workDate, CancellationToken cancellationToken = default)
    {
        // The key is the organisation code, or "farm" when there is no organisation, joined to the
        // yyyy-MM-dd work date. InvalidateSnapshotAsync and CreateEmpty build the same format, so
        // they must stay in step.
        string key = $"{organisation?.Code ?? "farm"}:{workDate:yyyy-MM-dd}";
        DateTimeOffset now = DateTimeOffset.Now;
        await gate.WaitAsync(cancellationToken);
        Task? invalidatedRefreshTask = null;
        FarmDashboardSnapshot placeholder;
        try
        {
            // A cached entry for this key is served as is only when it is fresh by age, no refresh
            // is pending and no refreshable tile is incomplete. Any failed condition starts or
            // joins a refresh and returns a Stale copy with RefreshInProgress set.
            if (cachedSnapshot is not null && cachedKey == key)
            {
                if (now - cachedAt <= FreshDuration && loadingTask is null && !HasIncompleteRefreshableTile(cachedSnapshot))
                {
                    return cachedSnapshot;
                }
                EnsureRefreshStarted(key, organisation, workDate);
                logger.Info("FMS dashboard returning memory stale snapshot for {0}; generated {1:O}; data as of {2:O}", key, cachedSnapshot.GeneratedAt, cachedSnapshot.DataAsOf);
                return cachedSnapshot with
                {
                    FreshnessState = DashboardFreshnessState.Stale,
                    RefreshInProgress = true,
                    SuggestedRetryDelay = RetryDelay
                };
            }

            // From here on nothing usable is cached for this key, so a refresh always starts or is
            // joined before the fallbacks below are chosen.
            EnsureRefreshStarted(key, organisation, workDate);
            if (invalidatedKeys.Contains(key))
            {
                // Captured under the gate so the same refresh task is awaited even if another call
                // replaces loadingTask afterwards.
                invalidatedRefreshTask = loadingTask;
            }

            // Built now, while still under the gate, so it is ready as the last fallback after the
            // disk check.
            placeholder = CreatePlaceholder(organisation, workDate, now);
        }
        finally
        {
            gate.Release();
        }

        // The wait happens after the gate is released, because the refresh must take the gate
        // itself to publish its result. If that refresh was superseded or ended not ready without
        // caching for this key, flow falls through to the disk check and the placeholder.
        if (invalidatedRefreshTask is not null)
        {
            await invalidatedRefreshTask;
            await gate.WaitAsync(cancellationToken);
            try
            {
                if (cachedSnapshot is not null && cachedKey == key)
                {
                    return cachedSnapshot;
                }
            }
            finally
            {
                gate.Release();
            }
        }

        // An invalidated key skips the disk cache, so an older device copy is not shown after an
        // explicit invalidation.
        FarmDashboardSnapshot? diskSnapshot = invalidatedKeys.Contains(key) ? null : await TryLoadDiskSnapshotAsync(key, organisation, workDate, cancellationToken);
        if (diskSnapshot is not null)
        {
            return diskSnapshot;
        }

        logger.Info("FMS dashboard returning assembling placeholder for {0}", key);
        return placeholder;
    }

    /// <summary>
    /// Resets cachedAt to MinValue so the entry never passes the freshness check, and drops a
    /// refresh in flight for this key. An older refresh that finishes later then fails its
    /// loadingKey check and does not replace the cache.
    /// </summary>
    public async Task InvalidateSnapshotAsync(OrgSumm organisation, DateOnly workDate, CancellationToken cancellationToken = default)
    {
        string key = $"{organisation?.Code ?? "farm"}:{workDate:yyyy-MM-dd}";
        await gate.WaitAsync(cancellationToken);
        try
        {
            if (cachedKey == key)
            {
                cachedAt = DateTimeOffset.MinValue;
            }

            invalidatedKeys.Add(key);

            if (loadingKey == key)
            {
                loadingKey = null;
                loadingTask = null;
            }
        }
        finally
        {
            gate.Release();
        }

        // Runs outside the gate. A failed or unreachable server trigger is only logged, so
        // invalidation itself never fails on it.
        await TryTriggerServerRefreshAsync(organisation, workDate, cancellationToken);
    }

    /// <summary>
    /// Must be called while holding the gate. A refresh already running for the same key is joined.
    /// A call for another key overwrites loadingKey, so that older refresh's result is later
    /// ignored.
    /// </summary>
    private void EnsureRefreshStarted(string key, OrgSumm? organisation, DateOnly workDate)
    {
        if (loadingTask is not null && loadingKey == key)
        {
            return;
        }

        loadingKey = key;
        // Not awaited here. The refresh runs until its first incomplete await, and its cache
        // update waits on the gate, which the caller still holds.
        loadingTask = RefreshCacheAsync(key, organisation, workDate);
    }

    private async Task RefreshCacheAsync(string key, OrgSumm? organisation, DateOnly workDate)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        FarmDashboardSnapshot snapshot;
        try
        {
            // CancellationToken.None keeps one caller's cancellation from aborting a refresh that
            // other readers share through loadingTask.
            snapshot = await LoadSnapshotAsync(organisation, workDate, CancellationToken.None);
        }
        catch (DashboardSnapshotNotReadyException notReady)
        {
            // The server reported that it is still building the snapshot. The current cache is
            // kept and marked stale, so readers keep polling.
            await CompleteRefreshAsNotReadyAsync(key, organisation, workDate, stopwatch, notReady.Snapshot);
            return;
        }
        catch (Exception ex)
        {
            // Any other failure becomes an empty Error-state snapshot that carries the exception
            // message as a warning. It is cached like a normal result but is not written to disk.
            snapshot = CreateEmpty(organisation, workDate, DateTimeOffset.Now,
                [new DashboardMessage("Warning", "Dashboard refresh failed", ex.Message)], DashboardFreshnessState.Error);
        }

        await gate.WaitAsync();
        try
        {
            if (loadingKey == key)
            {
                // cachedSnapshot may belong to another key here. In that case nothing is carried
                // over, so season totals come only from this key.
                snapshot = PreserveOptionalVisualTiles(snapshot, cachedKey == key ? cachedSnapshot : null);
                // Stamping cachedAt with the completion time starts the 30 second freshness window
                // for this result.
                cachedKey = key;
                cachedAt = DateTimeOffset.Now;
                cachedSnapshot = snapshot with
                {
                    RefreshInProgress = false,
                    SuggestedRetryDelay = null
                };
                loadingKey = null;
                loadingTask = null;
                // Only this path clears an invalidation. The not-ready path leaves the key
                // invalidated, so later first reads still wait for a real refresh.
                invalidatedKeys.Remove(key);
                logger.Info("FMS dashboard refresh completed for {0} in {1}ms; state {2}; generated {3:O}; data as of {4:O}", key, stopwatch.ElapsedMilliseconds, cachedSnapshot.FreshnessState, cachedSnapshot.GeneratedAt, cachedSnapshot.DataAsOf);
            }
        }
        finally
        {
            gate.Release();
        }

        // The disk write happens outside the gate and regardless of whether loadingKey still
        // matched.
        if (ShouldWriteDiskSnapshot(snapshot))
        {
            await diskCache.WriteAsync(snapshot);
        }
    }

    /// <summary>
    /// Leaves no loading task and sets cachedAt to MinValue, so the next GetSnapshotAsync sees a
    /// stale entry and starts another refresh. This is how polling the server continues.
    /// </summary>
    private async Task CompleteRefreshAsNotReadyAsync(string key, OrgSumm? organisation, DateOnly workDate, Stopwatch stopwatch, FarmDashboardSnapshot? serverSnapshot)
    {
        await gate.WaitAsync();
        try
        {
            if (loadingKey == key)
            {
                // With nothing cached for this key, the server's own partial snapshot is shown
                // when it has tiles and is not Assembling, Unavailable or Error. Otherwise a
                // placeholder is shown.
                if (cachedSnapshot is null || cachedKey != key)
                {
                    cachedKey = key;
                    cachedAt = DateTimeOffset.MinValue;
                    cachedSnapshot = IsUsableStaleServerSnapshot(serverSnapshot)
                        ? MarkServerSnapshotRefreshing(serverSnapshot!)
                        : CreatePlaceholder(organisation, workDate, DateTimeOffset.Now);
                }
                else
                {
                    cachedAt = DateTimeOffset.MinValue;
                    // An existing snapshot for the key is kept but flagged stale, using the
                    // server's suggested retry delay when it gives one.
                    cachedSnapshot = cachedSnapshot with
                    {
                        FreshnessState = DashboardFreshnessState.Stale,
                        RefreshInProgress = true,
                        SuggestedRetryDelay = serverSnapshot?.SuggestedRetryDelay ?? RetryDelay
                    };
                }

                loadingKey = null;
                loadingTask = null;
                logger.Info("FMS dashboard server snapshot not ready for {0} after {1}ms; keeping current snapshot and polling again. Server state {2}; tile count {3}",
                    key,
                    stopwatch.ElapsedMilliseconds,
                    serverSnapshot?.FreshnessState,
                    serverSnapshot?.Tiles?.Count ?? 0);
            }
        }
        finally
        {
            gate.Release();
        }
    }

    /// <summary>
    /// Prefers the server snapshot. A DashboardSnapshotNotReadyException from the server path is
    /// not caught here and reaches RefreshCacheAsync. A null server result, from a missing client,
    /// a failure or an unusable reply, leads to local assembly.
    /// </summary>
    private async Task<FarmDashboardSnapshot> LoadSnapshotAsync(OrgSumm? organisation, DateOnly workDateValue, CancellationToken cancellationToken = default)
    {
        FarmDashboardRuntime runtime = hostState.Runtime;
        FarmDashboardSnapshot? serverSnapshot = await TryLoadServerSnapshotAsync(runtime, organisation, workDateValue);
        if (serverSnapshot is not null)
        {
            return serverSnapshot;
        }

        Stopwatch stopwatch = Stopwatch.StartNew();
        DateTimeOffset now = DateTimeOffset.Now;
        DateTime day = workDateValue.ToDateTime(TimeOnly.MinValue);
        List<DashboardMessage> messages = [];
        LightSession[] sessions = [];
        PickedDashboardSummary pickingSummary = PickedDashboardSummary.Empty;
        DateTimeOffset? oldestListSync = null;

        // Without these runtime parts no local data can be read, so an Unavailable empty snapshot
        // is returned, which ShouldWriteDiskSnapshot keeps off disk.
        if (runtime.FarmApp is null || runtime.LightSessionQuery is null || runtime.ProductionQuery is null)
        {
            messages.Add(new DashboardMessage("Warning", "Dashboard not connected", "FMS has not finished composing the farm dashboard dependencies."));
            return CreateEmpty(organisation, workDateValue, now, messages, DashboardFreshnessState.Unavailable);
        }

        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The same date is passed as both bounds, so only sessions on the work date are
            // requested.
            ResultMessage<IEnumerable<LightSession>> sessionResult = await runtime.LightSessionQuery.GetSessionsAsync(day, day);
            if (sessionResult.SuccessWithValue)
            {
                // Ongoing sessions come first, then the most recently started.
                sessions = [.. AggregateSessions(sessionResult.Result!)
                    .OrderByDescending(item => item.IsOngoing)
                    .ThenByDescending(item => item.StartTime)];
            }
            else
            {
                // A failed query adds a Warning, which later turns the overall state into
                // PartialError.
                messages.Add(new DashboardMessage("Warning", "Sessions unavailable", string.IsNullOrWhiteSpace(sessionResult.Message) ? "The session query returned no dashboard data." : sessionResult.Message));
            }
        }
        catch (Exception ex)
        {
            messages.Add(new DashboardMessage("Warning", "Sessions unavailable", ex.Message));
        }

        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            pickingSummary = await LoadPickedSummaryAsync(runtime, workDateValue);
        }
        catch (Exception ex)
        {
            // Picking failures are added as Info, so they show in the alerts tile without changing
            // the overall state.
            messages.Add(new DashboardMessage("Info", "Picking summary unavailable", ex.Message));
        }

        if (runtime.SyncMaster is not null)
        {
            oldestListSync = await GetOldestListSyncAsync(runtime.SyncMaster);
            // Ordinary syncing is only Info; an error or any other non-idle state is a Warning.
            // Only Warning messages affect the overall state.
            if (runtime.SyncMaster.SyncStatus != SyncerStatus.Idle)
            {
                messages.Add(new DashboardMessage(
                    runtime.SyncMaster.SyncStatus == SyncerStatus.Syncing ? "Info" : "Warning",
                    "Sync is not up to date",
                    $"Current FMS sync status is {runtime.SyncMaster.SyncStatus}."));
            }
        }

        // All of the derived figures below come from the aggregated sessions, so a failed session
        // query yields zero counts and empty lists.
        LightSession[] ongoingSessions = [.. sessions.Where(item => item.IsOngoing)];
        int totalWorkerCount = sessions.Sum(item => item.WorkerCount);
        // Ongoing sessions are measured up to now, so this total grows between refreshes.
        decimal workerHours = sessions.Sum(item => EstimateWorkerHours(item, now));
        // Groups by activity id and name together, giving per activity the summed worker count and
        // the number of sessions. Rows are ordered by most workers, then by name.
        FarmOperationsActivitySummary[] activities = [.. sessions
            .GroupBy(item => new { item.ActivityId, item.ActivityName })
            .Select(group => new FarmOperationsActivitySummary(group.Key.ActivityName, group.Sum(item => item.WorkerCount), group.Count()))
            .OrderByDescending(item => item.WorkerCount)
            .ThenBy(item => item.ActivityName)];
        FarmOperationsLocationWorkSummary[] locationWorkSummaries = [.. sessions
            .GroupBy(item => new { item.LocationId, item.LocationName })
            .Select(group => new FarmOperationsLocationWorkSummary(group.Key.LocationName, group.Sum(item => item.WorkerCount), group.Sum(item => EstimateWorkerHours(item, now))))
            .OrderByDescending(item => item.WorkerCount)
            .ThenBy(item => item.LocationName)];
        FarmOperationsSessionSummary[] sessionItems = [.. sessions.Select(item => new FarmOperationsSessionSummary(
            item.SessionDescription,
            item.Table.ToString(),
            item.LocationName,
            item.DivisionName,
            item.WorkerCount,
            item.StartTime,
            item.FinishTime,
            item.IsOngoing)
        {
            OrganisationCode = item.OrgCode,
            OrganisationName = item.OrgCode
        })];

        logger.Info("FMS dashboard assembled local snapshot for {0} {1:yyyy-MM-dd} in {2}ms; sessions {3}; picking rows {4}; messages {5}",
            runtime.FarmApp.Org.Code,
            workDateValue,
            stopwatch.ElapsedMilliseconds,
            sessions.Length,
            pickingSummary.RowCount,
            messages.Count);

        // The picking cost argument is passed as the literal 0m.
        return CreateSnapshot(
            workDateValue,
            now,
            runtime.FarmApp.Org.Name,
            runtime.FarmApp.Org.Code,
            ongoingSessions.Length,
            sessions.Length,
            ongoingSessions.Sum(item => item.WorkerCount),
            totalWorkerCount,
            workerHours,
            pickingSummary.KilosPicked,
            pickingSummary.OutersPicked,
            pickingSummary.OuterMetricLabel,
            pickingSummary.RubbishPercent,
            0m,
            runtime.SyncMaster?.SyncStatus.ToString() ?? "Unknown",
            oldestListSync,
            activities,
            locationWorkSummaries,
            sessionItems,
            messages);
    }

    /// <summary>
    /// Reads the device copy for the organisation code, or "farm" when there is none. The returned
    /// copy is always marked stale with a refresh in progress.
    /// </summary>
    private async Task<FarmDashboardSnapshot?> TryLoadDiskSnapshotAsync(string key, OrgSumm? organisation, DateOnly workDate, CancellationToken cancellationToken)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        FarmDashboardSnapshot? diskSnapshot = await diskCache.TryReadAsync(organisation?.Code ?? "farm", workDate, cancellationToken);
        if (diskSnapshot is null)
        {
            logger.Info("FMS dashboard disk cache miss for {0} in {1}ms", key, stopwatch.ElapsedMilliseconds);
            return null;
        }

        FarmDashboardSnapshot staleSnapshot = MarkDiskSnapshotStale(diskSnapshot);
        await gate.WaitAsync(cancellationToken);
        try
        {
            // Seeds memory only when nothing is cached for this key. This keeps a refresh result
            // that landed during the disk read, and cachedAt of MinValue keeps the disk copy from
            // ever counting as fresh.
            if (cachedSnapshot is null || cachedKey != key)
            {
                cachedKey = key;
                cachedAt = DateTimeOffset.MinValue;
                cachedSnapshot = staleSnapshot;
            }
        }
        finally
        {
            gate.Release();
        }

        logger.Info("FMS dashboard returning disk stale snapshot for {0} in {1}ms; generated {2:O}; data as of {3:O}", key, stopwatch.ElapsedMilliseconds, staleSnapshot.GeneratedAt, staleSnapshot.DataAsOf);
        return staleSnapshot;
    }

    private static FarmDashboardSnapshot MarkDiskSnapshotStale(FarmDashboardSnapshot snapshot)
    {
        // The device-storage notice is appended to the stored messages each time a copy is read
        // from disk.
        DashboardMessage[] messages =
        [
            .. snapshot.Messages,
            new DashboardMessage("Info", "Dashboard loaded from this device", "This dashboard snapshot was loaded from local device storage while FMS refreshes the latest server data.")
        ];

        return snapshot with
        {
            FreshnessState = DashboardFreshnessState.Stale,
            RefreshInProgress = true,
            SuggestedRetryDelay = RetryDelay,
            Messages = messages
        };
    }

    /// <summary>
    /// Only Fresh, PartialError and other non-failure states are persisted, so placeholders and
    /// failed or unconnected results never replace a good device copy.
    /// </summary>
    private static bool ShouldWriteDiskSnapshot(FarmDashboardSnapshot? snapshot)
        => snapshot is not null && snapshot.FreshnessState != DashboardFreshnessState.Assembling
            && snapshot.FreshnessState != DashboardFreshnessState.Error
            && snapshot.FreshnessState != DashboardFreshnessState.Unavailable;

    /// <summary>
    /// Carries the previous season-picking-totals tile into a new snapshot that lacks one. The copy
    /// is marked Stale, which makes HasIncompleteRefreshableTile report the new snapshot as
    /// incomplete, so reads keep triggering refreshes until a snapshot brings its own totals. An
    /// Error-state previous tile is not carried over.
    /// </summary>
    private static FarmDashboardSnapshot PreserveOptionalVisualTiles(FarmDashboardSnapshot next, FarmDashboardSnapshot? previous)
    {
        if (next is null || previous?.Tiles is null || next.Tiles.Any(tile => tile.Id == "season-picking-totals"))
        {
            return next!;
        }

        DashboardTile? previousTotals = previous.Tiles.FirstOrDefault(tile =>
            tile.Id == "season-picking-totals" && tile.FreshnessState != DashboardFreshnessState.Error);
        if (previousTotals is null)
        {
            return next;
        }

        return next with
        {
            Tiles =
            [
                ..next.Tiles,
                previousTotals with
                {
                    FreshnessState = DashboardFreshnessState.Stale
                }
            ]
        };
    }

    /// <summary>
    /// Produces a snapshot with no tiles, no refresh flag and no retry delay. The identifier
    /// appends a millisecond timestamp to the cache key so each build differs.
    /// </summary>
    private static FarmDashboardSnapshot CreateEmpty(OrgSumm? organisation, DateOnly workDate, DateTimeOffset now, IReadOnlyList<DashboardMessage> messages,
        DashboardFreshnessState freshnessState = DashboardFreshnessState.Fresh) =>
        new(
            "1.0",
            $"{organisation?.Code ?? "farm"}:{workDate:yyyy-MM-dd}:{now:yyyyMMddHHmmssfff}",
            workDate,
            now,
            now,
            organisation?.Name ?? "Farm operations",
            organisation?.Code ?? "farm",
            freshnessState,
            false,
            null,
            messages,
            []);

    /// <summary>
    /// An Assembling snapshot with RefreshInProgress set and RetryDelay as the suggested delay, so
    /// clients keep polling while the refresh runs.
    /// </summary>
    private static FarmDashboardSnapshot CreatePlaceholder(OrgSumm? organisation, DateOnly workDate, DateTimeOffset now) =>
        CreateEmpty(
            organisation,
            workDate,
            now,
            [new DashboardMessage("Info", "Dashboard assembling", "FMS is loading the latest dashboard snapshot in the background.")],
            DashboardFreshnessState.Assembling) with
        {
            RefreshInProgress = true,
            SuggestedRetryDelay = RetryDelay
        };

    private static FarmDashboardSnapshot CreateSnapshot(DateOnly workDate, DateTimeOffset now, string organisationName, string organisationCode,
        int activeSessionCount, int recentSessionCount, int workerCount, int totalWorkerCount, decimal estimatedWorkerHours,
        decimal kilosPicked, decimal outersPicked, string outerMetricLabel, decimal? rubbishPercent, decimal pickingCost, string syncStatus, DateTimeOffset? oldestListSync,
        IReadOnlyList<FarmOperationsActivitySummary> activitySummaries, IReadOnlyList<FarmOperationsLocationWorkSummary> locationWorkSummaries,
        IReadOnlyList<FarmOperationsSessionSummary> sessions, IReadOnlyList<DashboardMessage> messages)
    {
        // Any Warning message turns the snapshot and its alerts tile into PartialError. Info
        // messages leave both Fresh.
        DashboardFreshnessState overallState = messages.Any(message => message.Severity == "Warning")
            ? DashboardFreshnessState.PartialError
            : DashboardFreshnessState.Fresh;

        // Builds five tiles: workforce with per-location breakdowns, picking, alerts, activity
        // breakdown and the session list. Each tile is stamped Fresh at the same moment as the
        // snapshot, except alerts, which takes the overall state.
        DashboardTile[] tiles =
        [
            DashboardTile.Create(
                "today-workforce",
                "metric-summary",
                "1",
                "Today's Workers",
                DashboardTileStability.Stable,
                DashboardTileImportance.Normal,
                DashboardFreshnessState.Fresh,
                now,
                null,
                new DashboardMetricSummaryPayload(
                    [
                        new DashboardMetric("active-sessions", "Active sessions", activeSessionCount),
                        new DashboardMetric("recent-sessions", "Recent sessions", recentSessionCount),
                        new DashboardMetric("active-workers", "Active participants", workerCount),
                        new DashboardMetric("total-workers", "Participants", totalWorkerCount),
                        new DashboardMetric("active-session-participants", "Active session participants", workerCount),
                        new DashboardMetric("session-participants", "Session participants", totalWorkerCount),
                        new DashboardMetric("estimated-worker-hours", "Estimated hours", estimatedWorkerHours, null, "h")
                    ],
                    [.. locationWorkSummaries.Select(location => new DashboardMetricBreakdown(location.LocationName,
                    [
                        new DashboardMetric("workers", "Participants", location.WorkerCount),
                        new DashboardMetric("estimated-worker-hours", "Estimated hours", location.EstimatedWorkerHours, null, "h")
                    ]))])),
            DashboardTile.Create(
                "today-picked",
                "metric-summary",
                "1",
                "Picked today",
                DashboardTileStability.Stable,
                DashboardTileImportance.Normal,
                DashboardFreshnessState.Fresh,
                now,
                null,
                new DashboardMetricSummaryPayload(
                    [
                        new DashboardMetric("kilos-picked", "Kilos", kilosPicked, null, "kg"),
                        new DashboardMetric("outers-picked", outerMetricLabel, outersPicked),
                        new DashboardMetric("rubbish-percent", "Rubbish", rubbishPercent, null, "%"),
                        new DashboardMetric("picking-cost", "Cost", pickingCost, null, "$")
                    ],
                    [])),
            DashboardTile.Create(
                "alerts",
                "alert-list",
                "1",
                "Alerts",
                DashboardTileStability.Stable,
                DashboardTileImportance.Important,
                overallState,
                now,
                null,
                new DashboardAlertListPayload(
                    [.. messages.Select(message => new DashboardAlert(message.Severity, message.Title, message.Detail))])),
            DashboardTile.Create(
                "activity-breakdown",
                "activity-breakdown",
                "1",
                "Activity Breakdown",
                DashboardTileStability.Stable,
                DashboardTileImportance.Important,
                DashboardFreshnessState.Fresh,
                now,
                null,
                new FarmDashboardActivityBreakdownPayload(activitySummaries)),
            DashboardTile.Create(
                "sessions",
                "session-list",
                "1",
                "Active And Recent Sessions",
                DashboardTileStability.Stable,
                DashboardTileImportance.Important,
                DashboardFreshnessState.Fresh,
                now,
                null,
                new FarmDashboardSessionListPayload(
                    sessions,
                    BuildSessionHostGroups(sessions, organisationCode, organisationName)))
        ];

        return new FarmDashboardSnapshot(
            "1.0",
            $"{organisationCode}:{workDate:yyyy-MM-dd}:{now:yyyyMMddHHmmssfff}",
            workDate,
            now,
            now,
            organisationName,
            organisationCode,
            overallState,
            false,
            null,
            messages,
            tiles);
    }

    /// <summary>
    /// A session with a blank organisation code or name falls back to the dashboard's own. Groups
    /// are ordered by active sessions, then workers, both descending, then by name.
    /// </summary>
    private static IReadOnlyList<FarmDashboardSessionHostGroup> BuildSessionHostGroups(IReadOnlyList<FarmOperationsSessionSummary> sessions, string organisationCode, string organisationName) =>
        [.. sessions
            .GroupBy(session => new
            {
                Code = string.IsNullOrWhiteSpace(session.OrganisationCode) ? organisationCode : session.OrganisationCode!,
                Name = string.IsNullOrWhiteSpace(session.OrganisationName) ? organisationName : session.OrganisationName!
            })
            .Select(group => new FarmDashboardSessionHostGroup(
                group.Key.Code,
                group.Key.Name,
                group.Count(),
                group.Count(session => session.IsOngoing),
                group.Sum(session => session.WorkerCount),
                group.ToArray()))
            .OrderByDescending(group => group.ActiveSessionCount)
            .ThenByDescending(group => group.WorkerCount)
            .ThenBy(group => group.OrganisationName)];

    /// <summary>
    /// Returns null when there is no API client, when the request fails, or when the reply is
    /// unusable, which makes the caller assemble locally. It throws only when the server says its
    /// snapshot is still being built.
    /// </summary>
    private async Task<FarmDashboardSnapshot?> TryLoadServerSnapshotAsync(FarmDashboardRuntime runtime, OrgSumm? organisation, DateOnly workDate)
    {
        if (runtime.ApiClient is null)
        {
            return null;
        }

        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            FarmDashboardSnapshot? snapshot = await runtime.ApiClient.GetSystemTextJsonAsync<FarmDashboardSnapshot>($"dashboard/snapshot/{workDate:yyyy-MM-dd}", 10);
            logger.Info("FMS dashboard loaded server snapshot for {0} {1:yyyy-MM-dd} in {2}ms; generated {3:O}; data as of {4:O}; state {5}",
                organisation?.Code ?? runtime.FarmApp?.Org?.Code ?? "farm",
                workDate,
                stopwatch.ElapsedMilliseconds,
                snapshot?.GeneratedAt,
                snapshot?.DataAsOf,
                snapshot?.FreshnessState);

            // Checked before usability. An Assembling reply would otherwise be judged unusable and
            // replaced by local data, instead of keeping the current data and polling.
            if (IsServerSnapshotStillAssembling(snapshot))
            {
                logger.Info("FMS dashboard server snapshot is still assembling for {0} {1:yyyy-MM-dd}; state {2}; refreshInProgress {3}; tile count {4}; incomplete tiles [{5}]. FMS will keep stale data and poll.",
                    organisation?.Code ?? runtime.FarmApp?.Org?.Code ?? "farm",
                    workDate,
                    snapshot?.FreshnessState,
                    snapshot?.RefreshInProgress ?? false,
                    snapshot?.Tiles?.Count ?? 0,
                    DescribeIncompleteRefreshableTiles(snapshot));
                throw new DashboardSnapshotNotReadyException(snapshot);
            }

            if (!IsUsableServerSnapshot(snapshot))
            {
                logger.Info("FMS dashboard ignoring unusable server snapshot for {0} {1:yyyy-MM-dd}; state {2}; tile count {3}. FMS will use local fallback.",
                    organisation?.Code ?? runtime.FarmApp?.Org?.Code ?? "farm",
                    workDate,
                    snapshot?.FreshnessState,
                    snapshot?.Tiles?.Count ?? 0);
                return null;
            }

            return snapshot;
        }
        catch (DashboardSnapshotNotReadyException)
        {
            // Rethrown so the general handler below does not turn a not-ready signal into a local
            // fallback.
            throw;
        }
        catch (Exception ex)
        {
            logger.Warn("FMS dashboard server snapshot failed for {0} {1:yyyy-MM-dd} after {2}ms; falling back to local assembly: {3}",
                organisation?.Code ?? runtime.FarmApp?.Org?.Code ?? "farm",
                workDate,
                stopwatch.ElapsedMilliseconds,
                ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Unlike the stale variant below, an Error-state server snapshot with tiles is accepted here
    /// and cached as a normal result.
    /// </summary>
    private static bool IsUsableServerSnapshot(FarmDashboardSnapshot? snapshot)
        => snapshot is not null
            && snapshot.FreshnessState != DashboardFreshnessState.Assembling
            && snapshot.FreshnessState != DashboardFreshnessState.Unavailable
            && snapshot.Tiles is not null
            && snapshot.Tiles.Count > 0;

    private static bool IsUsableStaleServerSnapshot(FarmDashboardSnapshot? snapshot)
        => snapshot is not null
            && snapshot.FreshnessState != DashboardFreshnessState.Assembling
            && snapshot.FreshnessState != DashboardFreshnessState.Unavailable
            && snapshot.FreshnessState != DashboardFreshnessState.Error
            && snapshot.Tiles is not null
            && snapshot.Tiles.Count > 0;

    private static FarmDashboardSnapshot MarkServerSnapshotRefreshing(FarmDashboardSnapshot snapshot)
        => snapshot with
        {
            FreshnessState = DashboardFreshnessState.Stale,
            RefreshInProgress = true,
            SuggestedRetryDelay = snapshot.SuggestedRetryDelay ?? RetryDelay
        };

    /// <summary>
    /// True for an Assembling state, a server-side refresh flag, or an incomplete AWOL or
    /// season-totals tile. Any of these keeps the client polling instead of accepting the reply.
    /// </summary>
    private static bool IsServerSnapshotStillAssembling(FarmDashboardSnapshot? snapshot)
        => snapshot is not null
            && (snapshot.FreshnessState == DashboardFreshnessState.Assembling
                || snapshot.RefreshInProgress
                || HasIncompleteRefreshableTile(snapshot));

    /// <summary>
    /// Also used on cached data in GetSnapshotAsync, so a snapshot holding a Stale season-totals
    /// tile is never served as fresh.
    /// </summary>
    private static bool HasIncompleteRefreshableTile(FarmDashboardSnapshot snapshot)
    {
        if (FarmAwolDashboardTileReader.IsAssembling(snapshot) || FarmSeasonPickingTotalsTileReader.IsAssembling(snapshot))
        {
            return true;
        }

        DashboardTile? seasonTotals = FarmSeasonPickingTotalsTileReader.TryGetTile(snapshot);
        return seasonTotals is { FreshnessState: DashboardFreshnessState.Stale };
    }

    /// <summary>
    /// Used only to build the log text. It lists AWOL tiles that are Assembling and season-totals
    /// tiles that are Assembling or Stale, matched by id, type and version.
    /// </summary>
    private static string DescribeIncompleteRefreshableTiles(FarmDashboardSnapshot? snapshot)
    {
        if (snapshot?.Tiles is null)
        {
            return string.Empty;
        }

        return string.Join(", ", snapshot.Tiles
            .Where(tile =>
                (IsAwolTile(tile) && tile.FreshnessState == DashboardFreshnessState.Assembling)
                || (IsSeasonPickingTotalsTile(tile) && tile.FreshnessState is DashboardFreshnessState.Assembling or DashboardFreshnessState.Stale))
            .Select(tile => $"{tile.Id}:{tile.FreshnessState}:asOf={tile.DataAsOf:O}"));
    }

    private static bool IsAwolTile(DashboardTile tile)
        => tile.Id == "awol"
            && tile.Type == "awol-summary"
            && tile.Version == "1";

    private static bool IsSeasonPickingTotalsTile(DashboardTile tile)
        => tile.Id == "season-picking-totals"
            && tile.Type == "season-picking-totals"
            && tile.Version == "1";

    /// <summary>
    /// Asks the server to rebuild the snapshot for the date with a POST. Both an unsuccessful
    /// result and an exception are logged as warnings and otherwise ignored.
    /// </summary>
    private async Task TryTriggerServerRefreshAsync(OrgSumm? organisation, DateOnly workDate, CancellationToken cancellationToken)
    {
        FarmDashboardRuntime runtime = hostState.Runtime;
        if (runtime.ApiClient is null)
        {
            return;
        }

        try
        {
            ResultMessage result = await runtime.ApiClient.PostAsync($"dashboard/snapshot/{workDate:yyyy-MM-dd}/refresh", new { }, cancellationToken, 5);
            if (!result.Success)
            {
                logger.Warn("FMS dashboard server refresh trigger failed for {0} {1:yyyy-MM-dd}: {2}",
                    organisation?.Code ?? runtime.FarmApp?.Org?.Code ?? "farm",
                    workDate,
                    result.Message);
            }
        }
        catch (Exception ex)
        {
            logger.Warn("FMS dashboard server refresh trigger failed for {0} {1:yyyy-MM-dd}: {2}",
                organisation?.Code ?? runtime.FarmApp?.Org?.Code ?? "farm",
                workDate,
                ex.Message);
        }
    }

    private sealed record PickedDashboardSummary(decimal KilosPicked, decimal OutersPicked, string OuterMetricLabel, decimal? RubbishPercent, int RowCount)
    {
        public static readonly PickedDashboardSummary Empty = new(0m, 0m, "Outers", null, 0);

        /// <summary>
        /// Rubbish rows count toward the rubbish share but not toward kilos or trays. Example:
        /// fruit rows of 60 and 35 kg plus a 5 kg rubbish row give 95 kg picked and 5 / 100 * 100 =
        /// 5.0 % rubbish. With no kilos at all the percentage is null.
        /// </summary>
        public static PickedDashboardSummary FromBlockUnitRows(IEnumerable<BlockUnitProductionDay>? rows)
        {
            BlockUnitProductionDay[] source = rows?.ToArray() ?? [];
            BlockUnitProductionDay[] fruitRows = [.. source.Where(row => !row.IsRubbish)];
            decimal rubbishKg = source.Where(row => row.IsRubbish).Sum(row => row.Kgs);
            decimal kilosPicked = fruitRows.Sum(row => row.Kgs);
            decimal totalKilos = kilosPicked + rubbishKg;
            decimal? rubbishPercent = totalKilos == 0m ? null : Math.Round(rubbishKg / totalKilos * 100m, 1);
            // The label is the outer container name carrying the most fruit kilos, pluralised, or
            // "Outers" when no row names one.
            string? outerLabel = fruitRows
                .Where(row => !string.IsNullOrWhiteSpace(row.OuterContainerName))
                .GroupBy(row => row.OuterContainerName!)
                .OrderByDescending(group => group.Sum(row => row.Kgs))
                .Select(group => group.Key)
                .FirstOrDefault();
            return new PickedDashboardSummary(
                kilosPicked,
                fruitRows.Sum(row => row.FullTrayCount),
                string.IsNullOrWhiteSpace(outerLabel) ? "Outers" : Yummy.List.PunnetType.Pluralise(outerLabel),
                rubbishPercent,
                source.Length);
        }
    }

    /// <summary>
    /// Relies on LoadSnapshotAsync having already checked that FarmApp and ProductionQuery are not
    /// null. The season comes from the work date and the organisation's season start month.
    /// </summary>
    private static async Task<PickedDashboardSummary> LoadPickedSummaryAsync(FarmDashboardRuntime runtime, DateOnly workDate)
    {
        YummySeason season = YummySeason.FromDate(workDate, runtime.FarmApp!.Org.SeasonStartMonth);
        var band = await runtime.ProductionQuery!.GetBlockUnitProductionSeasonWindowBandAsync(season, SeasonWindowBandKind.HotToday, false);
        return PickedDashboardSummary.FromBlockUnitRows(FilterRowsForWorkDate(band?.Rows, workDate));
    }

    private static IEnumerable<BlockUnitProductionDay> FilterRowsForWorkDate(IEnumerable<BlockUnitProductionDay>? rows, DateOnly workDate)
    {
        // Compares calendar dates only, so any time of day on a row still matches. Null rows give
        // an empty sequence.
        DateTime day = workDate.ToDateTime(TimeOnly.MinValue).Date;
        return rows?.Where(row => row.WorkDate.Date == day) ?? [];
    }

    /// <summary>
    /// Merges rows that describe the same session into one. Worker counts are summed, the earliest
    /// start and the latest finish are taken, and the session is ongoing if any row is. Example:
    /// rows with 3 and 2 workers starting 07:00 and 07:30 become one 5-worker session from 07:00.
    /// The finish is null when no row has one.
    /// </summary>
    private static IEnumerable<LightSession> AggregateSessions(IEnumerable<LightSession> sessions) =>
        sessions.GroupBy(item => new
        {
            item.SessionId,
            item.SessionTitle,
            item.WorkDate,
            item.DivisionCode,
            item.DivisionName,
            item.LocationId,
            item.LocationName,
            item.ActivityId,
            item.ActivityName,
            item.OrgCode,
            item.PayCalculator,
            item.Table
        }).Select(group => new LightSession(
            group.Key.SessionId, group.Key.SessionTitle, group.Key.WorkDate,
            group.Key.DivisionCode, group.Key.DivisionName, group.Key.LocationId, group.Key.LocationName,
            group.Key.ActivityId, group.Key.ActivityName, group.Key.OrgCode,
            group.Sum(item => item.WorkerCount),
            group.Min(item => item.StartTime),
            group.Where(item => item.FinishTime.HasValue).Select(item => item.FinishTime).DefaultIfEmpty().Max(),
            group.Any(item => item.IsOngoing), group.Key.PayCalculator, group.Key.Table));

    /// <summary>
    /// Open sessions run to asOf. Example: 08:00 to 10:30 with 4 workers gives 2.5 h * 4 = 10.0. An
    /// end at or before the start gives 0, and results are rounded to one decimal.
    /// </summary>
    private static decimal EstimateWorkerHours(LightSession session, DateTimeOffset asOf)
    {
        DateTimeOffset endTime = session.FinishTime ?? asOf;
        if (endTime <= session.StartTime)
        {
            return 0m;
        }

        return Math.Round((decimal)(endTime - session.StartTime).TotalHours * session.WorkerCount, 1);
    }

    private static async Task<DateTimeOffset?> GetOldestListSyncAsync(ISyncMaster syncMaster)
    {
        // Only syncers allowed at least five days offline are considered. Null is returned when
        // there are none, or when none reports a last sync time.
        ISyncSlave[] listSyncers = [.. syncMaster.Syncers.Where(item => item.MaxTimeOffline >= TimeSpan.FromDays(5))];
        if (listSyncers.Length == 0)
        {
            return null;
        }

        List<DateTimeOffset> syncTimes = [];
        foreach (ISyncSlave syncer in listSyncers)
        {
            try
            {
                DateTimeOffset? lastSync = await syncer.GetLastSyncTime();
                if (lastSync.HasValue)
                {
                    syncTimes.Add(lastSync.Value);
                }
            }
            catch
            {
                // Dashboard should still render if one syncer cannot be inspected.
            }
        }

        return syncTimes.Count == 0 ? null : syncTimes.Min();
    }

    /// <summary>
    /// Carries the server's partial snapshot from TryLoadServerSnapshotAsync through
    /// LoadSnapshotAsync to RefreshCacheAsync, which hands it to CompleteRefreshAsNotReadyAsync.
    /// </summary>
    private sealed class DashboardSnapshotNotReadyException : Exception
    {
        public DashboardSnapshotNotReadyException(FarmDashboardSnapshot? snapshot)
            : base("The dashboard snapshot is still assembling.")
        {
            Snapshot = snapshot;
        }

        public FarmDashboardSnapshot? Snapshot { get; }
    }
}
