using Talredex.Central;
using Yummy.Dashboard;

namespace NorraRel.Farm.Contracts;

public interface IFarmOperationsDashboardQuery
{
    Task<FarmOperationsDashboardSnapshot> GetTodayAsync(OrgSumm organisation, CancellationToken cancellationToken = default);
}
