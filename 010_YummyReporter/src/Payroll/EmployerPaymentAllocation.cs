/*
 * Produces a payment allocation report for one employer's payslips in two formats: an XML template
 * for "wpf" and a CSV template. GetReportInfos declares both templates. RunReport picks the
 * template that matches the requested format and hands the data dictionary to the shared run
 * helper; any other format yields a failed result. prepare changes that dictionary in place: it
 * reads the pay period, employer, organisation, payslips and rates, builds a payroll report, and
 * adds flag, row and total entries derived from that report's cost-centre allocations.
 */
using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.ReportTypes;
using System.IO;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.Payroll;
using Yummy.Reporter;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

public class EmployerPaymentAllocation : ITalredexEmployerPayslipsReport
{
	public const string REPORTNAME_EmployerPaymentAllocationWpf = "EmployerPaymentAllocationWpf";
	public const string REPORTNAME_EmployerPaymentAllocationCsv = "EmployerPaymentAllocationCsv";


	static public IEnumerable<ReportInfo> GetReportInfos()
	{
		// need to embed them too
		var wpfReportInfo = new ReportInfo.Builder()
			.CsXml(REPORTNAME_EmployerPaymentAllocationWpf)
			.TemplateFileName("Yummy.Reporter.Payroll.Employer.payment_allocation.xml")
			.Build();

		var csvReportInfo = new ReportInfo.Builder()
			.CsCsv(REPORTNAME_EmployerPaymentAllocationCsv)
			.TemplateFileName("Yummy.Reporter.Payroll.Employer.payment_allocation.csv")
			.Build();

		return new[] { wpfReportInfo, csvReportInfo };
	}


	private IReportingService reportingService;
	public EmployerPaymentAllocation(IReportingService reportingService)
	{
		this.reportingService = reportingService;

	}
	public string ReportName => "Payment Allocation";
	public string[] Formats => ["wpf", "csv"];
	public async Task<ResultMessage<Stream>> RunReport(
		IDictionary<string, object> data,
		string format)
	{
		// Format matching is exact and case-sensitive, so "CSV" falls through to the failure
		// branch.
		return format switch
		{
			"csv" => await ITalredexEmployerPayslipsReport.run(data, REPORTNAME_EmployerPaymentAllocationCsv, reportingService),
			"wpf" => await ITalredexEmployerPayslipsReport.run(data, REPORTNAME_EmployerPaymentAllocationWpf, reportingService),
			_ => ResultMessage<Stream>.Fail("unsupported format " + format)
		};
	}


