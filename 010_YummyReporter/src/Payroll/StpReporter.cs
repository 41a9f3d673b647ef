/*
 * Writes the employer and payee details of an IStpPayEvent to a CSV file in a configured output
 * folder. Create calls CreateService, which registers one CSV report under
 * REPORTNAME_StpSpreadsheet with a reporting service that loads templates embedded in this
 * assembly, and then wraps that service. StpSpreadsheet puts the employer rows followed by the
 * employee rows under the "rows" key and derives a file name from the contractor and the period
 * end. It then has the service write into that file and returns the path, or null.
 */
namespace Yummy.Reporter.Payroll;

using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.Logging;
using Yummy.Payroll;
using Yummy.Contractors;
using Yummy.Payroll.Stp;
using System.Linq;

public class StpReporter
{
    /// <summary>
    /// The same name is used when registering the report in CreateService and when generating it,
    /// so the two must stay in step.
    /// </summary>
    public const string REPORTNAME_StpSpreadsheet = "stprun_spreadsheet";
    private string outfolder;

    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;

    public StpReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<IReportingService> CreateService()
    {
		var csvType     = new CsvReportType();

		// map reports to templates and reporter types

		var reportinfos = new List<ReportInfo> {
            new ReportInfo(name: REPORTNAME_StpSpreadsheet, reporttypename: csvType.Name, outputTransformationName: null),
        };

        return await ReportingService.CreateAssemblyEmbedded(
			reporttypes: new IReportType[] {csvType}, 
			templateassembly: Assembly.GetExecutingAssembly(), 
			reportinfos: reportinfos);
	}

    public static async Task<StpReporter> Create(string outputFolder, ILoggerFacade logger)
    {
		var service = await CreateService();

        return new StpReporter(outputFolder, service, logger);
    }

	public async Task<string?> StpSpreadsheet(Contractor contractor, IStpPayEvent stp)
	{
		// With no pay event, null is returned and no file is created.
		if (stp == null)
		{
			return null;
		}

		var data = new Dictionary<string, object>();

		// Employer rows come first, then one header row plus one row per payee, so the CSV holds
		// blocks with different column sets.
		var rows = GetEmployerRows(stp).Concat(GetEmployeeRows(stp));

		data["rows"] = rows;
		var periodstart = stp.GetPeriodStart();
		var periodend = stp.GetPeriodEnd();

		// Example: a contractor named "Acme Staffing Co" loses its spaces to give
		// "AcmeStaffingCo", which is cut to "AcmeStaffi" if SafeFile leaves it unchanged. The
		// period end is then added as yyMMdd.
		string preferredFilename = FileTool.SafeFile(contractor.ContractorName.Replace(" ", "")); 
		if (preferredFilename.Length > 10)
		{
			preferredFilename = preferredFilename[..10];
		}
		preferredFilename = $"STP Payload {preferredFilename} {periodend:yyMMdd}.csv";

		var outfile = FileTool.PrepareOutputFilePath(preferredFilename, outfolder: this.outfolder);
        // An existing file with the same name is overwritten; when generation fails the file is
        // removed and null is returned.
        using (var output = new FileStream(outfile, FileMode.Create, FileAccess.Write))
        {
			var ok = await this.reportingService.GenerateReportAsync(
				StpReporter.REPORTNAME_StpSpreadsheet,
				data,
				output, null,
				producePdfA: true
				);
			if (!ok)
			{
				// Disposing first closes the handle so File.Delete can remove the partial file;
				// the later dispose by the using block has no further effect.
				output.Dispose();
				File.Delete(outfile);
				return null;
			}
		}

		return outfile;
	}

	/// <summary>
	/// Row 1 holds the column names and row 2 the matching values in the same order, so a new field
	/// must be added to both at the same position. Row 3 is a separate totals line with labels and
	/// values side by side.
	/// </summary>
	private static List<string>[] GetEmployerRows(IStpPayEvent stp)
	{
		var row1 = new List<string>();
		row1.Add("BMSID");
		row1.Add("EmployerPeriodW1");
		row1.Add("EmployerPeriodW2");
		row1.Add("RunDateTimeStamp");
		row1.Add("IsFullFileReplacement");
		row1.Add("IsUpdate");
		row1.Add("OrgABN");
		row1.Add("OrgName");
		row1.Add("PayUpdateDate");
		row1.Add("PayrollTrxID");

		var row2 = new List<string>();
		row2.Add(stp.BMSID);
		// Non-string values are formatted by interpolation, which uses the current culture's
		// default format.
		row2.Add($"{stp.EmployerPeriodW1}");
		row2.Add($"{stp.EmployerPeriodW2}");
		row2.Add($"{stp.RunDateTimeStamp}");
		row2.Add($"{stp.IsFullFileReplacement}");
		row2.Add($"{stp.IsUpdate}");
		row2.Add(stp.OrgABN);
		row2.Add(stp.OrgName);
		row2.Add($"{stp.PayUpdateDate}");
		row2.Add(stp.PayrollTrxID);


		var row3 = new List<string>();
		row3.Add("Gross:");
		row3.Add($"{stp.GetGrossPay()}");
		row3.Add("Tax:");
		row3.Add($"{stp.GetTax()}");


		return [row1, row2, row3];
	}

	private static List<string>[] GetEmployeeRows(IStpPayEvent stp)
	{
		var rows = new List<List<string>>();

		// employee rows
		var payees = stp.GetPayees();
		// An event must have at least one payee, because First throws InvalidOperationException on
		// an empty sequence.
		var first = payees.First();
		var headerrow = new List<string>();
		headerrow.Add("PayeePayrollID");
		headerrow.Add("PayeeFirstName");
		headerrow.Add("PayeeFamilyName");
		headerrow.Add("PayeeEmail");
		headerrow.Add("PayeeDateOfBirth");
		headerrow.Add("PayeeTFN");
		headerrow.Add("Gross");
		headerrow.Add("Tax");
		headerrow.Add("Tax type");
		rows.Add(headerrow);

		// Each payee row lists its values in the same order as headerrow.
		foreach (var pe in payees)
		{
			var row = new List<string>();
			row.Add(pe.PayeePayrollID);
			row.Add(pe.PayeeFirstName);
			row.Add(pe.PayeeFamilyName);
			row.Add(pe.PayeeEmail);
			// The date of birth is written day first, as dd/MM/yyyy.
			row.Add($"{pe.PayeeDateOfBirth:dd/MM/yyyy}");
			row.Add(pe.PayeeTFN);
			row.Add($"{pe.GetGrossPay()}");
			row.Add($"{pe.GetTax()}");
			row.Add($"{pe.GetTaxTypeDescription()}");
			
			rows.Add(row);
		}

		return rows.ToArray();
	}


}
