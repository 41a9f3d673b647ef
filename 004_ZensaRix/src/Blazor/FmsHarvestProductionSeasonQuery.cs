using NorraRel.Farm.Contracts;
using Talredex.Central;
using Yummy.Agronomy;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.Blazor;

/// <summary>
/// The harvested block-unit season that the packing prediction works from, read through the
/// loaded farm's production query.
/// </summary>
public sealed class FmsHarvestProductionSeasonQuery(FmsBlazorHostState hostState, ILoggerFacade logger) : IHarvestProductionSeasonQuery
{
    /// <summary>
    /// Null when no farm is loaded or the read fails, as when the season has no window.
    /// </summary>
    public async Task<BlockUnitProductionSeasonWindowRead?> GetBlockUnitHarvestSeasonWindowAsync(OrgSumm organisation, YummySeason season, CancellationToken cancellationToken = default)
    {
        var query = hostState.Runtime.ProductionQuery;
        if (query is null) return null;
        try
        {
            return await query.GetBlockUnitProductionSeasonWindowAsync(season);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return null;
        }
    }
}
