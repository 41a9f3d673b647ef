/*
 * Prints WPF content to a Windows print queue whose full name is stored in the app config under a
 * caller-supplied key. Each print path first resolves the stored queue; when lookup fails, it
 * shows the print dialog, saves the new choice and looks it up again. It then takes the page size
 * from the queue's user print ticket, falling back to 80 × 80 mm via WpfUnits.MmToDots, and writes
 * a paginator through an XpsDocumentWriter. Controls go through RegularPaginator,
 * IPrintControlGenerator content through GeneratorPaginator, and flow documents through their own
 * paginator, with Write logging and rethrowing print failures.
 */
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using Yummy.App;
using Yummy.Logging;
using ZensaRix.Utils;

namespace ZensaRix.Printing;

public class RegularPrinter
{
    private readonly ILoggerFacade log;
    private readonly IAppConfig localUserConfig;
    private readonly string printerKey;

    public RegularPrinter(string printerKey, IAppConfig localUserConfig, ILoggerFacade logger)
    {
        this.localUserConfig = localUserConfig;
        log = logger;
        this.printerKey = printerKey;
    }

    public async Task<bool> ChoosePrinter()
    {
        var printDialog = new PrintDialog();
        // Preselects the stored queue in the dialog; any error while looking it up is swallowed so
        // the dialog still opens with its own default.
        try
        {
            var printServer = new LocalPrintServer();
            var printQueueName = localUserConfig.Get(printerKey);
            if (!string.IsNullOrWhiteSpace(printQueueName))
                printDialog.PrintQueue = printServer.GetPrintQueue(printQueueName);

        }
        catch (Exception)
        {

        }
        // The modal dialog takes keyboard focus, so the element that had it is captured here and
        // refocused afterwards.
        var focusedElement = Keyboard.FocusedElement;
        var result = printDialog.ShowDialog();
        focusedElement?.Focus();
        if (result != true)
            return false;
        // The full queue name is persisted under printerKey, which is what every later lookup
        // reads.
        localUserConfig.Set(printerKey, printDialog.PrintQueue.FullName);
        await localUserConfig.Save();
        var q = printDialog.PrintQueue;

        log.LogInfo("defaultMediaSize: {0}", q.DefaultPrintTicket.PageMediaSize);
        log.LogInfo("userMediaSize: {0}", q.UserPrintTicket.PageMediaSize);


        return true;
    }

    public async Task Print(System.Windows.Documents.FlowDocument flow, Thickness margin, bool landscape = false)
    {
        string printerName = localUserConfig.Get(printerKey);
        var printServer = new LocalPrintServer();
        PrintQueue q;
        try
        {
            // A null result and the exceptions caught below both lead to the printer dialog; if
            // the user cancels, nothing is printed.
            q = printServer.GetPrintQueue(printerName);
            if (q is null)
                throw new PrintSystemException();
        }
        catch (Exception ex) when (ex is PrintSystemException or ArgumentException)
        {
            bool choosen = await ChoosePrinter();
            if (!choosen)
                return;
            printerName = localUserConfig.Get(printerKey);
            q = printServer.GetPrintQueue(printerName);

        }

        var ticket = q.UserPrintTicket;
        // Orientation is set on the ticket later passed to Write, and the page size is swapped to
        // match: media of 300 × 500 printed landscape gives a 500 × 300 page.
        ticket.PageOrientation = landscape ? PageOrientation.Landscape : PageOrientation.Portrait;

        var page = ticket.PageMediaSize;
        double w = page.Width ?? WpfUnits.MmToDots(80), h = page.Height ?? WpfUnits.MmToDots(80);
        Size pageSize = landscape ? new Size(h, w) : new Size(w, h);
        XpsDocumentWriter xpsd = PrintQueue.CreateXpsDocumentWriter(q);

        var paginator=((IDocumentPaginatorSource)flow).DocumentPaginator;

        paginator.PageSize = pageSize;
        flow.PagePadding = margin;
        // An infinite column width keeps the FlowDocument in one column spanning the page, and
        // PagePadding applies the margin inside it.
        flow.ColumnWidth = double.PositiveInfinity;
        Write( xpsd, paginator, ticket);
    }

