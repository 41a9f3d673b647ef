/*
 * Change-tracking local store of employee summaries with lookup by employee id.
 */
using Yummy.Client.DataStore;
using Yummy.Employees;

namespace Yummy.Client.Employees
{
	public interface IEmployeeLocalStore: IChangeTrackingMergeableDatastore<EmployeeSummary>
	{
		Task<EmployeeSummary> Get(int employeeId);
	}
}
