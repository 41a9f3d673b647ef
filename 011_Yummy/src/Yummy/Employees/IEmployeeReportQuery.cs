using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Report queries over hours worked, expiring records and pay variables.
/// </summary>
public interface IEmployeeReportQuery
{
	/// <summary>
	/// hourLimit and daysInPeriod set the threshold and the window measured back from asOfDate (by
	/// default 304 hours in 56 days, the eight weeks the people screen reports on).
	/// </summary>
	Task<ResultMessage<IEnumerable<AccumulatedHoursRecord>>> GetAccumulatedHoursAsync(DateTime asOfDate, int hourLimit = 304, int daysInPeriod = 56);
	Task<ResultMessage<IEnumerable<EmployeeWeeklyHoursRecord>>> GetWeeklyHoursAsync(DateTime periodStart, DateTime periodEnd, int[] employeeIds);
	/// <summary>
	/// days is how far ahead of now to look for records that expire.
	/// </summary>
	Task<ResultMessage<IEnumerable<EmployeeExpiryRecord>>> GetExpiring(int days);
	Task<ResultMessage<IEnumerable<EmployeePayVarsReport>>> GetPayVars(DateTime asOfDate);
}
