/*
 * Turns a generic dashboard snapshot, made of versioned tiles with JSON payloads, into one flat
 * farm-operations snapshot. Each supported tile is matched by id, deserialized into a typed
 * payload, and its named metrics overwrite local defaults; a repeated id overwrites earlier
 * values, except alerts, which accumulate. A non-optional tile whose payload cannot be parsed
 * becomes a warning alert instead. Snapshot-level messages become alerts only when no alerts tile
 * was seen, and session host groups are rebuilt from the session list when the payload supplies
 * none.
 */
using System.Text.Json;
using Talredex.Dashboard;
using Yummy.Dashboard;

namespace NorraRel.Farm.Contracts;

public static class FarmOperationsDashboardSnapshotAdapter
{
    public static FarmOperationsDashboardSnapshot FromDashboardSnapshot(FarmDashboardSnapshot snapshot)
    {
        // These defaults are what the result carries for any tile that is absent, unsupported or
        // unreadable.
        var alerts = new List<FarmOperationsAlert>();
        var hasAlertTile = false;
        var activities = Array.Empty<FarmOperationsActivitySummary>();
        var locationWork = Array.Empty<FarmOperationsLocationWorkSummary>();
        var sessions = Array.Empty<FarmOperationsSessionSummary>();
        var sessionHostGroups = Array.Empty<FarmDashboardSessionHostGroup>();
        var activeSessions = 0;
        // Null rather than 0, so a missing participant metric stays distinguishable from a
        // reported zero.
        int? activeSessionParticipants = null;
        var recentSessions = 0;
        int? sessionParticipants = null;
        var workers = 0;
        var workersActiveNow = 0;
        // Without a workforce tile, counts are labelled "participants" and flagged as possibly
        // overlapping. The overlap flags only become false once a metric's label is recognised as
        // counting unique workers.
        var workersActiveNowLabel = "participants";
        var workersLabel = "participants";
        var workersActiveNowMayOverlap = true;
        var workersMayOverlap = true;
        decimal estimatedWorkerHours = 0;
        // Starts true, but the Any below gives false when the payload has no breakdowns at all.
        var hasAmbiguousLocationWorkerCounts = true;
        decimal kilosPicked = 0;
        var outers = 0m;
        var outersProductLabel = "Outers";
        decimal? rubbishPercent = null;
        decimal? reportedPickingCost = null;
        // Stays "Unknown" unless a sync-health tile is read.
        var status = "Unknown";
        DateTimeOffset? oldestListSync = null;

        foreach (var tile in snapshot.Tiles)
        {
            if (!IsSupported(tile))
            {
                continue;
            }

            try
            {
                // Switching on Id alone means a tile's id and type are never cross-checked; ids
                // not listed here are skipped silently.
                switch (tile.Id)
                {
                    case "today-workforce":
                    {
                        var payload = Deserialize<DashboardMetricSummaryPayload>(tile);
                        // The cast truncates, so a value of 3.7 becomes 3; a missing metric
                        // becomes 0.
                        activeSessions = (int)GetMetricValue(payload, "active-sessions");
                        // Null is kept when the metric is absent, unlike the counts above.
                        activeSessionParticipants = GetMetricIntValue(payload, "active-session-participants");
                        recentSessions = (int)GetMetricValue(payload, "recent-sessions");
                        sessionParticipants = GetMetricIntValue(payload, "session-participants");
                        var activeWorkers = GetMetric(payload, "active-workers");
                        var totalWorkers = GetMetric(payload, "total-workers");
                        workersActiveNow = (int)(activeWorkers?.Value ?? 0);
                        workers = (int)(totalWorkers?.Value ?? 0);
                        // A non-blank label is lowercased, e.g. "Unique Workers" becomes "unique
                        // workers"; otherwise the current label is kept.
                        workersActiveNowLabel = string.IsNullOrWhiteSpace(activeWorkers?.Label)
                            ? workersActiveNowLabel
                            : activeWorkers.Label.ToLowerInvariant();
                        workersLabel = string.IsNullOrWhiteSpace(totalWorkers?.Label)
                            ? workersLabel
                            : totalWorkers.Label.ToLowerInvariant();
                        // A missing worker metric counts as possibly overlapping, since
                        // IsUniqueWorkerMetric returns false for null.
                        workersActiveNowMayOverlap = !IsUniqueWorkerMetric(activeWorkers);
                        workersMayOverlap = !IsUniqueWorkerMetric(totalWorkers);
                        estimatedWorkerHours = GetMetricValue(payload, "estimated-worker-hours");
                        // True if any location's workers metric is missing or not labelled as
                        // unique.
                        hasAmbiguousLocationWorkerCounts = payload.Breakdowns.Any(breakdown =>
                            !IsUniqueWorkerMetric(GetBreakdownMetric(breakdown, "workers")));
                        // One summary per breakdown, in payload order; missing workers or hours
                        // metrics become 0.
                        locationWork = payload.Breakdowns.Select(breakdown => new FarmOperationsLocationWorkSummary(
                            breakdown.Label,
                            (int)GetBreakdownMetricValue(breakdown, "workers"),
                            GetBreakdownMetricValue(breakdown, "estimated-worker-hours"))).ToArray();
                        break;
                    }
                    case "today-picked":
                    {
                        var payload = Deserialize<DashboardMetricSummaryPayload>(tile);
                        kilosPicked = GetMetricValue(payload, "kilos-picked");
                        var outerMetric = GetMetric(payload, "outers-picked");
                        outers = outerMetric?.Value ?? 0;
                        // Unlike the worker labels, this label keeps its case and always falls
                        // back to "Outers".
                        outersProductLabel = string.IsNullOrWhiteSpace(outerMetric?.Label)
                            ? "Outers"
                            : outerMetric.Label;
                        rubbishPercent = GetMetric(payload, "rubbish-percent")?.Value;
                        var pickingCost = GetMetric(payload, "picking-cost")?.Value;
                        // A zero picking cost is treated as not reported: both 0 and a missing
                        // metric yield null.
                        reportedPickingCost = pickingCost == 0 ? null : pickingCost;
                        break;
                    }
                    case "sync-health":
                    {
                        var payload = Deserialize<FarmDashboardStatusSummaryPayload>(tile);
                        status = payload.Status;
                        oldestListSync = payload.OldestListSync;
                        break;
                    }
                    case "alerts":
                    {
                        // Set before deserializing, so even a malformed alerts tile suppresses the
                        // message fallback further down.
                        hasAlertTile = true;
                        var payload = Deserialize<DashboardAlertListPayload>(tile);
                        // Appended rather than replaced, so warnings added for earlier unreadable
                        // tiles are kept.
                        alerts.AddRange(payload.Alerts.Select(alert =>
                            new FarmOperationsAlert(alert.Severity, alert.Title, alert.Detail)));
                        break;
                    }
                    case "activity-breakdown":
                    {
                        var payload = Deserialize<FarmDashboardActivityBreakdownPayload>(tile);
                        activities = payload.Activities.ToArray();
                        break;
                    }
                    case "sessions":
                    {
                        var payload = Deserialize<FarmDashboardSessionListPayload>(tile);
                        sessions = payload.Sessions.ToArray();
                        // A null HostGroups becomes empty, which later triggers the fallback
                        // grouping.
                        sessionHostGroups = (payload.HostGroups ?? Array.Empty<FarmDashboardSessionHostGroup>()).ToArray();
                        break;
                    }
                }
            }
            catch (JsonException)
            {
                // Only JSON failures are caught, including the empty-payload case raised by
                // Deserialize. Optional tiles fail silently; others add a warning titled with the
                // tile's own title.
                if (tile.Importance != DashboardTileImportance.Optional)
                {
                    alerts.Add(new FarmOperationsAlert(
                        "Warning",
                        $"{tile.Title} unavailable",
                        "This dashboard tile could not be read by this version of FMS."));
                }
            }
        }

        // Message is a compatibility fallback; never show it alongside a normal alerts tile.
        if (!hasAlertTile)
        {
            // Messages are appended after any tile-derived warnings.
            alerts.AddRange(snapshot.Messages.Select(message =>
                new FarmOperationsAlert(message.Severity, message.Title, message.Detail)));
        }

        // DataAsOf falls back to GeneratedAt when the source has no data timestamp.
        FarmOperationsDashboardSnapshot farmOperationsSnapshot =
            new(
                snapshot.WorkDate,
                snapshot.DataAsOf ?? snapshot.GeneratedAt,
                snapshot.OrganisationName,
                snapshot.OrganisationCode,
                activeSessions,
                recentSessions,
                workersActiveNow,
                workers,
                estimatedWorkerHours,
                kilosPicked,
                outers,
                outersProductLabel,
                reportedPickingCost,
                status,
                oldestListSync,
                activities,
                locationWork,
                sessions,
                alerts)
            {
                RefreshInProgress = snapshot.RefreshInProgress,
                StatusMessage = GetStatusMessage(snapshot),
                SuggestedRetryDelay = snapshot.SuggestedRetryDelay,
                RubbishPercent = rubbishPercent,
                ActiveWorkerCountLabel = workersActiveNowLabel,
                WorkerCountLabel = workersLabel,
                WorkerCountMayOverlap = workersActiveNowMayOverlap,
                TotalWorkerCountMayOverlap = workersMayOverlap,
                LocationWorkerCountsMayOverlap = hasAmbiguousLocationWorkerCounts,
                ActiveSessionParticipantCount = activeSessionParticipants,
                SessionParticipantCount = sessionParticipants
            };

        // Host groups from the sessions tile win; an empty or missing list is rebuilt from the
        // flattened sessions.
        farmOperationsSnapshot.SessionHostGroups = sessionHostGroups.Length == 0
            ? BuildFallbackSessionHostGroups(sessions, snapshot.OrganisationCode, snapshot.OrganisationName)
            : sessionHostGroups;
        return farmOperationsSnapshot;
    }

