/*
 * Reads entitlement balances for a given list of workers as of one work date, cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Yummy.Dashboard;

public interface IAwolEmployeeEntitlementBalanceQuery
{
	Task<IReadOnlyList<AwolEmployeeEntitlementBalance>> GetBalancesAsync(DateOnly workDate, IReadOnlyList<AwolWorkerIdentity> workers, CancellationToken cancellationToken = default);
}
