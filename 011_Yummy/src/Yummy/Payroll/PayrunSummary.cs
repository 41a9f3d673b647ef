using Yummy.Types;

namespace Yummy.Payroll;

/// <summary>
/// A pay run of one payroll week: when it is paid, how many payslips it made for how many
/// employees, and their gross wages.
/// </summary>
public record PayrunSummary(DateTime PaymentDate, YummyWeek PayrollWeek, int PayslipCount, int EmployeeCount, decimal GrossWage)
{
	/// <summary>
	/// A week not yet paid is taken to be paid on its last day.
	/// </summary>
	public static DateTime GetDefaultPayDate(YummyWeek week) => week.EndDate;

	/// <summary>
	/// The pay run the pending pays of a week would make, paid on the week's default pay date: a
	/// payslip for each pending pay, the employees among them, and their rough wages added up (a
	/// pay with no rough wage adds nothing).
	/// </summary>
	public static PayrunSummary FromPaysPending(YummyWeek week, IEnumerable<EmployeePayPendingLocation> pays) =>
		new(GetDefaultPayDate(week), week, pays.Count(), pays.Select(a => a.EmployeeId).Distinct().Count(), pays.Sum(a => a.ApproxWage ?? 0m));

	/// <summary>
	/// A placeholder for the end of financial year pay event, paid on 30 June of the year ending,
	/// with no payslips.
	/// </summary>
	public static PayrunSummary CreateEmptyEofyRun(int fyEnding)
	{
		var paymentDate = new DateTime(fyEnding, 6, 30);
		return new PayrunSummary(paymentDate, YummyWeek.FromDate(paymentDate), 0, 0, 0);
	}
}

/// <summary>
/// An employee with work in a payroll week that no payslip covers yet, with a rough wage.
/// </summary>
public record EmployeePayPending(YummyWeek PayrollWeek, int EmployeeId, string EmployeeName, decimal? ApproxWage,
	int ContractorId, string ContractorName);
