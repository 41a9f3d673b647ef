/*
 * Turns employee, hours and work-day data into files in an Employees subfolder of the output
 * folder. Create builds a reporting service holding one template-less CSV report and hands it to a
 * new reporter. The list methods project their records into rows, and WriteCsv converts the rows
 * with DicTool.ToTemplatedCsvData and streams them through that report into a new file. The visa
 * forms do not use the service: they build a heading row and an optional value row and write them
 * with an Excel filler. Both writers log the path and return it.
 */
using System.IO;
using System.Reflection;
using Punfai.Report;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.ReportTypes;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Reporter;

namespace ZensaRix.People;

/// <summary>
/// Writes the people screen's employee lists (contacts, payroll numbers, hours, work days) to CSV
/// files and the second visa work form to a spreadsheet, all in the output folder. Each method
/// returns the path of the file it wrote.
/// </summary>
public class EmployeesReporter
{
    /// <summary>
    /// The one report name every CSV goes through; CreateService registers it and WriteCsv asks for
    /// it by this name.
    /// </summary>
    private const string REPORTNAME_EmployeesCsv = "EmployeesCsv";
    /// <summary>
    /// Passed to FileTool.PrepareOutputFilePath together with the output folder by both writers.
    /// </summary>
    private const string SubFolder = "Employees";

    private readonly string outfolder;
    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;

    public EmployeesReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<IReportingService> CreateService()
    {
        var csvType = new CsvReportType();
        // Every list is a CSV written straight from its rows, with no template.
        List<ReportInfo> infos = [new(REPORTNAME_EmployeesCsv, csvType.Name, "PassThrough", null)];
        // The service is built over the executing assembly with only the CSV report type.
        return await ReportingService.CreateAssemblyEmbedded([csvType], Assembly.GetExecutingAssembly(), infos, null);
    }

    public static async Task<EmployeesReporter> Create(string outputFolder, ILoggerFacade logger) =>
        new EmployeesReporter(outputFolder, await CreateService(), logger);

    /// <summary>
    /// The anonymous projection picks and renames the fields that reach the file, e.g. PhoneMobile
    /// goes out as Mobile.
    /// </summary>
    public Task<string> EmployeesWithContact(IEnumerable<OrgEmployeeDto> employees) =>
        WriteCsv("Employee contacts", employees.Select(a => new
        {
            a.EmployeeId,
            Name = a.GetDisplayName(),
            a.FirstName,
            a.LastName,
            Contractor = a.ContractorName,
            Mobile = a.PhoneMobile,
            a.Email,
            Street = a.AddrHomeStreet,
            Suburb = a.AddrHomeSuburb,
            State = a.AddrHomeState,
            Postcode = a.AddrHomePostcode,
            Country = a.AddrHomeCountry,
            a.EmergencyContactName,
            a.EmergencyContactPhone,
            a.EmergencyContactRelationship,
        }));

    /// <summary>
    /// The same kind of projection, for tax, bank, passport and super numbers.
    /// </summary>
    public Task<string> EmployeesWithImportantNumbers(IEnumerable<OrgEmployeeDto> employees) =>
        WriteCsv("Employee payroll info", employees.Select(a => new
        {
            a.EmployeeId,
            Name = a.GetDisplayName(),
            Contractor = a.ContractorName,
            a.PayrollId,
            TFN = a.TaxFileNumber,
            a.TaxType,
            a.PassportNumber,
            a.VisaExpiry,
            a.BankName,
            a.BankAccountName,
            BSB = a.BankBSB,
            AccountNumber = a.BankAccountNumber,
            SuperFund = a.SuperFundName,
            USI = a.SuperFundUSI,
            MemberNumber = a.SuperFundMemberNumber,
        }));

    /// <summary>
    /// The file name takes the first record's AsOfDate as yyyy-MM-dd. With no records the null
    /// formats as empty, so the name becomes "Accumulated hours .csv". The sequence is enumerated
    /// twice, once here and once for the ordering.
    /// </summary>
    public Task<string> AccumulatedHours(IEnumerable<AccumulatedHoursRecord> records) =>
        WriteCsv($"Accumulated hours {records.FirstOrDefault()?.AsOfDate:yyyy-MM-dd}",
            records.OrderBy(a => a.EmployeeName));

