using System.IO;
using System.Reflection;
using Punfai.Report;
using Punfai.Report.Ibex;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Reporter;

namespace ZensaRix.People;

/// <summary>
/// Saves the dongas overview (who lives where, rent owed) and the weekly rent audit of chosen
/// employees as PDF files in the output folder.
/// </summary>
public class DongasReporter
{
    private const string REPORTNAME_Overview = "Dongas overview";
    private const string REPORTNAME_RentAudit = "Dongas rent audit";

    private readonly string outfolder;
    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;

    public DongasReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<IReportingService> CreateService()
    {
        var foType = new IbexFoReportType();
        // The templates are embedded under the names the project gives them (People/Templates).
        List<ReportInfo> infos =
        [
            new(REPORTNAME_Overview, foType.Name, "PassThrough", null) { TemplateFileName = "ZensaRix.People.Dongas.overview.fo" },
            new(REPORTNAME_RentAudit, foType.Name, "PassThrough", null) { TemplateFileName = "ZensaRix.People.Dongas.rent_audit.fo" },
        ];
        return await ReportingService.CreateAssemblyEmbedded([foType], Assembly.GetExecutingAssembly(), infos, null);
    }

    public static async Task<DongasReporter> Create(string outputFolder, ILoggerFacade logger) =>
        new DongasReporter(outputFolder, await CreateService(), logger);

    /// <summary>The occupancies in donga order; returns the file's path, or null when it failed.</summary>
    public Task<string?> GenerateOverviewPDF(List<ExtendedDongaOccupancyViewModel> overview) =>
        Generate(REPORTNAME_Overview, "Dongas overview.pdf", new Dictionary<string, object?>
        {
            ["occupancies"] = overview.OrderBy(a => a.DongaNumber).ThenBy(a => a.DisplayName).ToList(),
            ["now"] = DateTime.Now,
        });

    /// <summary>One section per employee with their weekly rent; returns the file's path, or null when it failed.</summary>
    public Task<string?> GenerateAuditPDF(List<RentAuditReport> audit) =>
        Generate(REPORTNAME_RentAudit, "Rent audit.pdf", new Dictionary<string, object?>
        {
            ["reports"] = audit,
            ["now"] = DateTime.Now,
        });

    private async Task<string?> Generate(string reportName, string fileName, Dictionary<string, object?> data)
    {
        var filename = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var errors = new MemoryStream();
        bool ok;
        using (var output = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            ok = await reportingService.GenerateReportAsync(reportName, data, output, errors);
        }
        if (!ok)
        {
            logger?.Error("{0} failed: {1}", reportName, System.Text.Encoding.UTF8.GetString(errors.ToArray()));
            return null;
        }
        return filename;
    }
}
