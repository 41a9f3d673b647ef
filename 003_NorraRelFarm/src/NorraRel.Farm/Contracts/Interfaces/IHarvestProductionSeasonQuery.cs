using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IHarvestProductionSeasonQuery
{
    Task<BlockUnitProductionSeasonWindowRead?> GetBlockUnitHarvestSeasonWindowAsync(OrgSumm organisation, YummySeason season, CancellationToken cancellationToken = default);
}
