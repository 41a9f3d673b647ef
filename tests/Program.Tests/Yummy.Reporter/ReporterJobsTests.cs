/*
 * Runs the report writers for super and STP CSVs, host labour reconciliation and payroll-ready
 * CSVs, and the punnet-issue sheets on records built in this file, then checks the exact lines
 * they write. xUnit makes a new instance for each test, so every test gets its own output folder
 * under the temp path and runs under the en-AU culture. Dispose restores the caller's culture and
 * removes the folder. The helpers fix every field except the ones a test changes, so expected
 * lines can be written out in full.
 */
using System.Globalization;
using System.Reflection;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.Reporter;
using Xunit;
using Yummy.Contractors;
using Yummy.Packing.PunnetIssue;
using Yummy.Payroll;
using Yummy.Payroll.LabourCosts;
using Yummy.Payroll.Stp;
using Yummy.Reporter.Payroll;
using Yummy.Reporter.Work;
using Yummy.Work.Reporting;

namespace Program.Tests;

/// <summary>
/// 010's report jobs, as 004 starts them, on data made here: each writes its file through the
/// reporting service and its embedded template.
/// </summary>
public class ReporterJobsTests : IDisposable
{
    /// <summary>
    /// The folder is not created here. The reporters create it when they write, which is why
    /// Dispose and the no-file asserts check that it exists first.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "reporter-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initialisers run before the constructor body, so this holds the culture from before
    /// the switch to en-AU.
    /// </summary>
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;

    /// <summary>
    /// en-AU gives the day-first dates that the expected super and STP lines hold.
    /// </summary>
    public ReporterJobsTests() => CultureInfo.CurrentCulture = new CultureInfo("en-AU");

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// Only the name changes between calls. It is used as the name and, with " Pty Ltd" added, as
    /// the second name field. The STP file name is taken from it.
    /// </summary>
    private static Contractor Employer(string name) => new(7, name, null, 0m, 0m, false, null, null, null, 51824753556, name + " Pty Ltd",
        null, null, "VIC", null, null, null, "NAB", 123456m, 83000m, "12345678", null, null, false, false, false, null, null, true, null, null, false, null);

    /// <summary>
    /// Only the id, first name and amount change. The member number is "M-" plus the id, and the
    /// fund name holds a comma to test quoting.
    /// </summary>
    private static EmployeeSuperRecord SuperRecord(int id, string first, decimal amount) => new(id, new DateTime(2024, 7, 1), new DateTime(2024, 7, 14),
        new DateTime(2023, 1, 9), new DateTime(2024, 7, 12), amount, "Ms", first, "Citizen", "", "F", new DateTime(1990, 5, 4), "123456782",
        "1 Main St", "Mildura", "VIC", "3500", "Australia", "Fund, the", "USI123", "M-" + id, "L1", 7, "Acme", "jane@example.com", "0400000000");

    [Fact]
    public async Task SuperCsv_writes_a_line_per_employee_under_the_templates_header()
    {
        var reporter = await SuperReporter.Create(folder, null!);

        var path = await reporter.ContractorSuperCsv([SuperRecord(11, "Jane", 123.45m), SuperRecord(12, "Ann", 80m)]);

        // The \w* accepts both a short and a long month name, whichever the culture produces.
        Assert.Matches(@"^Super 2024 Jul\w*-1 to Jul\w*-14 Acme\.csv$", Path.GetFileName(path));
        var lines = File.ReadAllLines(path!);
        // One template header line plus one line for each of the two records.
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("Employee Id,Title,First name,Last name", lines[0]);
        // The fund name holds a comma, so it is quoted as one field.
        Assert.StartsWith("11,Ms,Jane,Citizen,,F,04/05/1990,123456782,1 Main St,Mildura,VIC,3500,Australia,jane@example.com,0400000000,\"Fund, the\"", lines[1]);
        Assert.EndsWith(",01/07/2024,14/07/2024,09/01/2023,123.45,Acme", lines[1]);
        Assert.StartsWith("12,Ms,Ann,", lines[2]);
    }

    [Fact]
    public async Task SuperCsv_with_no_records_writes_no_file()
    {
        var reporter = await SuperReporter.Create(folder, null!);

        // An empty list gives a null path. The next assert also passes when the folder was never
        // created.
        Assert.Null(await reporter.ContractorSuperCsv([]));
        Assert.False(Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any());
    }

