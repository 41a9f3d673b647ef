/*
 * Returns a dashboard summary payload for one organisation and work date, cancellable.
 */
using Talredex.Central;
using System.Threading;
using System.Threading.Tasks;

namespace Yummy.Dashboard;

public interface IFarmAwolDashboardQuery
{
	Task<AwolDashboardSummaryPayload> GetSummaryAsync(OrgSumm organisation, DateOnly workDate, CancellationToken cancellationToken = default);
}
