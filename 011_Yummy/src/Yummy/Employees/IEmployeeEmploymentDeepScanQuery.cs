/*
 * Returns a deep employment scan payload for one employee id.
 */
using Yummy.Employees.Employment;

namespace Yummy.Employees;

public interface IEmployeeEmploymentDeepScanQuery
{
	Task<EmployeeEmploymentDeepScanPayload> DeepScanEmploymentAsync(int employeeId);
}
