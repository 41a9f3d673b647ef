using System.Linq;

namespace Yummy.Payroll;

/// <summary>
/// A payslip with its lines, as edited and saved (see SavePayslipChangesCommand); PayslipYtd is
/// the same with its year-to-date totals.
/// </summary>
public class Payslip : IPayrollCostSource
{
	public Payslip(int payslipId, DateTime createdAt, int employeeId, int contractorId, int? recruiterId, bool finalised,
		DateTime payPeriodStart, DateTime payPeriodEnd, DateTime paymentDate, string? notes, string? superFund,
		string? superMemberNumber, string? employeeName, string? taxType, string? employmentBasisCode,
		int? classificationLevel, IEnumerable<PayslipItem> payslipItems)
	{
		PayslipId = payslipId;
		CreatedAt = createdAt;
		EmployeeId = employeeId;
		ContractorId = contractorId;
		RecruiterId = recruiterId;
		Finalised = finalised;
		PayPeriodStart = payPeriodStart;
		PayPeriodEnd = payPeriodEnd;
		PaymentDate = paymentDate;
		Notes = notes;
		SuperFund = superFund;
		SuperMemberNumber = superMemberNumber;
		EmployeeName = employeeName;
		TaxType = taxType;
		EmploymentBasisCode = employmentBasisCode;
		ClassificationLevel = classificationLevel;
		PayslipItems = payslipItems ?? [];
	}

	public int PayslipId { get; private set; }
	public DateTime CreatedAt { get; private set; }
	public int EmployeeId { get; private set; }
	public int ContractorId { get; private set; }
	public int? RecruiterId { get; private set; }
	public bool Finalised { get; private set; }
	public DateTime PayPeriodStart { get; private set; }
	public DateTime PayPeriodEnd { get; private set; }
	public DateTime PaymentDate { get; private set; }
	public string? Notes { get; private set; }
	public string? SuperFund { get; private set; }
	public string? SuperMemberNumber { get; private set; }
	public string? EmployeeName { get; private set; }
	public string? TaxType { get; private set; }
	public string? EmploymentBasisCode { get; private set; }
	public int? ClassificationLevel { get; private set; }
	public IEnumerable<PayslipItem> PayslipItems { get; private set; }

	public IEnumerable<ICost> GetCosts() => PayslipItems.Cast<ICost>();

	public IEnumerable<IPayCost> GetPayCosts() => PayslipItems.Cast<IPayCost>();

	/// <summary>
	/// The hours paid for: the quantity of each line paid by the hour (wages, shifts, leave and
	/// overtime), and the hours worked of piece-rate lines, whose quantity counts units.
	/// </summary>
	public static decimal GetPaidHours(IEnumerable<PayslipItem> items)
		=> items.Where(a => a != null).Sum(a => (PayslipItemTypes)a.PayslipItemTypeId switch
		{
			PayslipItemTypes.HourlyWage or PayslipItemTypes.PublicHoliday or PayslipItemTypes.AfternoonShift
				or PayslipItemTypes.NightShift or PayslipItemTypes.AnnualLeave or PayslipItemTypes.PersonalLeave
				or PayslipItemTypes.ToilOte or PayslipItemTypes.OvertimeWage or PayslipItemTypes.ToilOvertimeCashout
				or PayslipItemTypes.OvertimeSuperable => a.Quantity ?? 0m,
			PayslipItemTypes.PieceRateWage => a.HoursWorked ?? 0m,
			_ => 0m
		});

	/// <summary>
	/// The hours worked recorded against the lines.
	/// </summary>
	public static decimal GetWorkedHours(IEnumerable<PayslipItem> items)
		=> items.Where(a => a != null).Sum(a => a.HoursWorked ?? 0m);
}
