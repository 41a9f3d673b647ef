using Barcoder;
using Barcoder.Qr;
using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.Utils;
using SvgLib;
using Yummy.Hardware;
using Yummy.Logging;

namespace Yummy.Reporter.Barcodes;

/// <summary>
/// Writes sheets of barcode labels as PDF files in the output folder: A4, two labels across and
/// five down, each label its title, its caption when it has one, and the scancode as a QR code
/// holding the same text the app's punnet QR codes hold.
/// </summary>
public class BarcodeReporter
{
    private const string REPORTNAME_Sheet2x5Pdf = "BarcodeSheet2x5Pdf";
    private const int Columns = 2;
    private const int RowsPerPage = 5;

    private readonly string outfolder;
    private readonly IReportingService reportingService;
    private readonly ILoggerFacade logger;
    private readonly IScanEncoder encoder = new QRStraightEncoder(new RetroEncoder());

    public BarcodeReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<BarcodeReporter> Create(string outputFolder, ILoggerFacade logger)
    {
        var foType = new IbexFoReportType();
        var sheet = new ReportInfo.Builder()
            .NoScript(REPORTNAME_Sheet2x5Pdf, foType, "Yummy.Reporter.Barcodes.sheet_2x5.fo")
            .Build();
        var service = await ReportingService.CreateAssemblyEmbedded([foType],
            System.Reflection.Assembly.GetExecutingAssembly(), [sheet], null);
        return new BarcodeReporter(outputFolder, service, logger);
    }

    public Task<string> GenerateSheet2x5(IEnumerable<BarcodeShortVM> barcodes, string title, bool fileInNewOrder)
        => GenerateSheet2x5(barcodes.Select(b => Label(b.Title, null, b.Scancode)), title, fileInNewOrder);

    public Task<string> GenerateSheet2x5(IEnumerable<BarcodeTitleCaptionVM> barcodes, string title, bool fileInNewOrder)
        => GenerateSheet2x5(barcodes.Select(b => Label(b.Title, b.Caption, b.Scancode)), title, fileInNewOrder);

    /// <summary>
    /// Labels run across each row, then down the page; with fileInNewOrder they run down the left
    /// column of a page first, then down the right one. The file is named after the title, so a
    /// new sheet of the same title replaces the last one. Returns the path of the PDF.
    /// </summary>
    private async Task<string> GenerateSheet2x5(IEnumerable<Dictionary<string, object?>> labels, string title, bool fileInNewOrder)
    {
        var rows = new List<Dictionary<string, object?>>();
        foreach (var page in labels.Chunk(Columns * RowsPerPage))
        {
            for (int r = 0; r < (page.Length + Columns - 1) / Columns; r++)
            {
                var cells = new List<Dictionary<string, object?>>();
                for (int c = 0; c < Columns; c++)
                {
                    int i = fileInNewOrder ? c * RowsPerPage + r : r * Columns + c;
                    cells.Add(i < page.Length ? page[i] : new Dictionary<string, object?>());
                }
                rows.Add(new Dictionary<string, object?> { ["Cells"] = cells });
            }
        }

        var data = new Dictionary<string, object?> { ["Title"] = title, ["Rows"] = rows };
        var filename = FileTool.PrepareOutputFilePath($"{title}.pdf", outfolder);
        using var stdout = new MemoryStream();
        bool done;
        using (var outputFileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            done = await reportingService.GenerateReportAsync(REPORTNAME_Sheet2x5Pdf, data, outputFileStream, stdout);
        }
        if (!done)
        {
            var reason = stdout.ToUtf8String();
            logger?.Error("Error producing the barcode sheet {0}: {1}", title, reason);
            throw new InvalidOperationException($"The barcode sheet {title} could not be written: {reason}");
        }
        return filename;
    }

    private Dictionary<string, object?> Label(string title, string? caption, Scancode scancode) => new()
    {
        ["Filled"] = true,
        ["Title"] = title,
        ["Caption"] = caption,
        ["BarcodeSvg"] = QrSvg(encoder.Encode(scancode)),
    };

    /// <summary>
    /// The QR code of the text as SVG, one square per dark module, as the pallet label draws its
    /// QR code.
    /// </summary>
    private static string QrSvg(string text)
    {
        IBarcode barcode = QrEncoder.Encode(text, Barcoder.Qr.ErrorCorrectionLevel.M, Barcoder.Qr.Encoding.Auto);
        SvgDocument svg = SvgDocument.Create();
        svg.Width = 100;
        svg.Height = 100;
        svg.Fill = "#000000";
        svg.ViewBox = new() { Top = 0, Left = 0, Width = barcode.Bounds.X, Height = barcode.Bounds.Y };
        for (var y = 0; y < barcode.Bounds.Y; y++)
        {
            for (var x = 0; x < barcode.Bounds.X; x++)
            {
                if (barcode.At(x, y))
                {
                    SvgRect rect = svg.AddRect();
                    rect.X = x;
                    rect.Y = y;
                    rect.Width = 1;
                    rect.Height = 1;
                }
            }
        }
        using var stream = new MemoryStream();
        svg.Save(stream);
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }
}