    /// <summary>
    /// A minimal payee with fixed personal fields. The email is built from the lower-cased first
    /// name.
    /// </summary>
    private sealed class Payee(string id, string first, decimal gross, decimal tax) : IStpPayeeEvent
    {
        public string PayeePayrollID => id;
        public string PayeeFamilyName => "Citizen";
        public string PayeeFirstName => first;
        public string PayeeEmail => first.ToLowerInvariant() + "@example.com";
        public DateTime? PayeeDateOfBirth => new DateTime(1990, 5, 4);
        public string PayeeTFN => "123456782";
        public decimal GetGrossPay() => gross;
        public decimal GetTax() => tax;
        public string GetTaxTypeDescription() => "Regular";
    }

    /// <summary>
    /// The totals add up over the payees: 1000 + 500 gives 1500 gross and 200 + 100 gives 300 tax,
    /// which is the "Gross:,1500,Tax:,300" row. An empty argument list means a pay event with no
    /// payees.
    /// </summary>
    private sealed class PayEvent(params IStpPayeeEvent[] payees) : IStpPayEvent
    {
        public string ProductID => "P1";
        public string BMSID => "BMS-1";
        public string OrgABN => "51824753556";
        public string OrgName => "Acme";
        public string BranchID => "1";
        public string PayrollTrxID => "TRX-9";
        public bool IsFullFileReplacement => false;
        public bool IsUpdate => false;
        public decimal EmployerPeriodW1 => 1500m;
        public decimal EmployerPeriodW2 => 300m;
        public string DeclarationAcceptedBy { get; set; } = "";
        public DateTime RunDateTimeStamp => new(2024, 7, 15, 9, 0, 0);
        public DateTime PayUpdateDate => new(2024, 7, 15);
        public decimal GetGrossPay() => payees.Sum(a => a.GetGrossPay());
        public decimal GetTax() => payees.Sum(a => a.GetTax());
        public bool IsEOFYFinal() => false;
        public DateTime GetPeriodStart() => new(2024, 7, 1);
        public DateTime GetPeriodEnd() => new(2024, 7, 14);
        public int CorrectEvents(Contractor employer) => 0;
        public IEnumerable<IStpPayeeEvent> GetPayees() => payees;
    }

    [Fact]
    public async Task StpSpreadsheet_writes_employer_rows_then_a_row_per_payee()
    {
        var reporter = await StpReporter.Create(folder, null!);

        var path = await reporter.StpSpreadsheet(Employer("Acme Cleaning Co"),
            new PayEvent(new Payee("11", "Jane", 1000m, 200m), new Payee("12", "Ann", 500m, 100m)));

        // The file name takes the employer name with spaces removed and cut to ten characters,
        // "AcmeCleaningCo" becoming "AcmeCleani", then the period end as yyMMdd.
        Assert.Equal("STP Payload AcmeCleani 240714.csv", Path.GetFileName(path));
        var lines = File.ReadAllLines(path!);
        Assert.Equal("BMSID,EmployerPeriodW1,EmployerPeriodW2,RunDateTimeStamp,IsFullFileReplacement,IsUpdate,OrgABN,OrgName,PayUpdateDate,PayrollTrxID", lines[0]);
        Assert.StartsWith("BMS-1,1500,300,", lines[1]);
        Assert.Equal("Gross:,1500,Tax:,300", lines[2]);
        Assert.StartsWith("PayeePayrollID,", lines[3]);
        Assert.Equal("11,Jane,Citizen,jane@example.com,04/05/1990,123456782,1000,200,Regular", lines[4]);
        // Six lines: employer header, employer row, totals row, payee header and one row for each
        // of the two payees.
        Assert.Equal(6, lines.Length);
    }

    [Fact]
    public async Task StpSpreadsheet_without_payees_throws_before_writing_and_without_an_event_gives_null()
    {
        var reporter = await StpReporter.Create(folder, null!);

        // A null event gives null before anything is checked. An event with no payees throws
        // instead, and neither case leaves a file.
        Assert.Null(await reporter.StpSpreadsheet(Employer("Acme"), null!));
        await Assert.ThrowsAsync<InvalidOperationException>(() => reporter.StpSpreadsheet(Employer("Acme"), new PayEvent()));
        Assert.False(Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any());
    }

