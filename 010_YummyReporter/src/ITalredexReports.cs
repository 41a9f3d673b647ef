using Punfai.Report;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Reporter;

/// <summary>
/// A report over the payslips of one employer. The typed RunReport gathers its arguments under the
/// keys the reports read, lets the report prepare them (prepare) and runs it.
/// </summary>
public interface ITalredexEmployerPayslipsReport : ITalredexReport
{
    /// <summary>Fills data in place before the template is filled; reports that prepare nothing keep this.</summary>
    Task prepare(string format, Dictionary<string, object> data) => Task.CompletedTask;

    async Task<ResultMessage<Stream>> RunReport(string format, Contractor employer, Organisation org,
        IEnumerable<PayslipDisplayViewModel> payslips, DateTime startDate, DateTime endDate, decimal superRate, decimal gstRate)
    {
        var data = new Dictionary<string, object>
        {
            ["employer"] = employer,
            ["org"] = org,
            ["payslips"] = payslips,
            ["startDate"] = startDate,
            ["endDate"] = endDate,
            ["superRate"] = superRate,
            ["gstRate"] = gstRate,
        };
        await prepare(format, data);
        return await RunReport(data, format);
    }

    static Task<ResultMessage<Stream>> run(IDictionary<string, object> data, string reportName, IReportingService reportingService)
        => TalredexReportRun.RunAsync(data, reportName, reportingService);
}

/// <summary>
/// A report over a pay period's payslips, of every employer.
/// </summary>
public interface ITalredexPayslipsReport : ITalredexReport
{
    /// <summary>Fills data in place before the template is filled; reports that prepare nothing keep this.</summary>
    Task prepare(string format, Dictionary<string, object> data) => Task.CompletedTask;

    async Task<ResultMessage<Stream>> RunReport(string format, IEnumerable<PayslipDisplayViewModel> payslips,
        DateTime startDate, DateTime endDate, IEnumerable<Contractor> contractors, decimal superRate, decimal gstRate)
    {
        var data = new Dictionary<string, object>
        {
            ["payslips"] = payslips,
            ["startDate"] = startDate,
            ["endDate"] = endDate,
            ["contractors"] = contractors,
            ["superRate"] = superRate,
            ["gstRate"] = gstRate,
        };
        await prepare(format, data);
        return await RunReport(data, format);
    }

    static Task<ResultMessage<Stream>> run(IDictionary<string, object> data, string reportName, IReportingService reportingService)
        => TalredexReportRun.RunAsync(data, reportName, reportingService);
}
