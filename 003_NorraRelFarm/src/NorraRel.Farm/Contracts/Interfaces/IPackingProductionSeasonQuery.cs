using Talredex.Central;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IPackingProductionSeasonQuery
{
    Task<PunnetPackingSeasonPerformanceWindowRead?> GetSeasonPerformanceAsync(OrgSumm organisation, YummySeason season, CancellationToken cancellationToken = default);
}
