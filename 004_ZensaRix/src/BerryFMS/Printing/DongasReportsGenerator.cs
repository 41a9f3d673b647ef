/*
 * Builds WPF FlowDocuments for the occupancy overview and the rent audit reports, then prints them
 * on a queue remembered in the local user config. ChoosePrinter saves the chosen queue's full name
 * under DongasPrinterKey. The print methods pass that same key to RegularPrinter, and the shared
 * key is the only link between choosing and printing. Printing failures are caught, logged and
 * returned as a failed ResultMessage instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Punfai.Report;
using Punfai.Report.Wpf;

using ZensaRix.Printing;

using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;

namespace BerryFMS.Printing
{
	public class DongasReportsGenerator
	{
		/// <summary>
		/// This config key holds the saved print queue name, and both ChoosePrinter and
		/// RegularPrinter use it.
		/// </summary>
		public const string DongasPrinterKey = "DongasPrinterKey";
		private readonly IAppConfig localUserConfig;
		private readonly ILoggerFacade log;

		public DongasReportsGenerator(IAppConfig localUserConfig, ILoggerFacade logger)
		{
			this.localUserConfig = localUserConfig;
			this.log = logger;
		}


		public async Task<FlowDocument> CreateFlowAsync(List<ExtendedDongaOccupancyViewModel> overview)
		{
			var reportType = new WpfXamlReportType()
			{

			};

			return await DongasReporterFlowExtended.ProduceOverviewXaml(overview, log);
		}

		public async Task<FlowDocument> CreateFlowAsync(List<RentAuditReport> audit)
		{
			var reportType = new Punfai.Report.Wpf.WpfXamlReportType()
			{

			};

			return await DongasReporterFlowExtended.ProduceAuditXaml(audit, reportType, log);
		}

		/// <summary>
		/// Puts the overview in a scroll viewer with its vertical scrollbar hidden, inside a
		/// uniformly stretching Viewbox, so the whole document scales to fit the space it gets.
		/// </summary>
		async Task<Control> CreatePrintableDongasOverview(List<ExtendedDongaOccupancyViewModel> overview)
		{

			var flowDocument = await CreateFlowAsync(overview);
			var theFlowDocViewer = new FlowDocumentScrollViewer();

			theFlowDocViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
			theFlowDocViewer.Document = flowDocument;

			Viewbox vb = new Viewbox();
			vb.Stretch = Stretch.Uniform;
			vb.Margin = new Thickness(15, 10, 15, 10);
			vb.HorizontalAlignment = HorizontalAlignment.Stretch;
			vb.VerticalAlignment = VerticalAlignment.Top;
			vb.Child = theFlowDocViewer;


			UserControl userControl = new UserControl();
			userControl.Content = vb;
			return userControl;

		}

		public async Task<ResultMessage> PrintOverviewAsync(List<ExtendedDongaOccupancyViewModel> overview)
		{
			try
			{
				var flowDocument = await CreateFlowAsync(overview);
				RegularPrinter printer = new RegularPrinter(DongasPrinterKey, localUserConfig, log);
				// WPF units are 1/96 inch, so 72 units on each side gives a 0.75 inch margin.
				var marginSize = new Thickness(72, 72, 72, 72);
				await printer.Print(flowDocument, marginSize, false);
			}
			catch (Exception ex)
			{
				log?.Error("Error printing dongas overview: " + ex);
				return ResultMessage.Fail(ex.Message);
			}

			// Success is returned only when building and printing finished without an exception.
			return ResultMessage.EmptySuccess;
		}

		public async Task<ResultMessage> PrintAuditAsync(List<RentAuditReport> audit)
		{
			try
			{
				var flowDocument = await CreateFlowAsync(audit);
				RegularPrinter printer = new RegularPrinter(DongasPrinterKey, localUserConfig, log);
				var marginSize = new Thickness(72, 72, 72, 72);
				await printer.Print(flowDocument, marginSize, false);
			}
			catch (Exception ex)
			{
				log?.Error("Error printing dongas audit: " + ex);
				return ResultMessage.Fail(ex.Message);
			}

			return ResultMessage.EmptySuccess;
		}

		public async Task<bool> ChoosePrinter()
		{
			var printDialog = new PrintDialog();
			// Preselecting the saved queue is best effort. If the print server or the named queue
			// can't be reached, the exception is ignored and the dialog opens with its default
			// queue.
			try
			{
				System.Printing.LocalPrintServer server = new System.Printing.LocalPrintServer();
				var printerName = localUserConfig.Get(DongasPrinterKey);
				if (!string.IsNullOrWhiteSpace(printerName))
				{
					printDialog.PrintQueue = server.GetPrintQueue(printerName);
				}
			}
			catch (Exception)
			{

			}

			// The modal dialog takes keyboard focus, so the focused element is captured here and
			// given focus again after the dialog closes.
			var focusedElement = Keyboard.FocusedElement;
			bool? printDialogResult = printDialog.ShowDialog();
			focusedElement?.Focus();
			// A null result from closing the dialog or a false result from cancelling it both
			// return false, and the config is left unchanged.
			if (printDialogResult != true)
				return false;

			// The choice is persisted before the media sizes are logged, so later prints use this
			// queue.
			localUserConfig.Set(DongasPrinterKey, printDialog.PrintQueue.FullName);
			await localUserConfig.Save();

			var pq = printDialog.PrintQueue;

			log.LogInfo("defaultMediaSize: {0}", pq.DefaultPrintTicket.PageMediaSize);
			log.LogInfo("userMediaSize: {0}", pq.UserPrintTicket.PageMediaSize);

			return true;
		}
	}
}
