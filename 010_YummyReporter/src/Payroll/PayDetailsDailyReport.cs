/*
 * Turns payslip view models into two parallel lists of per-pay-item dictionaries for a daily pay
 * details report in WPF (XML template) or CSV form. GetReportInfos pairs each report name with its
 * embedded template. RunReport maps a format string to one of those names and hands the caller's
 * dictionary to ITalredexPayslipsReport.run. prepare writes endDateString, rows and Items into
 * that same dictionary, which is how data passes between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.JavaScript;
using Talredex;
using Punfai.Report;
using Yummy.Types;
using Yummy.Payroll;
using System.Threading.Tasks;
using System.IO;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// Payslip report with one row per pay item; RunReport picks the template by format, and prepare
/// fills the data it reads.
/// </summary>
public class PayDetailsDailyReport : ITalredexPayslipsReport
{
    public const string REPORTNAME_PayDetailsReportWpf = "PayDetailsDailyReportWpf";
    public const string REPORTNAME_PayDetailsReportCsv = "PayDetailsDailyReportCsv";

    IReportingService reportingService;

    /// <summary>
    /// Lazy iterator: both builders run only when the sequence is enumerated, and each enumeration
    /// builds fresh ReportInfo objects, the XML template for the wpf name and the CSV template for
    /// the csv name.
    /// </summary>
    public static IEnumerable<ReportInfo> GetReportInfos()
    {
        var reportInfoForWpfXml = new ReportInfo.Builder()
            .CsXml(REPORTNAME_PayDetailsReportWpf)
            .TemplateFileName("Yummy.Reporter.Payroll.Payslips.pay_details_daily.xml")
            .Build();

            var reportInfoForWpfCsv = new ReportInfo.Builder()
            .CsCsv(REPORTNAME_PayDetailsReportCsv)
            .TemplateFileName("Yummy.Reporter.Payroll.Payslips.pay_details_daily.csv")
            .Build();

        yield return reportInfoForWpfXml;
        yield return reportInfoForWpfCsv;

    }

    public PayDetailsDailyReport(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    public string ReportName => "Pay Details";
    public string[] Formats => ["wpf", "csv"];

    /// <summary>
    /// Matching is exact and case-sensitive, so "CSV" or "Wpf" fall to the default arm and come
    /// back as a failed ResultMessage rather than an exception.
    /// </summary>
    public Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format) => format switch
    {
        "csv" => ITalredexPayslipsReport.run(data, REPORTNAME_PayDetailsReportCsv, reportingService),
        "wpf" => ITalredexPayslipsReport.run(data, REPORTNAME_PayDetailsReportWpf, reportingService),
        _ => Task.FromResult(ResultMessage<Stream>.Fail("unsupported format " + format))
    };

    /// <summary>
    /// Requires startDate and endDate as DateTime and payslips as
    /// IEnumerable&lt;PayslipDisplayViewModel&gt;; a missing key throws KeyNotFoundException and a
    /// wrong type throws InvalidCastException before anything is written.
    /// </summary>
    public async Task prepare(string format, Dictionary<string, object> data)
    {
        var startDate = (DateTime)data["startDate"];
        var endDate = (DateTime)data["endDate"];
        var payslipViewModels = (IEnumerable<PayslipDisplayViewModel>)data["payslips"];

        // ToShortDateString uses the current culture, so the layout of this string differs between
        // machines.
        data["endDateString"] = endDate.ToShortDateString();
        // Items with CostTypeId 99 or above are dropped here, so they reach neither list.
        var orderedItems = PayItemFlat.FromPayslips(payslipViewModels)
            .Where(a => a.CostTypeId < 99);

        // OrderBy is stable, so items of the same employer and employee keep the order
        // FromPayslips produced; ToList fixes the sequence so both loops see the same items in the
        // same order, making rows[i] and Items[i] describe one item.
        var items = orderedItems.OrderBy(a => a.EmployerName)
        .ThenBy(a => a.EmployeeId)
            .ToList();

        var rows = new List<object>();
        foreach (var item in items)
        {
            // Description falls back to CostTypeName when ActivityName is null, and a null
            // WorkDate stays null here. For piece-rate wage items the cost goes to PiecePay and
            // HourlyPay is 0, otherwise the reverse; a piece-rate item costing 40 gives HourlyPay
            // 0, PiecePay 40, Pay 40.
            var row = new Dictionary<string, object>
            {
                ["EmployeeId"] = item.EmployeeId,
                ["EmployeeName"] = item.EmployeeName,
                ["EmployerName"] = item.EmployerName,
                ["WorkDate"] = item.WorkDate?.ToShortDateString(),
                ["LocationName"] = item.LocationName,
                ["Category"] = item.Category,
                ["GlCode"] = item.GlCode,
                ["CostTypeName"] = item.CostTypeName,
                ["ActivityName"] = item.ActivityName,
                ["Description"] =
                    item.ActivityName ??
                    item.CostTypeName,
                ["HoursWorked"] = item.HoursWorked?.Normalize(),
                ["Quantity"] = item.Quantity,
                ["Rate"] = item.Rate?.Normalize(),
                ["HourlyPay"] = item.CostTypeId == (int)PayslipItemTypes.PieceRateWage ? 0m : item.Cost.Normalize(),
                ["PiecePay"] = item.CostTypeId == (int)PayslipItemTypes.PieceRateWage ? item.Cost.Normalize() : 0m,
                ["Pay"] = item.Cost.Normalize(),
                ["Region"] = item.Region,
                ["State"] = item.State,
            };
            rows.Add(row);
            _ = item.EmployeeId;
        }


        var items2 = new List<object>();
        foreach (var item in items)
        {
            // Differs from rows only in WorkDate, a yyyy-MM-dd string that is empty when WorkDate
            // is null, and Pay, a current-culture currency string with two decimals, so a cost of
            // 12.5 prints as 12.50 with the local currency symbol.
            items2.Add(new Dictionary<string, object>
            {
                ["EmployeeId"] = item.EmployeeId,
                ["EmployeeName"] = item.EmployeeName,
                ["EmployerName"] = item.EmployerName,
                ["WorkDate"] = $"{item.WorkDate:yyyy-MM-dd}",
                ["LocationName"] = item.LocationName,
                ["Category"] = item.Category,
                ["GlCode"] = item.GlCode,
                ["CostTypeName"] = item.CostTypeName,
                ["ActivityName"] = item.ActivityName,
                ["Description"] =
                   item.ActivityName ??
                   item.CostTypeName,
                ["HoursWorked"] = item.HoursWorked?.Normalize(),
                ["Quantity"] = item.Quantity,
                ["Rate"] = item.Rate?.Normalize(),
                ["HourlyPay"] = item.CostTypeId == (int)PayslipItemTypes.PieceRateWage ? 0m : item.Cost.Normalize(),
                ["PiecePay"] = item.CostTypeId == (int)PayslipItemTypes.PieceRateWage ? item.Cost.Normalize() : 0m,
                ["Pay"] = $"{item.Cost:c2}",
                ["Region"] = item.Region,
                ["State"] = item.State,
            });
        }


        // Both keys are overwritten on each call, so running prepare twice on one dictionary
        // replaces the lists rather than appending to them.
        data["rows"] = rows;
        data["Items"] = items2;
    }
}