    /// <summary>
    /// Builds a one-week scope with empty work and payslip sources, the payslip side marked
    /// CommittedPayroll. Only the rows change between tests.
    /// </summary>
    private static HostLabourReconciliationDetailReport DetailReport(params HostLabourReconciliationDetailRow[] rows)
    {
        var scope = new RecordedWorkReportScope("FARM", new DateTime(2024, 7, 1), new DateTime(2024, 7, 7), [7]);
        var work = new HostLabourCostSourceResult(scope, "work", "v1", new DateTimeOffset(2024, 7, 8, 0, 0, 0, TimeSpan.Zero), []);
        var payslips = new HostLabourCostSourceResult(scope, "payslips", "v1", new DateTimeOffset(2024, 7, 8, 0, 0, 0, TimeSpan.Zero), [])
        {
            CalculationStage = WorkerSessionPayCalculationStage.CommittedPayroll
        };
        return new HostLabourReconciliationDetailReport(new HostLabourCostReconciliationSource(scope, work, payslips), rows);
    }

    [Fact]
    public async Task ReconciliationDetailCsv_writes_metadata_header_and_invariant_rows()
    {
        var row = new HostLabourReconciliationDetailRow(new DateTime(2024, 7, 2), "FARM", "HOST", 7, "Acme, Inc", 3, "k1", "BB", 5, "Picking",
            9, "Block 9", "Piece", 1.5m, 42, "Jane \"JJ\" Citizen", "1", "1", "1", null, null, null, null, null, null,
            10m, 10m, 12.5m, 8m, 8m, 8m, 15m, 15m, 0m, 18.75m, 3.75m, "Differs", "Payslip");

        using var stream = await HostLabourReconciliationDetailCsvReport.CreateAsync(DetailReport(row));

        var text = new StreamReader(stream).ReadToEnd();
        // The writer ends lines with CRLF. Splitting on it leaves an empty last element after the
        // final line, which lines[6] checks.
        var lines = text.Split("\r\n");
        Assert.Equal("#artifact,host-labour-reconciliation-detail-csv-v2", lines[0]);
        Assert.Equal("#org,FARM", lines[1]);
        Assert.Equal("#period_start,2024-07-01", lines[2]);
        Assert.Equal("#period_end,2024-07-07", lines[3]);
        Assert.StartsWith("WorkDate,OrgCode,HostOrgCode,", lines[4]);
        // Fields with a comma are quoted, embedded quotes are doubled, and null values come out as
        // empty fields.
        Assert.Equal("2024-07-02,FARM,HOST,7,\"Acme, Inc\",3,k1,BB,5,Picking,9,Block 9,Piece,1.5,42,\"Jane \"\"JJ\"\" Citizen\",1,1,1,,,,,,,"
            + "10,10,12.5,8,8,8,15,15,0,18.75,3.75,Differs,Payslip", lines[5]);
        Assert.Equal("", lines[6]);
    }

    [Fact]
    public async Task ReconciliationDetailCsv_refuses_an_incomplete_report()
    {
        // The with expression copies the report and sets Rows to null, which CreateAsync must
        // reject.
        await Assert.ThrowsAsync<InvalidOperationException>(() => HostLabourReconciliationDetailCsvReport.CreateAsync(DetailReport() with { Rows = null! }));
    }

    // The row 004's punnet-issue history hands in (its PackingPunnetDisplayVM, which lives in the WPF program).
    private sealed record PunnetIssueRow(DateTime IssuedAt, int EmployeeId, string EmployeeName, string PunnetType, int Quantity);

    [Fact]
    public async Task PunnetIssueHistorySheet_writes_a_line_per_issue_from_the_embedded_template()
    {
        // Set up as 004's PissueReporter.CreateService and HistorySheet do.
        var csvType = new CsvReportType();
        // Templates are read from the resources embedded in the assembly that holds DicTool.
        // TemplateFileName is the resource name, and the report is looked up later by its title.
        var service = await ReportingService.CreateAssemblyEmbedded([csvType], Assembly.GetAssembly(typeof(DicTool)),
            [new ReportInfo("Punnet Issue History", csvType.Name, "PassThrough", null) { TemplateFileName = "Yummy.Reporter.Pack.pissue_history_sheet.txt" }], null);
        var rows = new[] { new PunnetIssueRow(new DateTime(2024, 7, 2, 7, 5, 0), 11, "Jane Citizen", "250g", 40),
            new PunnetIssueRow(new DateTime(2024, 7, 2, 7, 9, 0), 12, "Ann Smith", "500g", 24) }.Select(a => DicTool.ToDic(a));
        var path = FileTool.PrepareOutputFilePath("pissues.csv", folder, null);
        using (var output = new FileStream(path, FileMode.Create, FileAccess.Write))
            await service.GenerateReportAsync("Punnet Issue History", new Dictionary<string, object> { ["rows"] = rows }, output, null, true);

        // Blank lines are dropped so that only the header and the data lines are compared.
        var lines = File.ReadAllLines(path).Where(l => l.Length > 0).ToArray();
        Assert.Equal(["Issued at,Employee Id,Employee,Punnet type,Quantity", "2024-07-02 07:05,11,Jane Citizen,250g,40", "2024-07-02 07:09,12,Ann Smith,500g,24"], lines);
    }

