using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IPickingResourcesPageQuery
{
    Task<PickingResourcesPageSnapshot> GetAsync(OrgSumm organisation, CancellationToken cancellationToken = default);
}
