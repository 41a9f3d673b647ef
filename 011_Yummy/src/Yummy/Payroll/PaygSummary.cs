namespace Yummy.Payroll;

/// <summary>
/// A payee's payment summary for a financial year with one employer: the year-to-date totals with
/// the personal details that a pay event reports them under. Tax is held negative, as on payslips.
/// </summary>
public class PaygSummary
{
	public int EmployeeId { get; set; }
	public int ContractorId { get; set; }
	public long? TaxFileNumber { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public DateTime? DateOfBirth { get; set; }
	public string Email { get; set; }
	public string AddrHomeStreet { get; set; }
	public string AddrHomeSuburb { get; set; }
	public string AddrHomeState { get; set; }
	public string AddrHomePostcode { get; set; }
	public DateTime? PaymentStartDate { get; set; }
	public DateTime? PaymentEndDate { get; set; }
	public bool IsWorkingHoliday { get; set; }
	public decimal GrossYTD { get; set; }
	public decimal TaxYTD { get; set; }
	public decimal SuperYTD { get; set; }
}
