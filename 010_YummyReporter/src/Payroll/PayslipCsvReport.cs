using Punfai.Report;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter.Payroll;

/// <summary>
/// What the payslip CSV reports share: the payslips read from the data, and a header row with data
/// rows handed to a CSV report with no template.
/// </summary>
internal static class PayslipCsvReport
{
    /// <summary>
    /// Fails for a format other than "csv" and when "payslips" is missing or empty; else writes the
    /// rows that build makes of the payslips.
    /// </summary>
    public static Task<ResultMessage<Stream>> Run(IDictionary<string, object> data, string format, string reportName,
        IReportingService reportingService, Func<IReadOnlyList<PayslipDisplayViewModel>, List<List<object?>>> build)
    {
        if (format != ITalredexReport.ReportTypeCsv)
            return Task.FromResult(ResultMessage<Stream>.Fail("unsupported format " + format));
        if (!data.TryGetValue("payslips", out var value) || value is not IEnumerable<PayslipDisplayViewModel> source)
            return Task.FromResult(ResultMessage<Stream>.Fail("payslips are required"));
        var payslips = source.ToList();
        if (payslips.Count == 0)
            return Task.FromResult(ResultMessage<Stream>.Fail("No payslips!"));
        var rows = new Dictionary<string, object> { ["rows"] = build(payslips) };
        return ITalredexPayslipsReport.run(rows, reportName, reportingService);
    }

    /// <summary>
    /// The pay items of the payslips that are costs (types below 99), each with the date it counts
    /// on: its work date, or its payslip's period end.
    /// </summary>
    public static IEnumerable<(PayItemFlat Item, DateTime Date)> CostItems(IEnumerable<PayslipDisplayViewModel> payslips)
        => payslips.SelectMany(p => PayItemFlat.FromPayslips([p])
            .Where(a => a.CostTypeId < 99)
            .Select(a => (a, a.WorkDate ?? p.PayPeriodEnd)));
}
