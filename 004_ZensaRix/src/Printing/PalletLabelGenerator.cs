/*
 * Prints a pallet label. The pallet is rendered to label XAML, which is turned into a FlowDocument
 * and centred and stretched in a control. The control is then passed with the PalletLabelPrinter
 * key and the user config to RegularPrinter and printed with a margin of 10 on every side.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Yummy.App;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Reporter;
using Yummy.Types;

namespace ZensaRix.Printing;

public class PalletLabelGenerator
{
    public const string PrinterKey = "PalletLabelPrinter";

    static async Task<FlowDocument> CreateFlowAsync(PalletDisplayViewModel pallet, ILoggerFacade? log)
    {
        string xaml = await ShedPalletReporter.ProducePalletLabelXaml(pallet, log);
        return ZensaRix.Shell.Reports.XamlReporter.ProduceFlowDocument(xaml);
    }
    
    public static async Task<ResultMessage> PrintAsync(PalletDisplayViewModel pallet, IAppConfig localUserConfig, ILoggerFacade? log)
    {
        // Any exception from building or printing is logged and returned as a failed ResultMessage
        // carrying its message, so callers check the result instead of catching.
        try
        {
            FlowDocument pageFlow = await CreateFlowAsync(pallet, log);

            Control flowControl = ZensaRix.Shell.Reports.XamlReporter.CenterAndStretch(pageFlow);

            var wpfPrinter = new RegularPrinter(PrinterKey, localUserConfig, log);
            await wpfPrinter.Print(flowControl, new Thickness(10), false);
        }
        catch (Exception ex)
        {
            log?.Error("Error printing WPF pallet label: " + ex);
            return ResultMessage.Fail(ex.Message);
        }
        return ResultMessage.EmptySuccess;
    }
}
