using Talredex.Central;
using Talredex.Dashboard;
using Yummy.Dashboard;

namespace NorraRel.Farm.Services;

/// <summary>
/// Answers with a snapshot that has no tiles and says why, until the host registers its own
/// dashboard query.
/// </summary>
public sealed class EmptyFarmDashboardSnapshotQuery : IFarmDashboardSnapshotQuery
{
    public Task<FarmDashboardSnapshot> GetSnapshotAsync(
        OrgSumm organisation,
        DateOnly workDate,
        CancellationToken cancellationToken = default)
    {
        var now = DateTimeOffset.Now;
        var organisationCode = organisation?.Code ?? "farm";
        return Task.FromResult(new FarmDashboardSnapshot(
            FarmDashboardSnapshot.CurrentSchemaVersion,
            $"{organisationCode}:{workDate:yyyy-MM-dd}:empty",
            workDate,
            now,
            null,
            organisation?.Name,
            organisationCode,
            DashboardFreshnessState.NotAvailable,
            false,
            null,
            [new DashboardMessage("Info", "Dashboard query not registered", "The host has not supplied a Farm dashboard snapshot query yet.")],
            []));
    }
}
