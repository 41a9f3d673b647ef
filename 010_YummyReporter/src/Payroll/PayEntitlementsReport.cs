/*
 * Flattens payslip view models into one dictionary per entitlement per payslip for a pay
 * entitlements report in WPF (XML template) or CSV form. GetReportInfos pairs the two report names
 * with their embedded templates. RunReport maps the format string to one of those names and passes
 * the caller's dictionary to ITalredexPayslipsReport.run. prepare writes endDateString, rows and
 * Items into that same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.JavaScript;
using Talredex;
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;
using System.Threading.Tasks;
using System.IO;

namespace Yummy.Reporter.Payroll;

public class PayEntitlementsReport : ITalredexPayslipsReport
{
    public const string REPORTNAME_PayEntitlementsReportWpf = "PayEntitlementsReportWpf";
    public const string REPORTNAME_PayEntitlementsReportCsv = "PayEntitlementsReportCsv";
    IReportingService reportingService;

    public static IEnumerable<ReportInfo> GetReportInfos()
    {
        var reportInfoForWpfXml = new ReportInfo.Builder()
            .CsXml(REPORTNAME_PayEntitlementsReportWpf)
            .TemplateFileName("Yummy.Reporter.Payroll.Payslips.pay_entitlements.xml")
            .Build();

        var reportInfoForWpfCsv = new ReportInfo.Builder()
            .CsCsv(REPORTNAME_PayEntitlementsReportCsv)
            .TemplateFileName("Yummy.Reporter.Payroll.Payslips.pay_entitlements.csv")
            .Build();

        yield return reportInfoForWpfXml;
        yield return reportInfoForWpfCsv;
    }


    public PayEntitlementsReport(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    public string ReportName => "Pay Entitlements";
    public string[] Formats => ["wpf", "csv"];

    /// <summary>
    /// Unknown or differently cased formats return a failed ResultMessage instead of throwing.
    /// </summary>
    public Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format) => format switch
    {
        "csv" => ITalredexPayslipsReport.run(data, REPORTNAME_PayEntitlementsReportCsv, reportingService),
        "wpf" => ITalredexPayslipsReport.run(data, REPORTNAME_PayEntitlementsReportWpf, reportingService),
        _ => Task.FromResult(ResultMessage<Stream>.Fail("unsupported format " + format))
    };
    /// <summary>
    /// startDate, endDate and payslips must be present with exactly these types, or the lookups and
    /// casts throw before any key is written.
    /// </summary>
    public async Task prepare(string format, Dictionary<string, object> data)
    {
        var startDate = (DateTime)data["startDate"];
        var endDate = (DateTime)data["endDate"];
        var payslipViewModels = (IEnumerable<PayslipDisplayViewModel>)data["payslips"];

        data["endDateString"] = endDate.ToShortDateString();
        // Sorting is per payslip by EmployerName then EmployeeId; the stable OrderBy keeps one
        // employee's payslips in input order, and entitlements follow their own list order within
        // each payslip.
        var items = payslipViewModels.OrderBy(a => a.EmployerName)
            .ThenBy(a => a.EmployeeId)
            .ToList();

        var rows = new List<object>();
        foreach (var item in items)
        {
            // A payslip with an empty Entitlements list adds no row, so two payslips with three
            // entitlements each yield six rows.
            foreach (var e in item.Entitlements)
            {
                var row = new Dictionary<string, object>
                {
                    ["EmployeeId"] = item.EmployeeId,
                    ["EmployeeName"] = item.EmployeeName,
                    ["PayPeriodEnd"] = item.PayPeriodEnd,
                    ["Description"] = e.Description,
                    ["Accrued"] = e.Accrued,
                    ["Taken"] = e.Taken,
                    ["Balance"] = e.Balance,
                    ["EmployerName"] = item.EmployerName,
                };
                rows.Add(row);
            }
        }

        var items2 = new List<object>();
        foreach (var item in items)
        {
            foreach (var e in item.Entitlements)
            {
                // Same order as rows, but PayPeriodEnd is formatted as yyyy-MM-dd and Accrued and
                // Taken pass through Normalize while Balance is left as it is.
                items2.Add(new Dictionary<string, object>
                {
                    ["EmployeeId"] = item.EmployeeId,
                    ["EmployeeName"] = item.EmployeeName,
                    ["PayPeriodEnd"] =
                    $"{item.PayPeriodEnd:yyyy-MM-dd}",
                    ["Description"] = e.Description,
                    ["Accrued"] = e.Accrued.Normalize(),
                    ["Taken"] = e.Taken.Normalize(),
                    ["Balance"] = e.Balance,
                    ["EmployerName"] = item.EmployerName,
                });
            }
        }

        // Overwrites any earlier rows and Items, so repeated calls replace the lists.
        data["rows"] = rows;
        data["Items"] = items2;
    }
}
