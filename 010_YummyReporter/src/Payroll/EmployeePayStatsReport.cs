/*
 * Exposes the employee pay stats report in two formats, wpf and csv. GetReportInfos registers a
 * report definition for each format by name. RunReport checks the incoming data dictionary, builds
 * the table with EmployeePayStatsModelBuilder, and passes it to PreparedReportRenderer under the
 * name chosen for the format. Each failed check returns a failed ResultMessage rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.Payroll;
using Yummy.Reporter.Model;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

public class EmployeePayStatsReport : ITalredexPayslipsReport
{
    /// <summary>
    /// These names link the registrations in GetReportInfos to the format lookup in RunReport, so
    /// both places must use the same constants.
    /// </summary>
    public const string REPORTNAME_EmployeePayStatsReportWpf = "EmployeePayStatsReportWpf";
    public const string REPORTNAME_EmployeePayStatsReportCsv = "EmployeePayStatsReportCsv";

    private readonly EmployeePayStatsModelBuilder modelBuilder;
    private readonly PreparedReportRenderer renderer;

    public EmployeePayStatsReport(IReportingService reportingService)
    {
        modelBuilder = new EmployeePayStatsModelBuilder();
        renderer = new PreparedReportRenderer(reportingService);
    }

    public string ReportName => "Employee Pay Stats";
    public string[] Formats => new[] { "wpf", "csv" };

    public static IEnumerable<ReportInfo> GetReportInfos()
    {
        // The wpf report uses an XML layout loaded by its resource name and runs no script.
        var report = new ReportInfo.Builder()
            .NoScript(REPORTNAME_EmployeePayStatsReportWpf, new XmlReportType(), "Yummy.Reporter.Payroll.Payslips.employee_paystats.xml")
            .Build();

        var reportCsv = new ReportInfo.Builder()
            .NoScriptCsv(REPORTNAME_EmployeePayStatsReportCsv, null)
            .Build();

        return new[] { report, reportCsv };
    }

    public async Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format)
    {
        // The format must be exactly "csv" or "wpf". The match is case sensitive, so "CSV" gives
        // null and a failure.
        string? reportName = format switch
        {
            "csv" => REPORTNAME_EmployeePayStatsReportCsv,
            "wpf" => REPORTNAME_EmployeePayStatsReportWpf,
            _ => null
        };

        if (reportName == null)
        {
            return ResultMessage<Stream>.Fail("unsupported format " + format);
        }

        // A missing key and a value that is not a DateTime both give the same failure.
        if (!data.TryGetValue("endDate", out var endDateObj) || endDateObj is not DateTime endDate)
        {
            return ResultMessage<Stream>.Fail("endDate is required");
        }

        if (!data.TryGetValue("payslips", out var payslipsObj) 
            || payslipsObj is not IEnumerable<PayslipDisplayViewModel> payslipDisplayViewModels)
        {
            return ResultMessage<Stream>.Fail("payslips are required");
        }

        // The payslips are materialized once, so the empty check and the model builder work on the
        // same list.
        var payslips = payslipDisplayViewModels.ToList();
        if (payslips.Count == 0)
        {
            return ResultMessage<Stream>.Fail("No payslips!");
        }

        var input = new EmployeePayStatsInput(
            endDate,
            payslips
        );

        var model = modelBuilder.Build(input);
        // Rendering is awaited here, and its ResultMessage is returned unchanged.
        return await renderer.RenderAsync(reportName, model);
    }
}
