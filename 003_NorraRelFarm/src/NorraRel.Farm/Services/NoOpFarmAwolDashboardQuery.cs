using Talredex.Central;
using Yummy.Dashboard;

namespace NorraRel.Farm.Services;

/// <summary>
/// Farm host default used until a concrete AWOL dashboard query is wired for the
/// embedded connection. Concrete results should be provided through the normal
/// service registration path.
/// </summary>
public sealed class NoOpFarmAwolDashboardQuery : IFarmAwolDashboardQuery
{
    /// <summary>
    /// Returns a summary whose three date fields all equal workDate, with zero counts and empty
    /// contractor and worker lists, so the dashboard renders an empty day.
    /// </summary>
    public Task<AwolDashboardSummaryPayload> GetSummaryAsync(
        OrgSumm organisation,
        DateOnly workDate,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(new AwolDashboardSummaryPayload(
            workDate,
            workDate,
            workDate,
            0,
            0,
            0,
            Array.Empty<AwolContractorSummary>(),
            Array.Empty<AwolWorkerRow>()));
    }
}