    /// <summary>
    /// Groups sessions by their effective organisation code and name, using the snapshot's
    /// organisation when a session's field is blank. For example, two sessions with blank
    /// organisation and one from "B" give two groups. The tuple key compares both parts, so one
    /// code with two names forms two groups. Groups are ordered by active sessions, then worker
    /// count, both descending, then by name.
    /// </summary>
    private static IReadOnlyList<FarmDashboardSessionHostGroup> BuildFallbackSessionHostGroups(
        IReadOnlyList<FarmOperationsSessionSummary> sessions,
        string organisationCode,
        string organisationName)
    {
        return sessions
            .GroupBy(session =>
            (
                Code: string.IsNullOrWhiteSpace(session.OrganisationCode)
                    ? organisationCode
                    : session.OrganisationCode,
                Name: string.IsNullOrWhiteSpace(session.OrganisationName)
                    ? organisationName
                    : session.OrganisationName
            ))
            .Select(group => new FarmDashboardSessionHostGroup(
                group.Key.Code,
                group.Key.Name,
                group.Count(),
                group.Count(session => session.IsOngoing),
                group.Sum(session => session.WorkerCount),
                group.ToArray()))
            .OrderByDescending(group => group.ActiveSessionCount)
            .ThenByDescending(group => group.WorkerCount)
            .ThenBy(group => group.OrganisationName)
            .ToArray();
    }

