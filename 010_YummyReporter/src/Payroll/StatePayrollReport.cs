/*
 * Sums the cost items of payslips into one CSV row per state, ordered by state. This runs after
 * the shared payslip CSV runner has checked the format and the payslips.
 */
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// The wage costs of the period by the state the work was done in, as payroll tax is paid per state.
/// </summary>
public class StatePayrollReport : ITalredexPayslipsReport
{
    public const string REPORTNAME_StatePayrollCsv = "StatePayrollCsv";

    private readonly IReportingService reportingService;

    public StatePayrollReport(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    /// <summary>
    /// Registered under the same name that RunReport runs.
    /// </summary>
    public static IEnumerable<ReportInfo> GetReportInfos() => [new ReportInfo.Builder().NoScriptCsv(REPORTNAME_StatePayrollCsv).Build()];

    public string ReportName => "State Payroll";
    public string[] Formats => ["csv"];

    public Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format)
        => PayslipCsvReport.Run(data, format, REPORTNAME_StatePayrollCsv, reportingService, Rows);

    private static List<List<object?>> Rows(IReadOnlyList<PayslipDisplayViewModel> payslips)
    {
        var rows = new List<List<object?>> { new() { "State", "Employees", "Hours", "Wages" } };
        // Grouping is by item, so an employee with work in two states is counted in each. The
        // Employees column can therefore add up to more than the headcount.
        foreach (var g in PayslipCsvReport.CostItems(payslips).Select(a => a.Item).GroupBy(a => a.State).OrderBy(g => g.Key))
        {
            rows.Add([g.Key, g.Select(a => a.EmployeeId).Distinct().Count(), g.Sum(a => a.HoursWorked ?? 0), g.Sum(a => a.Cost)]);
        }
        return rows;
    }
}
