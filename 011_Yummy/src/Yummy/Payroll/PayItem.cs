namespace Yummy.Payroll;

/// <summary>
/// A pay line as generated for a worker's session or read from a payslip, before it is grouped
/// into payslips. PayItemTypeId is one of PayslipItemTypes.
/// </summary>
public record PayItem(
	int ContractorId,
	int EmployeeId,
	int? SessionId,
	DateTime? WorkDate,
	int PayItemTypeId,
	int? ActivityId,
	int? LocationId,
	string Description,
	string UnitName,
	string UnitMeasure,
	decimal? Quantity,
	decimal? Rate,
	decimal Amount,
	decimal? HoursWorked) : IPayCost
{
	int ICost.CostTypeId => PayItemTypeId;
	decimal ICost.Cost => Amount;
}