    /// <summary>
    /// Requires version "1", a freshness state other than Failed, and one of five tile types. Any
    /// other type is skipped before the switch, including the season picking totals tile.
    /// </summary>
    private static bool IsSupported(DashboardTile tile)
    {
        return tile.Version == "1"
               && tile.FreshnessState != DashboardFreshnessState.Failed
               && tile.Type is "metric-summary" or "status-summary" or "alert-list"
                   or "activity-breakdown" or "session-list";
    }

    /// <summary>
    /// Called without serializer options, unlike the season totals reader. A payload that
    /// deserializes to null is rethrown as JsonException, so the caller's single catch handles it.
    /// </summary>
    private static T Deserialize<T>(DashboardTile tile)
    {
        return tile.Payload.Deserialize<T>()
               ?? throw new JsonException($"Dashboard tile '{tile.Id}' payload was empty.");
    }

    /// <summary>
    /// The first metric with a matching key wins; later duplicates are ignored.
    /// </summary>
    private static DashboardMetric? GetMetric(DashboardMetricSummaryPayload payload, string key)
    {
        return payload.Metrics.FirstOrDefault(metric => metric.Key == key);
    }

    private static decimal GetMetricValue(DashboardMetricSummaryPayload payload, string key)
    {
        return GetMetric(payload, key)?.Value ?? 0;
    }

    private static int? GetMetricIntValue(DashboardMetricSummaryPayload payload, string key)
    {
        var value = GetMetric(payload, key)?.Value;
        // Truncates toward zero, e.g. 12.9 becomes 12, and keeps null when the metric is absent.
        return value.HasValue ? (int)value.Value : null;
    }

    private static DashboardMetric? GetBreakdownMetric(DashboardMetricBreakdown breakdown, string key)
    {
        return breakdown.Metrics.FirstOrDefault(metric => metric.Key == key);
    }

    private static decimal GetBreakdownMetricValue(DashboardMetricBreakdown breakdown, string key)
    {
        return GetBreakdownMetric(breakdown, key)?.Value ?? 0;
    }

    /// <summary>
    /// A metric counts as unique workers when its trimmed label contains "unique worker", or equals
    /// "workers" or "active workers", all ignoring case. A null metric or blank label gives false.
    /// </summary>
    private static bool IsUniqueWorkerMetric(DashboardMetric? metric)
    {
        if (metric is null || string.IsNullOrWhiteSpace(metric.Label))
        {
            return false;
        }

        var label = metric.Label.Trim();
        return label.Contains("unique worker", StringComparison.OrdinalIgnoreCase)
               || label.Equals("workers", StringComparison.OrdinalIgnoreCase)
               || label.Equals("active workers", StringComparison.OrdinalIgnoreCase);
    }

    private static string? GetStatusMessage(FarmDashboardSnapshot snapshot)
    {
        // Actual without a refresh in progress, and any other state, give no message.
        return snapshot.FreshnessState switch
        {
            DashboardFreshnessState.Assembling => "Dashboard assembling.",
            DashboardFreshnessState.Actual when snapshot.RefreshInProgress => "Refreshing dashboard.",
            DashboardFreshnessState.Failed => "Dashboard refresh failed.",
            _ => null
        };
    }
}
