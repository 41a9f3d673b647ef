/*
 * Sums the cost items of payslips into one CSV row per week, location and activity, ordered in
 * that sequence. This runs after the shared payslip CSV runner has checked the format and the
 * payslips.
 */
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// The wage costs by week, location and activity.
/// </summary>
public class WeeklyCostsReport : ITalredexPayslipsReport
{
    public const string REPORTNAME_WeeklyCostsCsv = "WeeklyCostsCsv";

    private readonly IReportingService reportingService;

    public WeeklyCostsReport(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    public static IEnumerable<ReportInfo> GetReportInfos() => [new ReportInfo.Builder().NoScriptCsv(REPORTNAME_WeeklyCostsCsv).Build()];

    public string ReportName => "Weekly Costs";
    public string[] Formats => ["csv"];

    public Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format)
        => PayslipCsvReport.Run(data, format, REPORTNAME_WeeklyCostsCsv, reportingService, Rows);

    private static List<List<object?>> Rows(IReadOnlyList<PayslipDisplayViewModel> payslips)
    {
        var rows = new List<List<object?>> { new() { "Week start", "Location", "Activity", "Hours", "Quantity", "Cost" } };
        // Each item counts in the week of its work date, or of its payslip's period end when it
        // has none, so one payslip can spread over several weeks. Items with no activity are
        // grouped under their cost type name.
        foreach (var g in PayslipCsvReport.CostItems(payslips)
                     .GroupBy(a => (Week: YummyWeek.FromDate(a.Date).StartDate, a.Item.LocationName, Activity: a.Item.ActivityName ?? a.Item.CostTypeName))
                     .OrderBy(g => g.Key.Week).ThenBy(g => g.Key.LocationName).ThenBy(g => g.Key.Activity))
        {
            // Missing hours and quantities count as zero.
            rows.Add([g.Key.Week.ToString("yyyy-MM-dd"), g.Key.LocationName, g.Key.Activity, g.Sum(a => a.Item.HoursWorked ?? 0), g.Sum(a => a.Item.Quantity ?? 0), g.Sum(a => a.Item.Cost)]);
        }
        return rows;
    }
}
