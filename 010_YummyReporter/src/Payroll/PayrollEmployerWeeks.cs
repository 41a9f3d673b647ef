/*
 * Totals payslips into one CSV row per employer and pay week, once the shared payslip CSV runner
 * has checked the format and that there are payslips. A payslip falls in the week that holds its
 * pay period end, so a period that crosses weeks counts whole in the week of its end. Rows sort by
 * employer name, then by week start.
 */
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// One line per employer and pay week: payslips, employees, hours and the pay totals.
/// </summary>
public class PayrollEmployerWeeks : ITalredexPayslipsReport
{
    public const string REPORTNAME_PayrollEmployerWeeksCsv = "PayrollEmployerWeeksCsv";

    private readonly IReportingService reportingService;

    public PayrollEmployerWeeks(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    public static IEnumerable<ReportInfo> GetReportInfos() => [new ReportInfo.Builder().NoScriptCsv(REPORTNAME_PayrollEmployerWeeksCsv).Build()];

    public string ReportName => "Payroll Employer Weeks";
    public string[] Formats => ["csv"];

    public Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format)
        => PayslipCsvReport.Run(data, format, REPORTNAME_PayrollEmployerWeeksCsv, reportingService, Rows);

    private static List<List<object?>> Rows(IReadOnlyList<PayslipDisplayViewModel> payslips)
    {
        var rows = new List<List<object?>> { new() { "Employer", "Week start", "Payslips", "Employees", "Hours", "Gross pay", "Tax", "Net pay", "Super" } };
        foreach (var g in payslips
                     .GroupBy(a => (a.EmployerName, Week: YummyWeek.FromDate(a.PayPeriodEnd).StartDate))
                     .OrderBy(g => g.Key.EmployerName).ThenBy(g => g.Key.Week))
        {
            // The pay totals are read through IPayCosts, and the list is built once because it is
            // summed four times.
            var costs = g.Cast<IPayCosts>().ToList();
            // Employees counts distinct ids, so two payslips of one employee in a week give
            // Payslips 2 and Employees 1. Missing hours count as zero.
            rows.Add([g.Key.EmployerName, g.Key.Week.ToString("yyyy-MM-dd"), g.Count(), g.Select(a => a.EmployeeId).Distinct().Count(),
                g.Sum(a => a.HoursWorked ?? 0), costs.Sum(a => a.GrossPay), costs.Sum(a => a.Tax), costs.Sum(a => a.NetPay), costs.Sum(a => a.SuperPayable)]);
        }
        return rows;
    }
}