    public Task<string> WeeklyHours(IEnumerable<EmployeeWeeklyHoursRecord> records) =>
        WriteCsv("Weekly hours", records.OrderBy(a => a.EmployeeName).ThenBy(a => a.WeekStarting));

    /// <summary>
    /// The name carries the first work day's EmployeeId, and the rows are written in WorkDate
    /// order.
    /// </summary>
    public Task<string> WorkDaysRaw(IEnumerable<EmployeeWorkDay> workDays) =>
        WriteCsv($"Work days {workDays.FirstOrDefault()?.EmployeeId}", workDays.OrderBy(a => a.WorkDate));

    /// <summary>
    /// The second visa work form filled for one employee: who they are, the employer they worked
    /// for (their contractor) and the days worked in the period.
    /// </summary>
    public Task<string> GenerateSecondVisaForm(OrgEmployeeDto employee, List<Contractor> contractors, SecondVisaWorkSummary summary)
    {
        // The employer is the contractor whose Id equals the employee's ContractorId. When none
        // matches, the Employer cell falls back to the employee's own ContractorName and the other
        // employer cells stay null.
        var employer = contractors.FirstOrDefault(a => a.Id == employee.ContractorId);
        // The values must follow the 13 headings in SecondVisaFormRows one for one. The address
        // joins street, city, state and postcode with spaces, and Trim removes only the spaces
        // left at either end by empty parts.
        var rows = SecondVisaFormRows(
        [
            employee.GetDisplayName(), employee.DateOfBirth, employee.Nationality, employee.PassportNumber,
            employer?.ContractorName ?? employee.ContractorName, employer?.BusinessName, employer?.ABN,
            employer == null ? null : $"{employer.BusinessStreet} {employer.BusinessCity} {employer.BusinessState} {employer.BusinessPostcode}".Trim(),
            employer?.ContactName, employer?.BusinessPhone,
            summary.StartDate, summary.EndDate, summary.DaysWorked,
        ]);
        // The id and name in the file name keep one employee's form from overwriting another's.
        return WriteSpreadsheet($"Second visa form {employee.EmployeeId} {employee.GetDisplayName()}", rows);
    }

    /// <summary>The second visa work form with its headings only, to be filled by hand.</summary>
    public Task<string> GenerateBlankSecondVisaForm() =>
        WriteSpreadsheet("Second visa form", SecondVisaFormRows(null));

    /// <summary>
    /// Row 0 is always the headings. A null list gives a heading-only blank form; otherwise the
    /// values become row 1.
    /// </summary>
    private static List<List<object?>> SecondVisaFormRows(List<object?>? values)
    {
        var rows = new List<List<object?>>
        {
            new() { "Employee name", "Date of birth", "Nationality", "Passport number",
                "Employer", "Business name", "ABN", "Business address", "Contact person", "Contact phone",
                "Work start date", "Work end date", "Days worked" },
        };
        if (values != null)
            rows.Add(values);
        return rows;
    }

    /// <summary>
    /// FileMode.Create replaces any file already at the prepared path. The stream is closed before
    /// the path is logged and returned.
    /// </summary>
    private async Task<string> WriteCsv<T>(string name, IEnumerable<T> records)
    {
        var data = DicTool.ToTemplatedCsvData(records);
        var filename = FileTool.PrepareOutputFilePath($"{name}.csv", outfolder, SubFolder);
        using (var output = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            await reportingService.GenerateReportAsync(REPORTNAME_EmployeesCsv, data!, output, null, true);
        }
        logger?.Info("Employees report written: {0}", filename);
        return filename;
    }

    /// <summary>
    /// The rows go to the filler under the key "rows", with a null first argument.
    /// </summary>
    private async Task<string> WriteSpreadsheet(string name, List<List<object?>> rows)
    {
        var filename = FileTool.PrepareOutputFilePath($"{name}.xlsx", outfolder, SubFolder);
        using (var output = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            await new ExcelEnumerableFiller().FillAsync(null, new Dictionary<string, object?> { ["rows"] = rows }, output);
        }
        logger?.Info("Employees report written: {0}", filename);
        return filename;
    }
}
