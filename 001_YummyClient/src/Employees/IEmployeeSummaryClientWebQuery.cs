using Yummy.Employees;
using Yummy.Sync;

namespace Yummy.Client.Employees
{
  /// <summary>
  /// The server's employee summaries: the whole list, and the change-tracking pulls the employee
  /// sync runs on.
  /// </summary>
  public interface IEmployeeSummaryClientWebQuery : IChangeTrackingQuery<EmployeeSummary>
  {
    Task<IEnumerable<EmployeeSummary>> GetAllAsync();
  }
}
