using Telvovo.Employees.Employment;

namespace Telvovo.Employees;

/// <summary>
/// Runs a full check of one employee's employment records.
/// </summary>
public interface IEmployeeEmploymentDeepScanQuery
{
	Task<EmployeeEmploymentDeepScanPayload> DeepScanEmploymentAsync(int employeeId);
}
