using Talredex.Central;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

/// <summary>
/// Reads the farm's season start month from the planning start month of its blocks-setup
/// locations: the suggested location first, else the first location.
/// </summary>
public sealed class FarmReportContextQuery(IBlocksSetupPageQuery blocksQuery) : IFarmReportContextQuery
{
    public async Task<FarmReportContext> GetAsync(OrgSumm organisation, DateOnly asAtDate, CancellationToken cancellationToken = default)
    {
        if (organisation is null)
        {
            return FarmReportContext.Default;
        }

        var index = await blocksQuery.GetIndexAsync(organisation, asAtDate, cancellationToken);
        var locations = index?.Locations ?? [];
        var location = locations.FirstOrDefault(l => l.LocationId == index?.SuggestedLocationId) ?? locations.FirstOrDefault();
        return FarmReportContext.FromSeasonStartMonth(location?.PlanningStartMonth);
    }
}
