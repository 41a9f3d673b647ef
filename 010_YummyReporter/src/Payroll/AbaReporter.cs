/*
 * Turns a contractor's payslips into a bank payment file built from the embedded "Aba" text
 * template. CreateService registers that single template, and Create wraps the resulting service
 * with an output folder and logger. Validate only collects readable problem messages and changes
 * nothing. EmployerAbaFile builds four row groups for the template: one header row, one detail row
 * per payslip from ToRows, one balancing row against the employer's own account, and one totals
 * row. It then writes them to a new file. ToRows looks employees up with First, so a payslip
 * without a matching employee throws there; Validate reports that case as a message instead.
 */
using Talredex;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using System.IO;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Payroll;

namespace Yummy.Reporter.Payroll;

public class AbaReporter
{
    public const string REPORTNAME_Aba = "Aba";

    private string outfolder;
    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;

    public AbaReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

	public static async Task<IReportingService> CreateService()
	{

		// need to embed them too
		var text = new TextReportType();

		// Pairs the report name with the text report type's name; the template is named as an
		// embedded resource of this assembly, which is passed in below.
		var repInfo = new ReportInfo(REPORTNAME_Aba, text.Name
			, "PassThrough")
		{
			TemplateFileName = "Yummy.Reporter.Payroll.aba.txt"
		};


		return await ReportingService.CreateAssemblyEmbedded([text], System.Reflection.Assembly.GetExecutingAssembly(), [repInfo
			]);
	}
	public static async Task<AbaReporter> Create(
		string outputFolder,
		ILoggerFacade logger)
	{
		var reportingService = await CreateService();
		return new AbaReporter(outputFolder, reportingService, logger);
	}

	public static string[] Validate(
		Contractor contractor,
		IEnumerable<PayslipDisplayViewModel> payslips,
		IEnumerable<OrgEmployeeDto> employees)
	{
		// Collects every problem rather than stopping at the first; an empty array means nothing
		// was found, and that includes the no-payslip case.
		var ret = new List<string>();
		if (payslips==null || payslips.Count()==0)
		{
			return ret.ToArray(); // no payslips so no output file
		}

		foreach(var payslip in payslips)
		{
			// Matches on EmployeeId, so with duplicate ids the first employee wins, the same one
			// that ToRows picks with First.
			var employee = employees.FirstOrDefault(a=>a.EmployeeId== payslip.EmployeeId);
			if (employee is null)
			{
				ret.Add($"We got a null employee {payslip.EmployeeId}");
			}
			else
			{
				var (isok, comment) = Employee.ValidateBankAccount(employee.BankBSB, employee.BankAccountNumber);
				if (!isok) ret.Add($"ID {employee.EmployeeId} {comment}");
			}


			// Zero and negative net pay are flagged for each payslip, whether or not its employee
			// was found.
			if (payslip.NetPayAmount==0)
			{
				ret.Add($"ID {payslip.EmployeeId} Net payment is zero!");
			}
			else if (payslip.NetPayAmount < 0)
			{
				ret.Add($"ID {payslip.EmployeeId} Net payment is negative!");
			}
		}

		// validate contractor
		if (contractor.BankLetterCode is null || contractor.BankLetterCode.Length != 3)
		{
			ret.Add($"Employer needs a 3 letter Bank Abbreviation");
		}

		// The employer BSB is numeric, so it is padded to six digits before the shared check, e.g.
		// 62000 becomes "062000"; a null BSB passes null through.
		var (isok2, comment2) = Employee.ValidateBankAccount(contractor.BankBSB?.ToString("000000"), contractor.BankAccountNumber);
		if (!isok2) ret.Add("Employer " + comment2);

		return ret.ToArray();
	}


	public async Task<string?> EmployerAbaFile(
		Contractor contractor,
		IEnumerable<PayslipDisplayViewModel> payslips,
		IEnumerable<OrgEmployeeDto> employees,
		string suffix)
	{

		// No payslips means no file is written and the result is null, which matches Validate's
		// empty answer.
		if (payslips is null || payslips.Count() == 0) return null;

		var args = new Dictionary<string, object>();
		var rowA1 = GetRow1(contractor);

		var rowsB = ToRows(contractor, payslips, employees);

		var row3 = GetRow3(contractor, payslips);
		var row4 = GetRow4(payslips);

		args["rowsA"] = new[] { rowA1 };
		args["rowsB"]= rowsB;
		args["rowsC"] = new[] { row3 };
		args["rowsD"] = new[] { row4 };

		// The file name takes the period end from the first payslip only, formatted yyMMdd as six
		// digits.
		var startDate = payslips.First().PayPeriodStart;
		var endDate = payslips.First().PayPeriodEnd;

		var output_file_name = endDate.ToString("yyMMdd");

		// Spaces are removed and the name goes through FileTool.SafeFile, then anything longer
		// than seven characters keeps its first seven, e.g. "YummyFoods" becomes "YummyFo".
		var employerName = FileTool.SafeFile(contractor.ContractorName.Replace(" ",""));
		if (employerName.Length>6)
		{
			employerName = employerName.Substring(0, 7);
		}


		// sometimes the same employer has multiple with same end date with different pay category than
		// we need to add some unique identifier to the file name, so 
		var path = FileTool.PrepareOutputFilePath($"ABA{employerName}{output_file_name}{suffix}.ABA",
			outfolder); ;

		// FileMode.Create replaces any existing file, so a repeat run for the same employer, date
		// and suffix overwrites it.
		using var output = new FileStream(path, FileMode.Create,
			FileAccess.Write);

		var ok = await reportingService.GenerateReportAsync(
			AbaReporter.REPORTNAME_Aba
			,
			args, output);
		// The stream is disposed before File.Delete so the open handle is released; the using
		// declaration disposing it again afterwards is harmless for FileStream.
		if (!ok)
		{
			output.Dispose();
			File.Delete(path);
			return null;
		}

		return path;
	}


