/*
 * Sums the wage costs of payslips into one CSV row per month, division and activity. RunReport
 * passes the data to the shared payslip CSV runner, which checks the format and the payslips and
 * then calls Rows. Rows reads only the cost items, each dated by its work date or, when it has
 * none, by its payslip's period end.
 */
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// The wage costs of production by month, division and activity.
/// </summary>
public class MonthlyProductionCostsReport : ITalredexPayslipsReport
{
    public const string REPORTNAME_MonthlyProductionCostsCsv = "MonthlyProductionCostsCsv";

    private readonly IReportingService reportingService;

    public MonthlyProductionCostsReport(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    /// <summary>
    /// Registered under the same name that RunReport runs, so the two must match.
    /// </summary>
    public static IEnumerable<ReportInfo> GetReportInfos() => [new ReportInfo.Builder().NoScriptCsv(REPORTNAME_MonthlyProductionCostsCsv).Build()];

    public string ReportName => "Monthly Production Costs";
    public string[] Formats => ["csv"];

    public Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format)
        => PayslipCsvReport.Run(data, format, REPORTNAME_MonthlyProductionCostsCsv, reportingService, Rows);

    private static List<List<object?>> Rows(IReadOnlyList<PayslipDisplayViewModel> payslips)
    {
        var rows = new List<List<object?>> { new() { "Month", "Division", "Activity", "Hours", "Quantity", "Cost" } };
        // The "yyyy-MM" key is text, yet it sorts in calendar order because the year leads. Items
        // with no activity are grouped under their cost type name.
        foreach (var g in PayslipCsvReport.CostItems(payslips)
                     .GroupBy(a => (Month: a.Date.ToString("yyyy-MM"), a.Item.DivisionName, Activity: a.Item.ActivityName ?? a.Item.CostTypeName))
                     .OrderBy(g => g.Key.Month).ThenBy(g => g.Key.DivisionName).ThenBy(g => g.Key.Activity))
        {
            rows.Add([g.Key.Month, g.Key.DivisionName, g.Key.Activity, g.Sum(a => a.Item.HoursWorked ?? 0), g.Sum(a => a.Item.Quantity ?? 0), g.Sum(a => a.Item.Cost)]);
        }
        return rows;
    }
}
