/*
 * Builds the data for a one-pallet report and hands it to the dictionary RunReport; the shared
 * runner fills a memory stream and returns it rewound, or fails with the service's UTF-8 stdout
 * text.
 */
using Punfai.Report;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Reporter;

/// <summary>
/// A report on one pallet.
/// </summary>
public interface ITalredexPalletReport : ITalredexReport
{
    /// <summary>
    /// The pallet is stored under the key "pallet"; note the dictionary overload takes the data
    /// first and the format second.
    /// </summary>
    Task<ResultMessage<Stream>> RunReport(string format, PalletDisplayViewModel pallet)
        => RunReport(new Dictionary<string, object> { ["pallet"] = pallet }, format);

    static Task<ResultMessage<Stream>> run(IDictionary<string, object> data, string reportName, IReportingService reportingService)
        => TalredexReportRun.RunAsync(data, reportName, reportingService);
}

internal static class TalredexReportRun
{
    /// <summary>
    /// Generates the report into a stream, rewound for the caller; on failure the service's message.
    /// </summary>
    public static async Task<ResultMessage<Stream>> RunAsync(IDictionary<string, object> data, string reportName, IReportingService reportingService)
    {
        var output = new MemoryStream();
        var stdout = new MemoryStream();
        var ok = await reportingService.GenerateReportAsync(reportName, data!, output, stdout);
        if (!ok)
        {
            return ResultMessage<Stream>.Fail(System.Text.Encoding.UTF8.GetString(stdout.ToArray()));
        }
        // Without rewinding, a caller reading the stream would start at its end and get no bytes.
        output.Position = 0;
        return ResultMessage.Succeed<Stream>(output);
    }
}
