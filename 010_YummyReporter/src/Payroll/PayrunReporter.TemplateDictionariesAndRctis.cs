using System.Reflection;
using Yummy.Contractors;
using Yummy.Payroll;
using Yummy.Types;
using Yummy.Work;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// The dictionaries the pay-run templates read, and the reports built on them that the other halves
/// call: the contractor and recruiter RCTIs, the summary reports and the payment summary.
/// </summary>
public partial class PayrunReporter
{
    /// <summary>
    /// One payslip as the payslip templates read it: its header fields, its items, its amounts as
    /// currency text, its leave entitlements (personal leave only when asked) and, when asked, the
    /// year-to-date amounts. A null payslip gives null.
    /// </summary>
    public static IDictionary<string, object?>? ToDic(PayslipDisplayViewModel? payslip, bool showPersonalLeave, bool showYtd)
    {
        if (payslip is null) return null;
        IPayCosts costs = payslip;
        var dic = new Dictionary<string, object?>
        {
            ["PayslipId"] = payslip.PayslipId,
            ["EmployeeId"] = payslip.EmployeeId,
            ["EmployeeName"] = payslip.EmployeeName,
            ["EmployerName"] = payslip.EmployerName,
            ["ContractorName"] = payslip.ContractorName,
            ["ContractorABN"] = payslip.ContractorABN,
            ["PayPeriodStart"] = payslip.PayPeriodStart.ToString("dd/MM/yyyy"),
            ["PayPeriodEnd"] = payslip.PayPeriodEnd.ToString("dd/MM/yyyy"),
            ["PaymentDate"] = payslip.PaymentDate.ToString("dd/MM/yyyy"),
            ["TaxType"] = payslip.TaxType,
            ["EmploymentBasis"] = payslip.EmploymentBasisCode,
            ["ClassificationLevel"] = payslip.ClassificationLevel,
            ["SuperFund"] = payslip.SuperFund,
            ["SuperMemberNumber"] = payslip.SuperMemberNumber,
            ["Notes"] = payslip.Notes,
            ["HoursWorked"] = payslip.HoursWorked,
            ["GrossPay"] = costs.GrossPay.ToString("c2"),
            ["Tax"] = costs.Tax.ToString("c2"),
            ["NetPay"] = costs.NetPay.ToString("c2"),
            ["SuperPayable"] = costs.SuperPayable.ToString("c2"),
            ["Items"] = payslip.PayslipItems.Select(a => new Dictionary<string, object?>
            {
                ["WorkDate"] = a.WorkDate?.ToString("dd/MM/yyyy"),
                ["Description"] = a.Description,
                ["Quantity"] = a.Quantity,
                ["Rate"] = a.Rate?.ToString("c2"),
                ["Amount"] = a.Amount.ToString("c2"),
            }).ToList(),
            ["Entitlements"] = payslip.Entitlements
                .Where(a => showPersonalLeave || a.Description != EntitlementType.PersonalLeave.Description)
                .Select(a => new Dictionary<string, object?>
                {
                    ["Description"] = a.Description,
                    ["Accrued"] = a.Accrued,
                    ["Taken"] = a.Taken,
                    ["Balance"] = a.Balance,
                }).ToList(),
        };
        if (showYtd)
        {
            var ytd = payslip.GetYtd();
            dic["Ytd"] = new Dictionary<string, object?>
            {
                ["GrossPay"] = ytd.GrossPay.ToString("c2"),
                ["Tax"] = ytd.Tax.ToString("c2"),
                ["NetPay"] = ytd.NetPay.ToString("c2"),
                ["SuperPayable"] = ytd.SuperPayable.ToString("c2"),
            };
        }
        return dic;
    }

    /// <summary>
    /// One row per pay item of the payslip (cost types of 99 and over left out), by the item's field names.
    /// </summary>
    public static IEnumerable<IDictionary<string, object>> ToFlatDic(PayslipDisplayViewModel payslip)
        => PayItemFlat.FromPayslips([payslip]).Where(a => a.CostTypeId < 99).Select(DicTool.ToDic);

    /// <summary>A record by its field names; null gives null.</summary>
    public static IDictionary<string, object>? ToDic(object? record) => record is null ? null : DicTool.ToDic(record);

    /// <summary>Each record of the list by its field names.</summary>
    public static List<IDictionary<string, object>> ToDic<T>(IEnumerable<T> records) => records.Select(a => DicTool.ToDic(a!)).ToList();

