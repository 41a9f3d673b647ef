/*
 * Writes EmployeeSuperRecord entries to a CSV file through a reporting service with one CSV report
 * whose embedded template is named in CreateService. ContractorSuperCsv turns the records into
 * template data with DicTool and names the file from the first record's period and contractor. It
 * returns the written path, or null when there are no records or generation fails.
 */
namespace Yummy.Reporter.Payroll;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.Contractors;
using Yummy.Logging;

using Yummy.Payroll;

public class SuperReporter
{
    public const string REPORTNAME_Super = "Super";
    private string outfolder;

    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;

    public SuperReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<IReportingService> CreateService()
    {
		var csvType     = new CsvReportType();

		// map reports to templates and reporter types

		var superinfo = new ReportInfo(name: REPORTNAME_Super, reporttypename: csvType.Name, outputTransformationName: null);
		// The template is found by this embedded resource name, so it must match the resource's
		// manifest name in the assembly.
		superinfo.TemplateFileName = "Yummy.Reporter.Payroll.super.txt";
		var reportinfos = new List<ReportInfo> {superinfo, 
            
        };

        return await ReportingService.CreateAssemblyEmbedded(
			reporttypes: new IReportType[] {csvType}, 
			templateassembly: Assembly.GetExecutingAssembly(), 
			reportinfos: reportinfos);
	}

    public static async Task<SuperReporter> Create(string outputFolder, ILoggerFacade logger)
    {
		var service = await CreateService();

        return new SuperReporter(outputFolder, service, logger);
    }

	public async Task<string?> ContractorSuperCsv(IEnumerable<EmployeeSuperRecord> records)
     {

		// The sequence is enumerated again below by ToTemplatedCsvData and by several First calls,
		// so it must give the same items each time it is enumerated.
		if (records == null || records.Count() == 0)
		{
			return null;
		}

		var data = DicTool.ToTemplatedCsvData<EmployeeSuperRecord>(records);

		var startdate = records.First().PeriodStartDate;
		var enddate = records.First().PeriodEndDate;
		// Only the first record sets the period and the contractor in the file name. The end date
		// carries no year, so a period that spans two years shows only the start year.
		var datespec = startdate.ToString("yyyy MMM-d") + " to " + enddate.ToString("MMM-d");
		var outpath = FileTool.PrepareOutputFilePath($"Super {datespec} {records.First().ContractorName}.csv", outfolder: this.outfolder);
         using (var output = new FileStream(outpath, FileMode.Create, FileAccess.Write))
        {
			var ok = await this.reportingService.GenerateReportAsync(
				SuperReporter.REPORTNAME_Super,
				data,
				output, null,
				producePdfA: true
				);
			if (!ok)
			{
				// Disposing releases the file handle so the partial file can be deleted before
				// null is returned.
				output.Dispose();
				File.Delete(outpath);
				return null;
			}
		}

		return outpath;
    }

}
