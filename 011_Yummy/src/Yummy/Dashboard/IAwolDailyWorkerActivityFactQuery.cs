/*
 * Reads daily worker activity facts between two DateOnly bounds, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Yummy.Dashboard;

public interface IAwolDailyWorkerActivityFactQuery
{
	Task<IReadOnlyList<AwolDailyWorkerActivityFact>> GetFactsAsync(DateOnly windowStart, DateOnly windowEnd, CancellationToken cancellationToken = default);
}