    /// <summary>
    /// this get current printer
    /// </summary>
    /// <param name="choosePrinter"></param>
    /// <returns></returns>
    public async Task<PrintQueue?> GetQueue(bool choosePrinter = true)
    {
        string printerName = localUserConfig.Get(printerKey);
        var printServer = new LocalPrintServer();
        PrintQueue q;
        try
        {
            q = printServer.GetPrintQueue(printerName);
            if (q is null)
                throw new PrintSystemException();
        }
        catch (Exception ex) when (ex is PrintSystemException or ArgumentException)
        {
            // With choosePrinter false, a missing printer gives null without showing any dialog.
            if (!choosePrinter)
                return null;
            bool choosen = await ChoosePrinter();
            if (!choosen)
                return null;
            printerName = localUserConfig.Get(printerKey);
            q = printServer.GetPrintQueue(printerName);

        }
        return q;
    }

    public Size GetPageSizeDots(PrintQueue q, Size defaultSizeDots, bool landscape = false)
    {
        // Only missing media dimensions fall back to defaultSizeDots, and each axis falls back
        // separately.
        var page = q.UserPrintTicket.PageMediaSize;
        double w = page.Width ?? defaultSizeDots.Width;
        double h = page.Height ?? defaultSizeDots.Height;

        if (!landscape)
            return new Size(w, h);
        return new Size(h, w);
    }

    public async Task Print(System.Windows.Controls.Control control)
    {
        await Print(control, new Thickness(0),false);
    }

    public async Task Print(System.Windows.Controls.Control control, Thickness margin, bool landscape = false)
    {
        PrintQueue? q= await this.GetQueue();
        if (q is null)
            return;
        // Orientation is set on the same UserPrintTicket that the synchronous overload later
        // passes to Write, so the setting reaches the printer.
        q.UserPrintTicket.PageOrientation = landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
        Size pageSize=GetPageSizeDots(q, WpfUnits.MmToDots(new Size(80, 80)), landscape);
        this.Print(control,q,margin, pageSize );
        return;
    }

    public void Print(System.Windows.Controls.Control control, PrintQueue q, Thickness margin, Size pageSize)
    {
        XpsDocumentWriter xpsd = PrintQueue.CreateXpsDocumentWriter(q);
        // Each call creates a new writer and paginator, so every call is a separate print job;
        // drawMargin false keeps the border white.
        RegularPaginator paginator = new RegularPaginator(control, pageSize, margin, false);
        Write(xpsd, paginator, q.UserPrintTicket);
        return;
    }

    public async Task Print(IPrintControlGenerator pages, Thickness margin)
    {
        PrintQueue? q = await this.GetQueue();
        if (q is null)
            return;
        // Generator output is always sized for portrait.
        Size pageSize = GetPageSizeDots(q, WpfUnits.MmToDots(new Size(80, 80)), false);
        this.Print(pages, q, margin, pageSize);
        return;
    }

    public void Print(IPrintControlGenerator pages, PrintQueue q, Thickness margin, Size pageSize)
    {
        XpsDocumentWriter xpsd = PrintQueue.CreateXpsDocumentWriter(q);
        GeneratorPaginator paginator = new GeneratorPaginator(pages, pageSize, margin, false);
        Write(xpsd, paginator, q.UserPrintTicket);
        return;
    }

    /// <summary>
    /// Write Document into Printer Using XPS Doc
    /// </summary>
    private void Write(XpsDocumentWriter writer, DocumentPaginator paginator, PrintTicket ticket)
    {
        try
        {
            writer.Write(paginator, ticket);
        }
        catch (Exception ex)
        {
            log?.Error($"WPF/XPS print failed for printer setting '{printerKey}': {ex}");
            // Rethrows after logging so callers see the failure; PdfPrintTool turns it into a
            // failed result.
            throw;
        }
    }
}
