using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Report queries over hours worked, expiring records and pay variables.
/// </summary>
public interface IEmployeeReportQuery
{
	/// <summary>
	/// hourLimit and daysInPeriod set the threshold and the window measured back from asOfDate.
	/// </summary>
	Task<ResultMessage<IEnumerable<AccumulatedHoursRecord>>> GetAccumulatedHoursAsync(DateTime asOfDate, int hourLimit, int daysInPeriod);
	Task<ResultMessage<IEnumerable<EmployeeWeeklyHoursRecord>>> GetWeeklyHoursAsync(DateTime periodStart, DateTime periodEnd, int[] employeeIds);
	/// <summary>
	/// days is how far ahead of now to look for records that expire.
	/// </summary>
	Task<ResultMessage<IEnumerable<EmployeeExpiryRecord>>> GetExpiring(int days);
	Task<ResultMessage<IEnumerable<EmployeePayVarsReport>>> GetPayVars(DateTime asOfDate);
}
