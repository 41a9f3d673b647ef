/*
 * Supplies a dashboard snapshot for today in which every count and total is zero, the activity,
 * location and session lists are empty, and a single informational alert says no query is
 * registered. A null organisation gives placeholder name and code rather than an exception.
 */
using Talredex.Central;
using NorraRel.Farm.Contracts;
using Yummy.Dashboard;

namespace NorraRel.Farm.Services;

public sealed class EmptyFarmOperationsDashboardQuery : IFarmOperationsDashboardQuery
{
    public Task<FarmOperationsDashboardSnapshot> GetTodayAsync(
        OrgSumm organisation,
        CancellationToken cancellationToken = default)
    {
        // One reading of the local clock gives both the snapshot date and its timestamp, so the
        // two agree.
        var now = DateTimeOffset.Now;

        return Task.FromResult(new FarmOperationsDashboardSnapshot(
            DateOnly.FromDateTime(now.Date),
            now,
            organisation?.Name ?? "No farm selected",
            organisation?.Code ?? "farm",
            0,
            0,
            0,
            0,
            0m,
            0m,
            0m,
            "Outers",
            null,
            "Not connected",
            null,
            Array.Empty<FarmOperationsActivitySummary>(),
            Array.Empty<FarmOperationsLocationWorkSummary>(),
            Array.Empty<FarmOperationsSessionSummary>(),
            new[]
            {
                new FarmOperationsAlert(
                    "Info",
                    "Dashboard query not registered",
                    "The host has not supplied a Farm operations dashboard query yet.")
            }));
    }
}
