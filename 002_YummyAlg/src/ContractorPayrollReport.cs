using Yummy.Types;

namespace Yummy.Payroll;

/// <summary>
/// One contractor's payroll costs for one week as the farm pays them: the gross wages with the
/// super, supervision (the contractor's commission) and workcover on top, GST on that subtotal,
/// and rent added after GST, as in ContractorBusinessPayrollReport.
/// </summary>
public class ContractorPayrollReport
{
	public ContractorPayrollReport(int contractorId, string contractorName, YummyWeek week, decimal gross, decimal super,
		decimal supervision, decimal workCover, decimal rent, decimal gstRate)
	{
		ContractorId = contractorId;
		ContractorName = contractorName;
		Week = week;
		Gross = gross;
		Super = super;
		Supervision = supervision;
		WorkCover = workCover;
		Rent = rent;
		GSTRate = gstRate;
	}

	public int ContractorId { get; private set; }
	public string ContractorName { get; private set; }
	public YummyWeek Week { get; private set; }
	public decimal Gross { get; private set; }
	public decimal Super { get; private set; }
	public decimal Supervision { get; private set; }
	public decimal WorkCover { get; private set; }
	public decimal Rent { get; private set; }
	public decimal GSTRate { get; private set; }

	public decimal SubTotal => Gross + Super + Supervision + WorkCover;
	public decimal GstAmount => SubTotal * GSTRate;
	public decimal TotalCalculated => SubTotal + GstAmount + Rent;
}
