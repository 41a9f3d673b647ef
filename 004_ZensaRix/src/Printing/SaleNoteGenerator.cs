/*
 * Builds a sale delivery note by running a stored report with the sale as its input and loading
 * the XAML it produces as a FlowDocument. The report definition and its script are fetched once
 * and cached in fields, so each later call only sets the "sale" parameter and regenerates the
 * output. CreateControl hosts the resulting document in a centred, width-limited WPF control, the
 * type accepted by RegularPrinter's control print overloads.
 */
using Punfai.Report;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using Yummy.App;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sales;

namespace ZensaRix.Printing;

public class SaleNoteGenerator
{
    public const string PrinterKey = "SalePrinter";

    private readonly ILoggerFacade log;
    private readonly IAppConfig localUserConfig;
    private readonly IReportingService reportingService;
    private readonly IReportRepository reportRepository;
    private readonly ICultivarQuery cultivarQuery;
    private readonly IPunnetTypeQuery punnetTypeQuery;
    private ReportInfo labelReport;
    private bool isLoaded;

    public SaleNoteGenerator(
        IReportingService reportingService,
        IReportRepository reportRepository,
        IAppConfig localUserConfig,
        ILoggerFacade logger)
    {
        this.reportingService = reportingService;
        this.reportRepository = reportRepository;
        this.localUserConfig = localUserConfig;
        log = logger;
    }

    private async Task LoadDataAsync()
    {
        // isLoaded is set only after both fetches succeed, so a failed load is retried on the next
        // call.
        if (isLoaded) return;

        labelReport = await reportRepository.GetAsync(22);
        labelReport.Script = await reportRepository.GetScriptAsync(labelReport.ID);

        isLoaded = true;

    }

    public async Task<FlowDocument> CreateFlow(SaleDisplayViewModel sale)
    {

        await LoadDataAsync();




        // The cached report object is reused, so this overwrites the sale set by the previous
        // call.
        labelReport.SetInputParameter("sale", sale);



        MemoryStream flowXaml = new MemoryStream();
        await reportingService.GenerateReportAsync(labelReport, flowXaml);

        flowXaml.Position = 0;

        // The generated bytes are copied into a fresh stream for XmlReader, independent of where
        // the report writer left its stream position.
        var byteArray = flowXaml.ToArray();

        MemoryStream stream2 = new MemoryStream(byteArray);

        XmlReader reader2 = XmlReader.Create(stream2, new XmlReaderSettings());

        // This placeholder is what the caller gets if XAML loading throws; if the XAML root is not
        // a FlowDocument, the as cast returns null instead.
        var flow = new FlowDocument();
        flow.Blocks.Add(new Paragraph(new Run("Hello")));

        try
        {
            flow =
                System.Windows.Markup.XamlReader.Load(reader2) as FlowDocument;
        }
        catch (Exception ex)
        {
            log?.Error("Error loading generated sales delivery note XAML: " + ex);
        }

        return flow;
    }

    /// <summary>
    /// Generate content
    /// </summary>
    /// <returns></returns>
    public async Task<Control> CreateControl(SaleDisplayViewModel sale)
    {
        var flow = await CreateFlow(sale);

        var scrollViewer = new FlowDocumentScrollViewer();
        // Hiding the vertical scrollbar keeps it out of the rendered note, and the StackPanel
        // below caps the width at 340 and adds 15/10 margins around it.
        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        scrollViewer.Document = flow;

        var stackPanel = new StackPanel();
        stackPanel.Orientation = Orientation.Vertical;
        stackPanel.Margin = new Thickness(15, 10, 15, 10);
        stackPanel.MaxWidth = 340;
        stackPanel.HorizontalAlignment = HorizontalAlignment.Center;
        stackPanel.VerticalAlignment = VerticalAlignment.Center;
        stackPanel.Children.Add(scrollViewer);

        Grid grid = new Grid();
        grid.Children.Add(stackPanel);

        var ret = new UserControl();
        ret.Content = grid;

        return ret;
    }
}
