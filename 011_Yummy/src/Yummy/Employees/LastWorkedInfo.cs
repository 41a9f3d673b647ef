using System;

namespace Yummy.Employees;

/// <summary>
/// For an employee, when they last worked, or null
/// </summary>
public class LastWorkedInfo
{
	/// <summary>
	/// Setters are private, so values are fixed after construction.
	/// </summary>
	public int EmployeeId { get; private set; }
	public DateTime? LastWorked { get; private set; }

	public LastWorkedInfo(int employeeId, DateTime? lastWorked)
	{
		EmployeeId = employeeId;
		LastWorked = lastWorked;
	}
}
