using System.IO;
using System.Windows.Documents;
using Punfai.Report;
using Punfai.Report.Wpf;
using Yummy.Employees;
using Yummy.Logging;

namespace ZensaRix.Shell.Reports.Dongas;

/// <summary>
/// The dongas overview and the weekly rent audit as WPF flow documents, to print: the XAML
/// templates of the People screens (People/Templates) filled by a WPF XAML report type.
/// </summary>
public static class DongasReporterFlowExtended
{
    private const string REPORTNAME_OverviewXaml = "Dongas overview xaml";
    private const string REPORTNAME_RentAuditXaml = "Dongas rent audit xaml";

    /// <summary>The occupancies in donga order, as DongasReporter saves them.</summary>
    public static Task<FlowDocument> ProduceOverviewXaml(List<ExtendedDongaOccupancyViewModel> overview, ILoggerFacade log) =>
        Produce(REPORTNAME_OverviewXaml, "ZensaRix.People.Dongas.overview.xml", new WpfXamlReportType(), new Dictionary<string, object?>
        {
            ["occupancies"] = overview.OrderBy(a => a.DongaNumber).ThenBy(a => a.DisplayName).ToList(),
            ["now"] = DateTime.Now,
        }, log);

    /// <summary>One section per employee with their weekly rent.</summary>
    public static Task<FlowDocument> ProduceAuditXaml(List<RentAuditReport> audit, WpfXamlReportType reportType, ILoggerFacade log) =>
        Produce(REPORTNAME_RentAuditXaml, "ZensaRix.People.Dongas.rent_audit.xml", reportType, new Dictionary<string, object?>
        {
            ["reports"] = audit,
            ["now"] = DateTime.Now,
        }, log);

    /// <summary>
    /// Throws, with the reason logged, when the document cannot be written.
    /// </summary>
    private static async Task<FlowDocument> Produce(string reportName, string templateName, IReportType reportType, Dictionary<string, object?> data, ILoggerFacade log)
    {
        var info = new ReportInfo.Builder().NoScript(reportName, reportType, templateName).Build();
        var service = await ReportingService.CreateAssemblyEmbedded([reportType], typeof(DongasReporterFlowExtended).Assembly, [info], null);

        using var output = new MemoryStream();
        using var stdout = new MemoryStream();
        if (!await service.GenerateReportAsync(reportName, data, output, stdout))
        {
            var reason = System.Text.Encoding.UTF8.GetString(stdout.ToArray());
            log?.Error("{0} failed: {1}", reportName, reason);
            throw new InvalidOperationException(reason);
        }
        output.Position = 0;
        return XamlReporter.ProduceFlowDocument(output);
    }
}