	/// <summary>
	/// Every input is read with a direct index and a cast, so a missing key throws
	/// KeyNotFoundException and a wrong type throws InvalidCastException.
	/// </summary>
	public async Task prepare(string format, Dictionary<string, object> data)
	{
		var payStart = (DateTime)data["startDate"];
		var payEnd = (DateTime)data["endDate"];

		var employer = (Contractor)data["employer"];
		var org = ((Organisation)data["org"]);

		var payslips = (IEnumerable<PayslipDisplayViewModel>)data["payslips"];
		decimal superRate = (decimal)data["superRate"];
		decimal gstRate = (decimal)data["gstRate"];

		data["EmployerName"] = employer.GetOfficialName();
		data["endDateString"] = payEnd.ToShortDateString();

		// Internal employers get an in-house report with no GST rate; other employers get a
		// contractor report that also takes gstRate. Both use the week of the first payslip's
		// period end, so an empty payslip list throws at First.
		var report = employer.IsInternal
			? (IBusinessPayrollReport)InHousePayrollReport.FromPayslips(
				YummyWeek.FromDate(payslips.First().PayPeriodEnd),
				payslips, employer, superRate)
			: ContractorBusinessPayrollReport.FromPayslips(
				YummyWeek.FromDate(payslips.First().PayPeriodEnd),
				payslips, employer, gstRate, superRate);


		// Hourly allocations are merged first, then sorted by cost centre, location, category,
		// activity and cost type, so both row lists below come out in the same order.
		var allocations = report.CostCentres.GetAllocations().MergeHourly()
			.OrderBy(a => a.LocationCostCentreCode)
			.ThenBy(a => a.LocationName)
			.ThenBy(a => a.Category)
			.ThenBy(a => a.ActivityName)
			.ThenBy(a => a.CostTypeName)
			.ToList();

		// Each flag is true only when the allocations hold more than one distinct value, e.g. if
		// every row is in one state, doStates is false.
		data["doOrgs"] = allocations.Select(a => a.OrgCode).Distinct().Count() > 1;
		data["doStates"] = allocations.Select(a => a.State).Distinct().Count() > 1;
		data["doRegions"] = allocations.Select(a => a.Region).Distinct().Count() > 1;
		data["doGlCodes"] = allocations.Select(a => a.GlCode).Distinct().Count() > 1;
		// doCats compares distinct categories with distinct division names, e.g. three categories
		// spread over two divisions gives true.
		data["doCats"] = allocations.Select(a => a.Category).Distinct().Count() >
			allocations.Select(a => a.DivisionName).Distinct().Count();

		// Costs holds display rows with money as two-place currency in the current culture. The
		// rows list carries the same values as fixed six-decimal strings, e.g. 12.5 becomes
		// "12.500000", and also includes DivisionName.
		var costs = new List<object>();
		var rows = new List<object>();
		foreach (var alloc in allocations)
		{
			var row2 = new Dictionary<string, object>();
			row2["DivisionCode"] = alloc.DivisionCode;
			row2["State"] = alloc.State;
			row2["Region"] = alloc.Region;
			row2["LocationName"] = alloc.LocationName;
			row2["OrgCode"] = alloc.OrgCode;
			row2["Category"] = alloc.Category;
			row2["GlCode"] = alloc.GlCode;
			row2["CostTypeName"] = alloc.CostTypeName;
			row2["ActivityName"] = alloc.ActivityName;
			row2["GrossCost"] = $"{alloc.GrossCost:c2}";
			row2["HoursWorked"] = alloc.HoursWorked;
			row2["Super"] = $"{alloc.Super:c2}";
			row2["Commission"] = $"{alloc.Commission:c2}";
			row2["Workcover"] = $"{alloc.Workcover:c2}";
			row2["PayrollTax"] = $"{alloc.PayrollTax:c2}";
			row2["Subtotal"] = $"{alloc.Subtotal:c2}";
			row2["Gst"] = $"{alloc.GstAmount:c2}";
			row2["Total"] = $"{alloc.Total:c2}";
			row2["CostCentreCode"] = alloc.GetCostCentreCode(org.Code);
			costs.Add(row2);
		}

		data["Costs"] = costs;

		foreach (var alloc in allocations) {
			var row = new Dictionary<string, object>();
			row["DivisionCode"] = alloc.DivisionCode;
			row["DivisionName"] = alloc.DivisionName;
			row["State"] = alloc.State;
			row["Region"] = alloc.Region;
			row["LocationName"] = alloc.LocationName;
			row["OrgCode"] = alloc.OrgCode;
			row["Category"] = alloc.Category;
			row["GlCode"] = alloc.GlCode;
			row["CostTypeName"] = alloc.CostTypeName;
			row["ActivityName"] = alloc.ActivityName;
			row["GrossCost"] = $"{alloc.GrossCost:F6}";
			row["HoursWorked"] = alloc.HoursWorked;
			row["Super"] = $"{alloc.Super:F6}";
			row["Commission"] = $"{alloc.Commission:F6}";
			row["Workcover"] = $"{alloc.Workcover:F6}";
			row["PayrollTax"] = $"{alloc.PayrollTax:F6}";
			row["Subtotal"] = $"{alloc.Subtotal:F6}";
			row["Gst"] = $"{alloc.GstAmount:F6}";
			row["Total"] = $"{alloc.Total:F6}";
			row["CostCentreCode"] = alloc.GetCostCentreCode(org.Code);

			rows.Add(row);
		}

		data["rows"] = rows;
		// Totals sum the unrounded allocation values before formatting, so they can differ by a
		// cent from adding up the rounded Costs cells.
		data["GrossTotal"] = $"{allocations.Sum(a => a.GrossCost):c2}";
		data["Super"] = $"{allocations.Sum(a => a.Super):c2}";
		data["Workcover"] = $"{allocations.Sum(a => a.Workcover):c2}";
		data["PayrollTax"] = $"{allocations.Sum(a => a.PayrollTax):c2}";
		data["Commission"] = $"{allocations.Sum(a => a.Commission):c2}";
		data["Subtotal"] = $"{allocations.Sum(a => a.Subtotal):c2}";
		data["GstAmount"] = $"{allocations.Sum(a => a.GstAmount):c2}";
		data["Total"] = $"{allocations.Sum(a => a.Total):c2}";
	}
}
