namespace Yummy.Payroll;

/// <summary>
/// A row of a payee's pay item totals as stored against a payslip; PayeeItemTotal is the same
/// without the keys.
/// </summary>
public record PayeeItemTotalRecord(int PayslipId, int EmployeeId, int ContractorId, int PayslipItemTypeId,
	decimal? Quantity, decimal Amount, decimal? HoursWorked);
