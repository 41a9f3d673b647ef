/*
 * Builds a wide CSV of per-employee pay statistics, with one column per distinct activity among
 * wage items and one per distinct item type among the other items. Items with PayslipItemTypeId
 * below 100 count as wages, and those at 100 or above as non-gross items. EmployeeStatsCSV works
 * out both column sets once from all pay stats, then builds a header row and one row per
 * EmployeePayStat, which must keep the same column order. The rows go to the CSV report registered
 * in CreateService, and the file path is returned, or null on failure.
 */
namespace Yummy.Reporter.Payroll;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.Logging;


using Yummy.Payroll;

public class PayStatsReporter
{
    public const string REPORTNAME_EmployeePayStats = "Employee Pay Stats";
    private string outfolder;

    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;

    public PayStatsReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<IReportingService> CreateService()
    {
		var ibexFoType  = new Punfai.Report.Ibex.IbexFoReportType();
		var csvType     = new CsvReportType();

		// map reports to templates and reporter types

		var reportinfos = new List<ReportInfo> {
            new ReportInfo(name: REPORTNAME_EmployeePayStats, reporttypename: csvType.Name, outputTransformationName: null),
        };

        return await ReportingService.CreateAssemblyEmbedded(
			reporttypes: new IReportType[] {ibexFoType, csvType}, 
			templateassembly: Assembly.GetExecutingAssembly(), 
			reportinfos: reportinfos);
	}

    public static async Task<PayStatsReporter> Create(string outputFolder, ILoggerFacade logger)
    {
		var service = await CreateService();

        return new PayStatsReporter(outputFolder, service, logger);
    }

	public async Task<string?> EmployeeStatsCSV(IEnumerable<EmployeePayStat> paystats, string preferredFilename)
	{
		string[] wageheaders;
		IEnumerable<EmployeePayItemStat> wages = paystats.SelectMany(p => p.PayItems).Where(a => a.PayslipItemTypeId < 100);

		var nonGross = paystats.SelectMany(p => p.PayItems).Where(a => a.PayslipItemTypeId >= 100);
		// Activity names are de-duplicated and sorted so that every row lays out its wage columns
		// in the same order. Items without an ActivityId are left out here.
		var grosswageheaders = (from a in wages
		where a.ActivityId.HasValue
		select a.ActivityName).Distinct().OrderBy(a => a);

		// Wage items with no ActivityId are gathered under one trailing "Other wage" column, which
		// is added only when such an item exists anywhere in the data.
		if (wages.Any(a => !a.ActivityId.HasValue)) 
		{
			wageheaders = grosswageheaders.Concat(["Other wage"]).ToArray();
		} else {
			wageheaders = grosswageheaders.ToArray();
			
		}

		// Non-gross columns are the distinct item type names, sorted, across all employees.
		var nongrossheaders = nonGross.Select(a => a.PayslipItemTypeName).Distinct().OrderBy(a => a);

		var data = new Dictionary<string, object>();

		var rows = new List<List<object>>();
		rows.Add(getEmployeeStatsHeader(wageheaders, nongrossheaders.ToArray()));

		// Every row is built against the same header arrays, so rows for employees lacking some
		// items still have the full column count.
		var more = paystats.Select(a => getEmployeeStatsRow(a, wageheaders, nongrossheaders.ToArray()));
		rows.AddRange(more);

		data["rows"] = rows;

		var outpath = FileTool.PrepareOutputFilePath(preferredFilename, this.outfolder);
        using (var output = new FileStream(outpath, FileMode.Create, FileAccess.Write))
        {
			// When generation fails the file is removed and null is returned in place of the path.
			var ok = await this.reportingService.GenerateReportAsync(
				PayStatsReporter.REPORTNAME_EmployeePayStats,
				data,
				output, null,
				producePdfA: true
				);
			if (!ok)
			{
				output.Dispose();
				File.Delete(outpath);
				return null;
			}
		}

		return outpath;
	}

	private static List<object> getEmployeeStatsHeader(string[] wageheaders, string[] nongrossheaders)
	{
		// The layout is eight fixed columns, then the wage columns, then the non-gross columns,
		// then Region and State. getEmployeeStatsRow must add its values in exactly this order.
		var result = new List<object>{
			"Period start", 
			"Period end", 
			"Employee Id", 
			"Name", 
			"Employer", 
			"Gross pay",
			"Net pay",
			"Hours",
		};
		result.AddRange(wageheaders);
		result.AddRange(nongrossheaders);

		result.Add("Region");
		result.Add("State");

		return result;
	}

	private static List<object> getEmployeeStatsRow(EmployeePayStat paystat, string[] wageheaders, string[] nongrossheaders)
	{
		var result = new List<object>();
		result.Add(paystat.PayPeriodStart.ToShortDateString());
		result.Add(paystat.PayPeriodEnd.ToShortDateString());
		result.Add(paystat.EmployeeId);
		result.Add(paystat.EmployeeName);
		result.Add(paystat.EmployerName);
		result.Add(paystat.GrossPayAmount);
		result.Add(paystat.NetPayAmount);
		result.Add(paystat.HoursWorked);
		
		for (int i=0; i < wageheaders.Length; i++)
		{
			decimal wageAmount;
			// Example: with headers ["Cleaning", "Other wage"], at i = 1 an employee with an
			// unassigned wage item gets the sum of wage items lacking an ActivityId. An employee
			// with none falls to the else branch, which matches the name "Other wage" and gives 0.
			if (i == wageheaders.Length - 1 && wageheaders[i] == "Other wage" && paystat.PayItems.Any( a => !a.ActivityId.HasValue))
			{
				wageAmount = paystat.PayItems.Where(a => a.PayslipItemTypeId < 100 && !a.ActivityId.HasValue).Sum(b => b.Amount);
			}
			else
			{
				// A wage column sums every matching wage item, so Cleaning items of 50 and 30 give
				// 80. An activity the employee never worked sums to 0.
				wageAmount = paystat.PayItems.Where(a => a.PayslipItemTypeId < 100 && a.ActivityName == wageheaders[i]).Sum(b => b.Amount);
			}

			result.Add(wageAmount);
		}

		for (int i=0; i < nongrossheaders.Length; i++)
		{
			// Non-gross items are summed by type name in the same way, giving 0 where the employee
			// has no item of that type.
			var amt = paystat.PayItems.Where(a => a.PayslipItemTypeId >= 100 && a.PayslipItemTypeName == nongrossheaders[i]).Sum(b => b.Amount);
			result.Add(amt);
		}

		// Regions and States are added as they are, and the report decides how they are written.
		result.Add(paystat.Regions);
		result.Add(paystat.States);

		return result;
	}

}
