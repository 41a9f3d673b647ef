/*
 * Implements the packing season query by reporting no performance data: every call completes at
 * once with null, whatever organisation or season is given.
 */
using Talredex.Central;
using NorraRel.Farm.Contracts;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Services;

public sealed class EmptyPackingProductionSeasonQuery
    : IPackingProductionSeasonQuery
{
    public Task<PunnetPackingSeasonPerformanceWindowRead?> GetSeasonPerformanceAsync(
        OrgSumm organisation,
        YummySeason season,
        CancellationToken cancellationToken = default)
        => Task.FromResult<PunnetPackingSeasonPerformanceWindowRead?>(null);
}