    /// <summary>
    /// The sum of each amount field over the records, as currency text, by field name.
    /// </summary>
    public static IDictionary<string, object> ToTotals<T>(IEnumerable<T> records)
    {
        var totals = new Dictionary<string, object>();
        foreach (var prop in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.PropertyType == typeof(decimal) || p.PropertyType == typeof(decimal?)))
        {
            totals[prop.Name] = records.Sum(a => (decimal?)prop.GetValue(a) ?? 0m).ToString("c2");
        }
        return totals;
    }

    /// <summary>
    /// The recipient-created tax invoice for a contractor business: its pay-run costs with GST, and
    /// the cost centre breakdown.
    /// </summary>
    public async Task<string> ContractorRCTI(YummyWeek week, Contractor contractor, IEnumerable<PayslipDisplayViewModel> payslips,
        Contractor farm, decimal gstRate, decimal superRate, IEnumerable<TimesheetActivity> activities)
    {
        var report = ContractorBusinessPayrollReport.FromPayslips(week, payslips, contractor, gstRate, superRate);
        return await BusinessInvoice(REPORTNAME_ContractorReport, $"{contractor.ContractorName} RCTI.pdf", week, report, contractor, farm, payslips);
    }

    /// <summary>
    /// The recipient-created tax invoice for a recruiter: the costs of the workers it placed, with GST.
    /// Super is paid by the employing businesses, so none is charged here.
    /// </summary>
    public async Task<string> RecruiterRCTI(YummyWeek week, Contractor recruiter, IEnumerable<PayslipDisplayViewModel> payslips,
        Contractor farm, decimal gstRate, IEnumerable<TimesheetActivity> activities)
    {
        var report = ContractorBusinessPayrollReport.FromPayslips(week, payslips, recruiter, gstRate, 0m);
        return await BusinessInvoice(REPORTNAME_RecruiterReport, $"{recruiter.ContractorName} RCTI.pdf", week, report, recruiter, farm, payslips);
    }

    private async Task<string> BusinessInvoice(string reportName, string preferredFilename, YummyWeek week, ContractorBusinessPayrollReport report,
        Contractor business, Contractor farm, IEnumerable<PayslipDisplayViewModel> payslips)
    {
        var allocations = BusinessCostAllocation.MergeHourlyAndPiece(report.CostCentres.GetAllocations()).ToList();
        var fields = new Dictionary<string, object?>
        {
            ["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
            ["periodStart"] = report.PeriodStart.ToString("dd/MM/yyyy"),
            ["periodEnd"] = report.PeriodEnd.ToString("dd/MM/yyyy"),
            ["report"] = ToDic(report),
            ["business"] = ToDic(business),
            ["farm"] = ToDic(farm),
            ["payslipCount"] = payslips.Count(),
            ["bcosts"] = ToDic(allocations),
            ["btotals"] = ToTotals(allocations),
        };

        var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);
        using (var pdf = new FileStream(outputFilepath, FileMode.Create, FileAccess.Write))
        {
            await reportingService.GenerateReportAsync(reportName, fields, pdf);
        }
        return outputFilepath;
    }

    /// <summary>
    /// The RCTI or in-house pay report of each business that has payslips in the run: the farm's own
    /// businesses get the in-house report, the others an RCTI. Recruiters get theirs from
    /// GenerateRecruiterReports.
    /// </summary>
    public async Task<ResultMessage> GenerateSummaryReports(YummyWeek week, Contractor[] contractors,
        IEnumerable<PayslipDisplayViewModel> payslips, Contractor farmBusiness, decimal gstRate, decimal superRate,
        IEnumerable<TimesheetActivity> activities)
    {
        foreach (var conId in payslips.Select(a => a.ContractorId).Distinct())
        {
            var contractor = contractors.Single(a => a.Id == conId);
            var conslips = payslips.Where(a => a.ContractorId == conId).ToArray();
            this.logger.Debug("generating summary report for {0}", contractor.ContractorName);
            if (contractor.IsInternal)
            {
                await this.InHousePayReport(week, contractor, conslips, farmBusiness, activities, superRate);
            }
            else
            {
                await this.ContractorRCTI(week, contractor, conslips, farmBusiness, gstRate, superRate, activities);
            }
        }
        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// An employee's PAYG payment summary for the year, as a PDF.
    /// </summary>
    public async Task<string> PaymentSummary(PaygSummary summary)
    {
        var fields = new Dictionary<string, object?>
        {
            ["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
            ["summary"] = ToDic(summary),
            ["PaymentStartDate"] = summary.PaymentStartDate?.ToString("dd/MM/yyyy"),
            ["PaymentEndDate"] = summary.PaymentEndDate?.ToString("dd/MM/yyyy"),
            ["GrossYTD"] = summary.GrossYTD.ToString("c2"),
            ["TaxYTD"] = summary.TaxYTD.ToString("c2"),
            ["SuperYTD"] = summary.SuperYTD.ToString("c2"),
        };

        var preferredFilename = $"payment-summary-{summary.EmployeeId}-{summary.PaymentEndDate:yyyy}.pdf";
        var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);
        using (var pdf = new FileStream(outputFilepath, FileMode.Create, FileAccess.Write))
        {
            await reportingService.GenerateReportAsync(REPORTNAME_PaymentSummary, fields, pdf);
        }
        return outputFilepath;
    }
}