    [Fact]
    public async Task PunnetIssueReports_throw_when_generation_fails_and_return_no_file()
    {
        // A reporting service that holds neither punnet-issue report fails both.
        var service = await ReportingService.CreateAssemblyEmbedded([new CsvReportType()], Assembly.GetAssembly(typeof(DicTool)), [], null);
        var reporter = new ZensaRix.Work.PunnetIssue.PissueReporter(folder, service, null);
        await Assert.ThrowsAsync<InvalidOperationException>(() => reporter.HistorySheet([], "pissues.csv"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => reporter.PackerTotals([new PackerTotal(11, [(3, 40)])], [], [], "totals.csv"));
    }

    /// <summary>
    /// Shared by HostSource so that both sides of a reconciliation have the same scope.
    /// </summary>
    private static readonly RecordedWorkReportScope HostScope = new("FARM", new DateTime(2024, 7, 1), new DateTime(2024, 7, 7), [7]);

    /// <summary>
    /// One pay item, where only the amount changes. The stage's name is the source name and is also
    /// set as CalculationStage.
    /// </summary>
    private static HostLabourCostSourceResult HostSource(WorkerSessionPayCalculationStage stage, decimal amount) => new(HostScope, stage.ToString(), "v1", new DateTimeOffset(2024, 7, 8, 0, 0, 0, TimeSpan.Zero),
        [new HostLabourCostPayItem(new PayItem(7, 42, 3, new DateTime(2024, 7, 2), 1, 5, 9, "Picking", "Strawberry", "kg", 20m, 1.5m, amount, 4m),
            "Jane Citizen", "Acme", "BB", "Picking", "Block 9", "HOST")])
    {
        CalculationStage = stage
    };

    [Fact]
    public async Task PayrollReadyHostLabourCsv_prints_a_row_per_pay_outcome()
    {
        var source = HostSource(WorkerSessionPayCalculationStage.Payslip, 30m);

        using var stream = await PayrollReadyHostLabourCsvReport.CreateAsync(PayrollReadyHostLabourProjector.Project(source));

        var lines = new StreamReader(stream).ReadToEnd().Split("\r\n");
        Assert.Equal("#artifact,host-labour-costs-csv-v1", lines[0]);
        // Eight metadata lines come before the header at index 8. The single data row follows,
        // then the empty element left by the final CRLF.
        Assert.Equal(string.Join(",", PayrollReadyHostLabourCsvReport.Headers), lines[8]);
        Assert.Equal("CommittedPayroll,2024-07-02,FARM,HOST,7,Acme,BB,5,Picking,9,Block 9,Hourly work,1,HourlyWage,Strawberry,kg,1.5,1.5,Payroll calculated,1,1,1,20,4,30,"
            + "CommittedPayroll,Payslip,,0.0,false,30,,", lines[9]);
        Assert.Equal("", lines[10]);
    }

    [Fact]
    public async Task ReconciliationSummaryCsv_shows_the_payslip_difference_for_the_work()
    {
        // The work side is PayrollReady at 30 and the payslip side is Payslip at 28.
        var report = HostLabourReconciliationProjector.Project(new HostLabourCostReconciliationSource(HostScope, HostSource(WorkerSessionPayCalculationStage.PayrollReady, 30m), HostSource(WorkerSessionPayCalculationStage.Payslip, 28m)));

        using var stream = await HostLabourReconciliationCsvReport.CreateAsync(report);

        var lines = new StreamReader(stream).ReadToEnd().Split("\r\n");
        Assert.Equal("#artifact,host-labour-reconciliation-csv-v3", lines[0]);
        Assert.StartsWith("WorkDate,OrgCode,HostOrgCode,", lines[7]);
        // So the row shows 30 and 28 with a difference of 28 − 30 = −2, and the status
        // "Different".
        Assert.Equal("2024-07-02,FARM,HOST,7,Acme,,2024-07-02|HOST|ACME|BB|PICKING|BLOCK 9,BB,5,Picking,9,Block 9,Hourly work,,1.5,1.5,,30,,28,-2,Different,0,1,1", lines[8]);
    }
}
