/*
 * Defines the farm dashboard's data shapes: an immutable snapshot record, a query interface that
 * builds or invalidates a snapshot for one organisation and work date, and payload records for
 * status, activity and session data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Talredex.Central;
using Talredex.Dashboard;

namespace Yummy.Dashboard;

public sealed record FarmDashboardSnapshot(
    string SchemaVersion,
    string SnapshotId,
    DateOnly WorkDate,
    DateTimeOffset GeneratedAt,
    DateTimeOffset? DataAsOf,
    string? OrganisationName,
    string OrganisationCode,
    DashboardFreshnessState FreshnessState,
    bool RefreshInProgress,
    TimeSpan? SuggestedRetryDelay,
    IReadOnlyList<DashboardMessage> Messages,
    IReadOnlyList<DashboardTile> Tiles)
{
    /// <summary>
    /// SchemaVersion is not checked against this value here.
    /// </summary>
    public const string CurrentSchemaVersion = "1.0";
}

public interface IFarmDashboardSnapshotQuery
{
    Task<FarmDashboardSnapshot> GetSnapshotAsync(
        OrgSumm organisation,
        DateOnly workDate,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The default body does nothing and returns a completed task, so an implementation with
    /// nothing to discard need not override it.
    /// </summary>
    Task InvalidateSnapshotAsync(
        OrgSumm organisation,
        DateOnly workDate,
        CancellationToken cancellationToken = default) => Task.CompletedTask;
}

public sealed record FarmDashboardStatusSummaryPayload(
    string Status,
    string Detail,
    DateTimeOffset? OldestListSync);

public sealed record FarmDashboardActivityBreakdownPayload(
    IReadOnlyList<FarmOperationsActivitySummary> Activities);

/// <summary>
/// HostGroups defaults to null, so callers with only a flat session list can omit it.
/// </summary>
public sealed record FarmDashboardSessionListPayload(
    IReadOnlyList<FarmOperationsSessionSummary> Sessions,
    IReadOnlyList<FarmDashboardSessionHostGroup>? HostGroups = null);

/// <summary>
/// The counts are stored as given, and nothing here ties SessionCount to Sessions.Count.
/// </summary>
public sealed record FarmDashboardSessionHostGroup(
    string OrganisationCode,
    string OrganisationName,
    int SessionCount,
    int ActiveSessionCount,
    int WorkerCount,
    IReadOnlyList<FarmOperationsSessionSummary> Sessions);
