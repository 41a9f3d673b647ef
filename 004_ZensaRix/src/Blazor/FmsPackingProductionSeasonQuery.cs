using NorraRel.Farm.Contracts;
using Talredex.Central;
using Yummy.Logging;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace ZensaRix.Blazor;

/// <summary>
/// The Production page's packing season, read through the loaded farm's punnet issue query.
/// </summary>
public sealed class FmsPackingProductionSeasonQuery(FmsBlazorHostState hostState, ILoggerFacade logger) : IPackingProductionSeasonQuery
{
    /// <summary>
    /// Null when no farm is loaded or the read fails; the page then shows no packing.
    /// </summary>
    public async Task<PunnetPackingSeasonPerformanceWindowRead?> GetSeasonPerformanceAsync(OrgSumm organisation, YummySeason season, CancellationToken cancellationToken = default)
    {
        var query = hostState.Runtime.PunnetIssueQuery;
        if (query is null) return null;
        try
        {
            return await query.GetPunnetPackingSeasonPerformanceWindowAsync(season);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return null;
        }
    }
}
