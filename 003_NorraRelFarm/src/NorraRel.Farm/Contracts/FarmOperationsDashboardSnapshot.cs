/*
 * Immutable record holding one work date's farm operations figures as of a given instant: session
 * and worker counts, hours, kilos and outers picked, cost, sync state, per-activity, per-location
 * and per-session summaries, and alerts. Optional extras are set through object initializers or
 * `with` copies.
 */
namespace NorraRel.Farm.Contracts;

using Yummy.Dashboard;

public sealed record FarmOperationsDashboardSnapshot(
    DateOnly WorkDate,
    DateTimeOffset AsOf,
    string OrganisationName,
    string? OrganisationCode,
    int ActiveSessionCount,
    int RecentSessionCount,
    int WorkerCount,
    int TotalWorkerCount,
    decimal EstimatedWorkerHours,
    decimal KilosPicked,
    decimal OutersPicked,
    string OuterMetricLabel,
    decimal? PickingCost,
    string SyncStatus,
    DateTimeOffset? OldestListSync,
    IReadOnlyList<FarmOperationsActivitySummary> ActivitySummaries,
    IReadOnlyList<FarmOperationsLocationWorkSummary> LocationWorkSummaries,
    IReadOnlyList<FarmOperationsSessionSummary> Sessions,
    IReadOnlyList<FarmOperationsAlert> Alerts)
{
    /// <summary>
    /// Recomputed on every read from Alerts, so Alerts must be non-null.
    /// </summary>
    public bool HasAlerts => Alerts.Count > 0;
    public bool RefreshInProgress { get; init; }
    public string? StatusMessage { get; init; }
    public TimeSpan? SuggestedRetryDelay { get; init; }
    public decimal? RubbishPercent { get; init; }
    /// <summary>
    /// Both labels fall back to "participants" unless an initializer supplies another value.
    /// </summary>
    public string WorkerCountLabel { get; init; } = "participants";
    public string ActiveWorkerCountLabel { get; init; } = "participants";
    /// <summary>
    /// These flags start as true and stay true unless an initializer sets them to false.
    /// </summary>
    public bool WorkerCountMayOverlap { get; init; } = true;
    public bool TotalWorkerCountMayOverlap { get; init; } = true;
    public bool LocationWorkerCountsMayOverlap { get; init; } = true;
    public int? SessionParticipantCount { get; init; }
    public int? ActiveSessionParticipantCount { get; init; }
    /// <summary>
    /// Unlike the other members, this has a public setter and can be replaced after construction.
    /// It starts as an empty list.
    /// </summary>
    public IReadOnlyList<FarmDashboardSessionHostGroup> SessionHostGroups { get; set; } = [];
}
