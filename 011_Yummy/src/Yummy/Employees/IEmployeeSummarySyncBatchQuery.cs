/*
 * Pulls EmployeeSummary sync batches keyed by int, either as a full snapshot or as changes since a
 * time, each with a fresh flag and a request time.
 */
using System;
using System.Threading.Tasks;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Employees
{
	public interface IEmployeeSummarySyncBatchQuery
	{
		Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullSnapshotAsync(bool fresh, DateTimeOffset requestedAt);
		Task<ResultMessage<SyncBatch<EmployeeSummary, int>>> PullChangesAsync(DateTimeOffset since, bool fresh, DateTimeOffset requestedAt);
	}
}
