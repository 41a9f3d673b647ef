/*
 * Two payroll report outputs are produced here. The accounting control report pulls dates and
 * payslips out of a loose data dictionary, turns them into a model through a model builder, and
 * then either writes that model as a XAML FlowDocument in memory or hands it to a prepared-report
 * renderer for CSV. A separate static writer flattens a period aggregate into CSV with one row per
 * breakdown, repeating that employer's totals on each row.
 */
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Punfai.Report;
using Yummy.Payroll;
using Yummy.Payroll.Reporting;
using Yummy.Reporter.Model;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// Holds one model builder and one renderer per instance, and reuses them for every call to
/// RunReport.
/// </summary>
public sealed class PayrollAccountingControlReport : ITalredexPayslipsReport
{
    public const string ReportNameWpf = "PayrollAccountingControlReportWpf";
    public const string ReportNameCsv = "PayrollAccountingControlReportCsv";
    private readonly PreparedReportRenderer renderer;
    private readonly PayrollAccountingControlModelBuilder modelBuilder = new();

    public PayrollAccountingControlReport(IReportingService reportingService)
    {
        renderer = new PreparedReportRenderer(reportingService);
    }

    public string ReportName => "Payroll Accounting Control";

    public string[] Formats => ["wpf", "csv"];

    public static IEnumerable<ReportInfo> GetReportInfos()
    {
        // Only the CSV name is registered as a no-script report, because the WPF output is built
        // by RenderWpf rather than by a prepared report.
        return [new ReportInfo.Builder().NoScriptCsv(ReportNameCsv).Build()];
    }

    public async Task<ResultMessage<Stream>> RunReport(
        IDictionary<string, object> data,
        string format)
    {
        // Each check returns a failed result instead of throwing. The format is checked first,
        // then startDate, endDate and payslips, so the caller sees the first problem only.
        if (format is not ("wpf" or "csv")) { return ResultMessage<Stream>.Fail($"unsupported format {format}"); }
        if (!data.TryGetValue("startDate", out object? value) || value is not DateTime startDate) { return ResultMessage<Stream>.Fail("startDate is required"); }
        if (!data.TryGetValue("endDate", out value) || value is not DateTime endDate) { return ResultMessage<Stream>.Fail("endDate is required"); }
        if (!data.TryGetValue("payslips", out value) || value is not IEnumerable<PayslipDisplayViewModel> source) { return ResultMessage<Stream>.Fail("payslips are required"); }
        // The payslip sequence is materialised once, so the count check and the model builder read
        // the same items.
        var payslips = source.ToList();
        if (payslips.Count == 0) { return ResultMessage<Stream>.Fail("No payslips!"); }

        var model = modelBuilder.Build(new PayrollAccountingControlInput(startDate, endDate, payslips));

        // WPF output is produced synchronously here. CSV is rendered asynchronously through the
        // prepared report registered under the CSV name.
        return format == "wpf"
            ? ResultMessage.Succeed(RenderWpf(model))
            : await renderer.RenderAsync(format == "wpf" ? ReportNameWpf : ReportNameCsv, model);
    }

    /// <summary>
    /// Reads fixed model keys and casts both row collections to List&lt;List&lt;object?&gt;&gt;. A
    /// missing key or a different row type throws rather than returning a failed result.
    /// </summary>
    private static Stream RenderWpf(IReadOnlyDictionary<string, object> model)
    {
        XNamespace p = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
        var document = new XDocument(new XElement(p+"FlowDocument",
            new XAttribute(XNamespace.Xmlns+"x", x),
            new XAttribute("FontFamily","Arial"),new XAttribute("FontSize","13"),new XAttribute("PagePadding","12"),
            Paragraph(p,"Payroll Accounting Control","22",true),
            Paragraph(p,$"{model["periodString"]} · {model["basis"]} basis · {model["scope"]}"),
            Paragraph(p,$"Payslips: {model["payslipCount"]} · Employees: {model["employeeCount"]} · Calculation: {model["calculationVersion"]}","11"),
            Paragraph(p,"Control totals","16",true),Table(p,(List<List<object?>>)model["controlRows"]),
            Paragraph(p,"Employer positions","16",true),Table(p,(List<List<object?>>)model["employerRows"]),
            Paragraph(p,"BAS whole-dollar views discard cents. They are derived views of payroll, not lodged BAS or accounting-system evidence.","10")));
        // With formatting disabled the XAML is written on a single line. Encoding.GetBytes adds no
        // byte-order mark.
        return new MemoryStream(Encoding.UTF8.GetBytes(document.ToString(SaveOptions.DisableFormatting)));
    }
    private static XElement Paragraph(XNamespace ns,string text,string fontSize="13",bool bold=false)
    {
        // Every paragraph gets a 4-unit top and bottom margin. The default size of 13 matches the
        // document font size.
        var paragraph = new XElement(ns+"Paragraph",new XAttribute("Margin","0,4,0,4"),new XAttribute("FontSize",fontSize),text);
        if (bold) { paragraph.Add(new XAttribute("FontWeight","Bold")); }
        return paragraph;
    }
    /// <summary>
    /// Each inner list becomes one table row and each item one cell, with only a bottom border. A
    /// null cell is written as empty text.
    /// </summary>
    private static XElement Table(XNamespace ns,IEnumerable<List<object?>> rows)=>
        new(ns+"Table",new XAttribute("CellSpacing","0"),new XElement(ns+"TableRowGroup",rows.Select(row=>new XElement(ns+"TableRow",row.Select(cell=>new XElement(ns+"TableCell",new XAttribute("BorderBrush","#DDDDDD"),new XAttribute("BorderThickness","0,0,0,1"),new XAttribute("Padding","3"),new XElement(ns+"Paragraph",new XAttribute("Margin","0"),cell?.ToString()??string.Empty)))))));
}

