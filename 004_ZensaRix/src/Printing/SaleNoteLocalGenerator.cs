using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using Punfai.Report;
using Punfai.Report.Wpf;
using Yummy.App;
using Yummy.Sales;
using Yummy.Types;
using Yummy.Logging;
using Yummy.Reporter;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

namespace ZensaRix.Printing
{
    /// <summary>
    /// Builds a sale's delivery note as a FlowDocument and sends it to the printer configured under
    /// PrinterKey.
    /// </summary>
    public class SaleNoteLocalGenerator
    {
        /// <summary>
        /// Config key naming which printer receives sale notes; RegularPrinter looks it up in the
        /// local user config.
        /// </summary>
        public const string PrinterKey = "SalePrinter";
        private readonly ILoggerFacade log;
        private readonly IAppConfig localUserConfig;

        public SaleNoteLocalGenerator(IAppConfig localUserConfig, ILoggerFacade logger)
        {
            this.localUserConfig = localUserConfig;
            log = logger;
        }

        public async Task<FlowDocument> CreateFlowAsync(SaleDisplayViewModel sale)
        {
            // The writer is created but not passed on; ProduceConNoteXaml builds the document's
            // XAML by itself, and it is read into the FlowDocument here.
            var writer = new WpfXamlReportType();
            return (FlowDocument)System.Windows.Markup.XamlReader.Parse(await SalesReporter.ProduceConNoteXaml(sale, log));
        }

        /// <summary>
        /// Prints a sales delivery note asynchronously for the specified sale.
        /// </summary>
        /// <remarks>If printing fails due to an exception, the method logs the error and returns a failed
        /// result containing the exception message.</remarks>
        /// <param name="sale">The sale for which the delivery note will be printed.</param>
        /// <returns>A task that represents the asynchronous print operation. The task result contains a ResultMessage indicating
        /// whether printing succeeded or failed.</returns>
        public async Task<ResultMessage> PrintAsync(SaleDisplayViewModel sale)
        {
            // Document creation and printing share one try, so a failure in either is logged and
            // returned as a failed result instead of thrown.
            try
            {
                var flowDocument = await CreateFlowAsync(sale);
                var printer = new RegularPrinter(PrinterKey, localUserConfig, log);
                // 72 device-independent units at 96 per inch is three quarters of an inch on every
                // side.
                var margin = new System.Windows.Thickness(72);
                await printer.Print(flowDocument, margin, false);
            }
            catch (Exception e)
            {
                // Logs the full exception text with its stack, while the caller only gets the
                // message.
                log?.Error("Error printing sales delivery note: " + e.ToString());
                return ResultMessage.Fail(e.Message);
            }
            return ResultMessage.EmptySuccess;
        }
    }

    public class WtfDocumentPaginatorSource : IDocumentPaginatorSource
    {
        public DocumentPaginator DocumentPaginator { get; private set; }

        public WtfDocumentPaginatorSource(DocumentPaginator paginator)
        {
            this.DocumentPaginator = paginator;
        }
    }
}
