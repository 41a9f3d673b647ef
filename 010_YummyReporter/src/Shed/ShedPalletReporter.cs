using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.ReportTypes;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Reporter.Shed;

namespace Yummy.Reporter;

/// <summary>
/// The shed's pallet label as the XAML of a WPF FlowDocument, for 004 to print: the pallet
/// labeller's "wpf" label.
/// </summary>
public static class ShedPalletReporter
{
    /// <summary>
    /// Throws, with the reason logged, when the label cannot be written.
    /// </summary>
    public static async Task<string> ProducePalletLabelXaml(PalletDisplayViewModel pallet, ILoggerFacade? log)
    {
        var service = await ReportingService.CreateAssemblyEmbedded(types: [new IbexFoReportType(), new XmlReportType()],
            sourceAssembly: typeof(ShedPalletReporter).Assembly, reportInfos: PalletLabeller.GetReportInfos(), scripts: null);
        ITalredexPalletReport labeller = new PalletLabeller(service);
        var result = await labeller.RunReport("wpf", pallet);
        if (!result.SuccessWithValue)
        {
            log?.Error("Error producing the label of pallet {0}: {1}", pallet.DisplayNumber ?? "", result.Message ?? "");
            throw new InvalidOperationException(result.Message);
        }
        return new StreamReader(result.Result!).ReadToEnd();
    }
}
