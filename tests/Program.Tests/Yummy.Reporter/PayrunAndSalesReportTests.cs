/*
 * Runs the payroll and sales reporters on two hand-built payslips for one employer and on one
 * hand-built sale, and checks the files and streams they produce down to exact figures. Every
 * payslip report is driven from the same Slips data, so the same totals recur: gross 1500, tax
 * 190, net 1310, super 172.50 and 76 hours. File-writing reporters work in a per-instance temp
 * folder. The current culture is en-AU for each instance's life because expected dates and
 * currency strings depend on it.
 */
using System.Globalization;
using System.Xml.Linq;
using UglyToad.PdfPig;
using Xunit;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing;
using Yummy.Payroll;
using Yummy.Reporter;
using Yummy.Reporter.Payroll;
using Yummy.Sales;

namespace Program.Tests;

/// <summary>
/// The pay-run and sales reports as 004 starts them (PayrunReporter, ReportMachine, AbaReporter,
/// SalesReporter), on payslips and sales made here.
/// </summary>
public class PayrunAndSalesReportTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own folder, which Dispose removes
    /// again.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "payrun-tests-" + Guid.NewGuid().ToString("N"));
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;

    /// <summary>
    /// en-AU gives day-first dates such as 02/07/2024 and dollar amounts such as $850.00, which the
    /// expected strings below rely on.
    /// </summary>
    public PayrunAndSalesReportTests() => CultureInfo.CurrentCulture = new CultureInfo("en-AU");

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    // The employer banks at a branch whose BSB (083-000) starts with 0: held as the number 83000.
    private static Contractor Employer() => new(7, "Acme", null, 0m, 0m, false, null, null, null, 51824753556, "Acme Berries Pty Ltd",
        null, null, "VIC", null, null, null, "NAB", 123456m, 83000m, "12345678", null, null, false, false, false, null, null, true, null, null, false, null);

    /// <summary>
    /// Hours worked are set only on hourly wage lines, where they equal the quantity; every line is
    /// dated 2 July 2024, inside the pay period.
    /// </summary>
    private static PayslipItemDisplayViewModel Line(PayslipItemTypes type, string description, decimal amount, decimal? quantity = null)
        => new() { ItemType = new PayslipItemType((int)type, description), Description = description, Amount = amount, Quantity = quantity,
            HoursWorked = type == PayslipItemTypes.HourlyWage ? quantity : null, WorkDate = new DateTime(2024, 7, 2) };

    /// <summary>
    /// Tax is stored as a negative amount and super as 11.5% of the wage. So Jane's slip (1000
    /// wage, 150 tax) nets 850 and carries 115 super.
    /// </summary>
    private static PayslipDisplayViewModel Slip(int employeeId, string name, decimal wage, decimal tax) => new()
    {
        PayslipId = 100 + employeeId, EmployeeId = employeeId, EmployeeName = name, ContractorId = 7, ContractorName = "Acme",
        PayPeriodStart = new DateTime(2024, 7, 1), PayPeriodEnd = new DateTime(2024, 7, 7), PaymentDate = new DateTime(2024, 7, 9),
        PayslipItems = [Line(PayslipItemTypes.HourlyWage, "Picking", wage, 38m), Line(PayslipItemTypes.Tax, "Tax", -tax),
            Line(PayslipItemTypes.SuperGuarantee, "Super", wage * 0.115m)]
    };

    /// <summary>
    /// Summed over both slips: wages 1500, tax 190, net 1310, super 172.50, and 38 hours each for
    /// 76 in all.
    /// </summary>
    private static PayslipDisplayViewModel[] Slips() => [Slip(11, "Jane Citizen", 1000m, 150m), Slip(12, "Ann Smith", 500m, 40m)];

    private static string PdfText(string path)
    {
        using var pdf = PdfDocument.Open(File.ReadAllBytes(path));
        // Words are joined by spaces and pages by newlines, so a check can match a run of adjacent
        // figures such as the RCTI totals line.
        return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
    }

    [Fact]
    public async Task Payslips_pdf_per_employer_shows_each_worker_and_net_pay()
    {
        var reporter = await PayrunReporter.Create(folder, new TestLogger());

        var result = await reporter.GenerateContractorPayslipPDFs([Employer()], Slips());

        Assert.True(result.Success);
        var text = PdfText(Path.Combine(folder, "Acme payslips.pdf"));
        Assert.Contains("Jane Citizen", text);
        Assert.Contains("Ann Smith", text);
        // Net pay: the wage less tax; the super guarantee goes to the fund.
        Assert.Contains("$850.00", text);
        Assert.Contains("$460.00", text);
    }

    [Fact]
    public async Task Payrun_summary_pdf_totals_the_employers_payslips()
    {
        var reporter = await PayrunReporter.Create(folder, new TestLogger());

        await reporter.GenerateContractorPayslipSummaries([Employer()], Slips());

        var text = PdfText(Path.Combine(folder, "Acme payslips summary.pdf"));
        Assert.Contains("Jane Citizen", text);
        Assert.Contains("$1,500.00", text);
        Assert.Contains("$1,310.00", text);
    }

    [Fact]
    public async Task Pay_item_sheet_lists_each_workers_earning_lines_but_not_tax()
    {
        var reporter = await PayrunReporter.Create(folder, new TestLogger());

        await reporter.GeneratePayItemSheets([Employer()], Slips());

        var lines = File.ReadAllLines(Path.Combine(folder, "Acme pay items.csv"));
        Assert.Equal("Employee Id,Name,Employer,Work date,Location,Activity,Cost type,Hours,Quantity,Rate,Cost", lines[0]);
        // The file holds a header plus one row per worker: each slip's tax and super lines produce
        // no row, only its wage line does.
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("11,Jane Citizen,Acme,02/07/2024,", lines[1]);
        Assert.EndsWith(",1000", lines[1]);
        Assert.StartsWith("12,Ann Smith,Acme,", lines[2]);
    }

    [Fact]
    public async Task Contractor_rcti_prints_each_cost_line_to_the_cent()
    {
        var reporter = await PayrunReporter.Create(folder, new TestLogger());
        var contractor = Employer();
        contractor.SetOptions(false, false);

        var path = await reporter.ContractorRCTI(Yummy.Types.YummyWeek.FromDate(new DateTime(2024, 7, 7)), contractor, Slips(), Employer(), 0.1m, 0.115m, []);

        var text = PdfText(path);
        // Wages 1500, super at 11.5% 172.50, subtotal 1672.50, GST at 10% 167.25, total 1839.75.
        Assert.Contains("1500.00 172.50 1672.50 167.25 1839.75", text);
    }

    [Fact]
    public async Task Each_payslips_csv_report_of_the_machine_writes_the_workers()
    {
        var machine = await ReportMachine.Create(new TestLogger());
        var reports = machine.Reports.OfType<ITalredexPayslipsReport>().Where(r => r.Formats.Contains("csv")).ToArray();
        // A line each report writes from the two slips (wages 1000 and 500, tax 150 and 40, super at 11.5%).
        var expected = new Dictionary<string, string>
        {
            ["Payroll Employer Weeks"] = "Acme,2024-07-01,2,2,76,1500,-190,1310.000,172.500",
            ["Employee Pay Stats"] = "1/7/2024,7/7/2024,12,Ann Smith,Acme,500,460.000,38,500,57.5,-40,,",
            ["Payroll Accounting Control"] = "payroll-accounting-control-v1,PaymentDate,2024-07-01,2024-07-07,7,Acme,,2,2,1500,0,0,1500,1500,190,190,1310.000,172.500,0,172.500,0,0",
            ["Pay Details"] = "11,Jane Citizen,Acme,2/7/2024,,,,Picking,,Picking,38,38,,1000,0,1000,,",
            ["Pay Entitlements"] = "EmployeeId,EmployeeName,EmployerName,PayPeriodEnd,Description,Accrued,Taken,Balance",
            ["State Payroll"] = ",2,76,1500",
            ["Monthly Production Costs"] = "2024-07,,Picking,76,76,1500",
            ["Weekly Costs"] = "2024-07-01,,Picking,76,76,1500",
        };
        // Both name lists are compared in sorted order, so any added, removed or renamed csv
        // payslips report breaks this until the dictionary above matches.
        Assert.Equal(expected.Keys.Order(), reports.Select(r => r.ReportName).Order());

        foreach (var report in reports)
        {
            // Each report gets the same slips, the 1–7 July period, the employer and the two
            // rates. For Payroll Employer Weeks the expected line reads 2 and 2, then 76 hours,
            // 1500 gross, -190 tax, 1310 net and 172.5 super.
            var result = await report.RunReport("csv", Slips(), new DateTime(2024, 7, 1), new DateTime(2024, 7, 7), [Employer()], 0.115m, 0.1m);

            Assert.True(result.SuccessWithValue, report.ReportName + ": " + result.Message);
            // The stream is rewound before reading, since it may be left positioned at its end
            // after writing.
            result.Result!.Position = 0;
            var lines = new StreamReader(result.Result).ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r'));
            Assert.Contains(expected[report.ReportName], lines);
        }
    }

    [Fact]
    public async Task Payment_allocation_csv_of_the_machine_allocates_the_employers_costs()
    {
        var machine = await ReportMachine.Create(new TestLogger());
        var report = machine.Reports.OfType<ITalredexEmployerPayslipsReport>().Single();
        var employer = Employer();
        employer.SetOptions(false, false);
        var org = new Yummy.Central.Organisation("SB", "FARM", "FS1", "Sunny Berries", null!, null!, null!, "", 7, null!, [], "");

        var result = await report.RunReport("csv", employer, org, Slips(), new DateTime(2024, 7, 1), new DateTime(2024, 7, 7), 0.115m, 0.1m);

        Assert.True(result.SuccessWithValue, result.Message);
        result.Result!.Position = 0;
        // The count of 3 covers the header, the one cost-centre row and whatever follows the final
        // CRLF.
        var lines = new StreamReader(result.Result).ReadToEnd().Split("\r\n");
        // One cost centre: both workers' wages with super at 11.5% and GST at 10% on the lot.
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("CostCentreCode,OrgCode,", lines[0]);
        // The figures repeat the RCTI (1500 wages, 172.5 super, 1672.5 subtotal, 167.25 GST,
        // 1839.75 total) under the organisation's FARM code.
        Assert.Equal("FARM,,,,,,,,,,Picking,76,1500.000000,172.500000,0.000000,0.000000,0.000000,1672.500000,167.250000,1839.750000", lines[1]);
    }

    private static OrgEmployeeDto Employee(int id, string first, string last, string bsb, string account) => new(null, id, null, first, last, null, null, null, null,
        7, "Acme", null, null, true, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, false, false,
        null, null, null, null, null, "NAB", null, bsb, account, null, null, null, null, null, null, null, null, null, null, null, null, null, null, false, false, false);

    [Fact]
    public async Task Aba_file_pays_each_worker_their_net_and_balances_from_the_employer()
    {
        var reporter = await AbaReporter.Create(folder, new TestLogger());
        var employees = new[] { Employee(11, "Jane", "Citizen", "063-000", "11112222"), Employee(12, "Ann", "Smith", "083-004", "33334444") };
        // Validate returns problem messages; the list is empty here because both slips match an
        // employee with bank details and pay a non-zero net.
        Assert.Empty(AbaReporter.Validate(Employer(), Slips(), employees));

        var path = await reporter.EmployerAbaFile(Employer(), Slips(), employees, "");

        // The date in the file name, 240707, is the pay period end, not the 9 July payment date.
        Assert.Equal("ABAAcme240707.ABA", Path.GetFileName(path));
        var lines = File.ReadAllLines(path!);
        // The records are the header, one credit per worker, the balancing debit, then the
        // trailer; every record is fixed at 120 characters.
        Assert.Equal(5, lines.Length);
        Assert.All(lines, l => Assert.Equal(120, l.Length));
        Assert.StartsWith("0                 01NAB       Acme Berries Pty Ltd      123456PAYROLL", lines[0]);
        // The record is type 1, then BSB, account and transaction code 53, then the amount in
        // cents over ten digits. 0000085000 is Jane's 850.00 net. The name follows as surname,
        // full stop, first name.
        Assert.StartsWith("1063-000 11112222 530000085000Citizen. Jane", lines[1]);
        Assert.StartsWith("1083-004 33334444 530000046000", lines[2]);
        // The balancing debit from the employer's account, then the totals: 1310.00 each way, 3 detail records.
        Assert.StartsWith("1083-000 12345678 130000131000", lines[3]);
        // After 7999-999 and blanks come three ten-digit cent totals: net 0 because the credits
        // equal the debit, then 1310.00 and 1310.00.
        Assert.StartsWith("7999-999            000000000000001310000000131000", lines[4]);
        // The record count sits at offset 74 over six digits and counts the debit record as well
        // as the two credits.
        Assert.Equal("000003", lines[4].Substring(74, 6));
    }

    [Fact]
    public void Aba_validation_names_the_worker_with_no_employee_and_the_unpaid_one()
    {
        // Employee 13 has no matching employee record and a zero wage, so this slip trips both
        // checks.
        var slips = new[] { Slip(11, "Jane Citizen", 1000m, 150m), Slip(13, "Nobody", 0m, 0m) };

        var problems = AbaReporter.Validate(Employer(), slips, [Employee(11, "Jane", "Citizen", "063-000", "11112222")]);

        Assert.Contains("We got a null employee 13", problems);
        Assert.Contains("ID 13 Net payment is zero!", problems);
    }

    private static Sale MakeSale()
    {
        var punnet = new Guid("11111111-1111-1111-1111-111111111111");
        var trays = new[]
        {
            new PalletTray(1, Guid.NewGuid(), 3, punnet, "L", "A", 40, null, 12m, 2),
        };
        var pallet = new Pallet(4711, 9, Guid.NewGuid(), new DateTimeOffset(2025, 2, 1, 7, 30, 0, TimeSpan.Zero), "Shed 1", "jo", null, null, "FARM",
            new DateTime(2025, 2, 2), null, null, null, null, trays, 2);
        // The two Freight charges of 10 and 15 both carry charge type 1, so the sales CSV shows
        // them in a single column totalling 25.
        return new Sale("FARM", 9, Guid.NewGuid(), DateTimeOffset.Now, DateTimeOffset.Now, "jo", "jo", 1, 5, "PO-77", new DateTime(2025, 2, 3), null, "",
            [pallet], null!, new DateTime(2025, 2, 4), null, null, null, false,
            [new SaleCharge(Guid.NewGuid(), null, 9, 1, "Freight", 10m, true), new SaleCharge(Guid.NewGuid(), null, 9, 1, "Freight", 15m, true)],
            "fragile, keep cold", "Fresh Markets", null, [], "CN-1");
    }

    /// <summary>
    /// PayslipDesc "250g" is what names this punnet's column in the sales CSV.
    /// </summary>
    private static PunnetType[] Punnets() => [new PunnetType(3, "Punnet 250g (12)", "P250", 250, 12, false, 1, null, "CT", "P", false, "punnet", "carton", "BB") { PayslipDesc = "250g" }];

    [Fact]
    public async Task Sales_summary_csv_has_a_column_per_charge_and_tray_type_in_use()
    {
        var reporter = await SalesReporter.Create(folder, new TestLogger());

        var path = await reporter.SalesListCsv([MakeSale()], Punnets(), SaleChargeType.GetDefaultList());

        var lines = File.ReadAllLines(path!);
        Assert.Equal(2, lines.Length);
        Assert.Equal("Sale Id,Date,Purchase Order,Customer,Gross,Net,Paid,Owing,Pallets,Trays,Priced,"
            + SaleChargeType.GetDefaultList().First(c => c.Id == 1).Description + ",250g,Comments", lines[0]);
        // No tray is priced, so gross and paid are 0, and the 25 in charges makes net and owing
        // -25. The one pallet's 40 trays fill both the trays and 250g columns. The comment is
        // quoted because it contains a comma.
        Assert.Equal("9," + new DateTime(2025, 2, 3).ToShortDateString() + ",PO-77,Fresh Markets,0,-25,0,-25,1,40,No,25,40,\"fragile, keep cold\"", lines[1]);
        // An empty sale list gives null instead of a path.
        Assert.Null(await reporter.SalesListCsv([], Punnets(), SaleChargeType.GetDefaultList()));
    }

    [Fact]
    public async Task Con_note_is_a_flow_document_with_the_sales_lines()
    {
        var display = SaleDisplayViewModel.FromSale(MakeSale(), Punnets(), []);

        var xaml = await SalesReporter.ProduceConNoteXaml(display, new TestLogger());

        var doc = XDocument.Parse(xaml!);
        Assert.Equal("FlowDocument", doc.Root!.Name.LocalName);
        Assert.Contains("Delivery note 9", doc.Root.Value);
        Assert.Contains("Fresh Markets", doc.Root.Value);
        Assert.Contains("Consignment CN-1", doc.Root.Value);
        Assert.Contains("Punnet 250g (12)", doc.Root.Value);
    }
}