public static class PayrollPeriodAggregateCsvReport
{
    /// <summary>
    /// These 35 headers must stay in the same order as the fields array built for each row, because
    /// columns are matched by position only.
    /// </summary>
    private static readonly string[] Headers =
    [
        "Calculation version","Date basis","Period start","Period end","Source watermark","Warnings",
        "Employer ID","Employer","ABN","Payslip count","Employee count","Gross wages","Eligible allowances",
        "Salary sacrifice","W1 compatible gross","W2 PAYGW","Net pay","Super guarantee","Employer super",
        "Super payable","Child support deduction","Child support garnishee",
        "Pay item type ID","Pay item type","Activity ID","Activity","Division code","Division","Location ID","Location","Region","State",
        "Amount","Hours","Quantity"
    ];

    public static async Task<Stream> CreateAsync(PayrollPeriodAggregate aggregate)
    {
        var output = new MemoryStream();
        // The encoder writes no byte-order mark, and a buffer size of -1 selects the default.
        // leaveOpen keeps the returned stream usable after the writer is disposed.
        await using var writer = new StreamWriter(output, new UTF8Encoding(false), -1, leaveOpen: true);
        await writer.WriteLineAsync(string.Join(",", Headers.Select(Csv)));
        // No breakdowns gives a header-only file. An employer with no breakdowns gets no row at
        // all.
        foreach (var detail in aggregate.Breakdowns)
        {
            // Single throws if no employer, or more than one, has the breakdown's EmployerId.
            var totals = aggregate.Employers.Single(item => item.EmployerId == detail.EmployerId);
            object?[] fields =
            [
                aggregate.CalculationVersion, aggregate.DateBasis,
                aggregate.Period.StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                aggregate.Period.EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                aggregate.SourceWatermark.Token, string.Join(" | ", aggregate.Warnings),
                totals.EmployerId, totals.EmployerName, totals.EmployerAbn,
                totals.PayslipCount, totals.EmployeeCount,
                totals.GrossWages, totals.EligibleAllowances, totals.SalarySacrifice,
                totals.W1CompatibleGross, totals.W2Paygw, totals.NetPay,
                totals.SuperGuarantee, totals.EmployerSuper, totals.SuperPayable,
                totals.ChildSupportDeduction, totals.ChildSupportGarnishee,
                detail.PayItemTypeId, detail.PayItemTypeName, detail.ActivityId,
                detail.ActivityName, detail.DivisionCode, detail.DivisionName,
                detail.LocationId, detail.LocationName, detail.Region, detail.State,
                detail.Amount, detail.Hours, detail.Quantity
            ];
            await writer.WriteLineAsync(string.Join(",", fields.Select(Csv)));
        }
        // Flushing before rewinding makes sure all buffered rows reach the stream before the
        // caller reads it.
        await writer.FlushAsync();
        output.Position = 0;
        return output;
    }

    /// <summary>
    /// Null becomes an empty unquoted field. Any other value is quoted with its inner quotes
    /// doubled, so Say "hi" becomes "Say ""hi""". Decimals use invariant culture, so 1234.50m is
    /// written as "1234.50" whatever the machine's culture.
    /// </summary>
    private static string Csv(object? value) =>
        value == null ? string.Empty : "\"" +
            (value is decimal d ? d.ToString(CultureInfo.InvariantCulture) : value.ToString() ?? string.Empty)
                .Replace("\"", "\"\"") + "\"";
}
