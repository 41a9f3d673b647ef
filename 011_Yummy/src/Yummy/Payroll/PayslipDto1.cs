namespace Yummy.Payroll;

/// <summary>
/// The first transfer shape of a payslip (the payslip1 routes): a payslip's fields as plain
/// settable properties, turned into a Payslip with ToReal.
/// </summary>
public class PayslipDto1
{
	public int PayslipId { get; set; }
	public DateTime CreatedAt { get; set; }
	public int EmployeeId { get; set; }
	public int ContractorId { get; set; }
	public int? RecruiterId { get; set; }
	public bool Finalised { get; set; }
	public DateTime PayPeriodStart { get; set; }
	public DateTime PayPeriodEnd { get; set; }
	public DateTime PaymentDate { get; set; }
	public string? Notes { get; set; }
	public string? SuperFund { get; set; }
	public string? SuperMemberNumber { get; set; }
	public string? EmployeeName { get; set; }
	public string? TaxType { get; set; }
	public string? EmploymentBasisCode { get; set; }
	public int? ClassificationLevel { get; set; }
	public List<PayslipItem> PayslipItems { get; set; } = [];

	public Payslip ToReal() => new(PayslipId, CreatedAt, EmployeeId, ContractorId, RecruiterId, Finalised,
		PayPeriodStart, PayPeriodEnd, PaymentDate, Notes, SuperFund, SuperMemberNumber, EmployeeName, TaxType,
		EmploymentBasisCode, ClassificationLevel, PayslipItems);
}