	/// <summary>
	/// Builds one detail row per payslip in input order; BSB and account numbers lose dashes and
	/// spaces, e.g. "062-000" becomes "062000".
	/// </summary>
	static IDictionary<string, object>[] ToRows(
		Contractor contractor,
		IEnumerable<PayslipDisplayViewModel> payslips,
		IEnumerable<OrgEmployeeDto> employees)
	{
		// TransRef is the first 9 chars of the employer name
		var employerName = contractor.BusinessName.Replace(" ","");
		// The TransRef prefix is the space-free business name capped at nine characters, followed
		// by a space and the period end as dd/MM/yy.
		if (employerName.Length > 9)
		{
			employerName = employerName.Substring(0, 9);
		}

		var bpayRows = new List<Dictionary<string, object>>();
		foreach(var payslip in payslips)
		{
			var calc = (IPayCosts)payslip;
			var employee = employees.First(a => a.EmployeeId == payslip.EmployeeId);
			// A blank bank account name falls back to last name, ". ", then first name.
			var employeeName = string.IsNullOrWhiteSpace(employee.BankAccountName)?employee.LastName + ". " + employee.FirstName:employee.BankAccountName;



			// Amount is net pay times 100 with no int cast, unlike the totals in GetRow3 and
			// GetRow4; EmployerName keeps at most the first 16 characters, spaces included.
			bpayRows.Add(new()
			{
				["Bsb"] = employee.BankBSB.Replace("-","").Replace(" ",""),
				["AccountNumber"] = employee.BankAccountNumber.Replace("-","").Replace(" ",""),
				["Amount"] = calc.NetPay * 100, // cents
				["AccountName"] = employeeName,
				["TransRef"] = employerName + " " + payslip.PayPeriodEnd.ToString("dd/MM/yy"),
				["FromBsb"] = contractor.BankBSB,
				["FromAccount"] = contractor.BankAccountNumber.Replace("-","").Replace(" ",""),
				["EmployerName"] = (contractor.BusinessName.Length>16)?contractor.BusinessName.Substring(0,16):contractor.BusinessName,
				["Filler"] = ""

			});
		}
		return bpayRows.ToArray();
	}

	/// <summary>
	/// ProcessDate is the day the file is built, not a date from the pay period.
	/// </summary>
	static Dictionary<string, object> GetRow1(Contractor c)
	{
		return new()
		{
			["Filler"] = "",
			["Bank"] = c.BankLetterCode,
			["EmployerName"] = c.BusinessName,
			["BankApca"] = c.BankApcaNumber,
			["ProcessDate"] = DateTime.Today
		};
	}

	/// <summary>
	/// The balancing row carries the summed net pay against the employer's own BSB and account. The
	/// int cast drops any fraction of a cent, e.g. net pays of 1234.56 and 100.00 sum to 1334.56,
	/// giving 133456.
	/// </summary>
	static Dictionary<string, object> GetRow3(Contractor c, IEnumerable<PayslipDisplayViewModel> payslips)
	{
		// TransRef should be invoice number, but we don't have it stored atm
		// so substitute with employer name again
		var employerName = c.BusinessName.Replace(" ", "");
		if (employerName.Length > 9)
		{
			employerName = employerName.Substring(0, 9);
		}

		return new()
		{	["Bsb"] = c.BankBSB,
			["AccountNumber"] = c.BankAccountNumber.Replace("-", "").Replace(" ", ""),
			["Amount"] = (int)(
				payslips.Cast<IPayCosts>().Sum(a => a.NetPay) * 100
			),
			["AccountName"] = c.BusinessName,
			["TransRef"] = employerName,
			["FromBsb"] = c.BankBSB,
			["FromAccount"] = c.BankAccountNumber.Replace("-", "").Replace(" ", ""),
			["EmployerName"] = (c.BusinessName.Length > 16) ? c.BusinessName.Substring(0, 16) : c.BusinessName,
			["Filler"] = ""
		};
	}

	/// <summary>
	/// Credit and debit carry the same total. RecordCount is the detail rows plus the one balancing
	/// row, e.g. three payslips give 4.
	/// </summary>
	static Dictionary<string, object> GetRow4(IEnumerable<PayslipDisplayViewModel> payslips)
	{
		var total = (int)(payslips.Cast<IPayCosts>().Sum(a => a.NetPay) * 100);
		return new()
		{
			["TotalCredit"] = total,
			["TotalDebit"] = total,
			["RecordCount"] = payslips.Count()+1 // add 1 for the balancing record
			,
			["Filler"] = ""
		};
	}
}
