/*
 * Writes sales data to CSV files in an output folder and renders a sale's delivery note. Create
 * builds a service with one CSV report and wraps it with the folder and logger. SalesListCsv and
 * SalesItemsCsv flatten sales into rows, with a header row first. They store the rows under
 * "rows", stream the result into a new file, and return its path. ProduceConNoteXaml is static and
 * builds its own single-report XML service on every call, so it does not need an instance.
 */
using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.ReportTypes;
using Punfai.Report.Utils;
using Yummy;
using Yummy.List;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Sales;

namespace Yummy.Reporter;

public class SalesReporter
{
    /// <summary>
    /// Names the report definitions looked up in the reporting services.
    /// </summary>
    private const string REPORTNAME_SalesListCsv = "SalesListCsv";
    private const string REPORTNAME_SalesItemsCsv = "SalesItemsCsv";
    private const string REPORTNAME_ConNoteXaml = "ConNoteXaml";

    protected string outfolder;
    protected readonly IReportingService reportingService;
    protected readonly ILoggerFacade logger;

    public SalesReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }

    public static async Task<IReportingService> CreateService()
    {
        var foType = new IbexFoReportType();
        var csvType = new CsvReportType();

        // Only the sales list report is registered here, so every instance method renders through
        // REPORTNAME_SalesListCsv.
        List<ReportInfo> infos =
        [
            new(REPORTNAME_SalesListCsv, csvType.Name, "PassThrough", null)
        ];

        var service = await ReportingService.CreateAssemblyEmbedded([foType, csvType],
            System.Reflection.Assembly.GetExecutingAssembly(), infos, null);
        return service;
    }

    /// <summary>
    /// The sale's delivery (consignment) note as the XAML of a WPF FlowDocument, for the shed to
    /// show and print; null, with the reason logged, when it cannot be written.
    /// </summary>
    public static async Task<string?> ProduceConNoteXaml(SaleDisplayViewModel sale, ILoggerFacade log)
    {
        var xmlType = new XmlReportType();
        // Points the report at the con_note.xml template embedded in this assembly, with no
        // script.
        var info = new ReportInfo.Builder().NoScript(REPORTNAME_ConNoteXaml, xmlType, "Yummy.Reporter.Sales.con_note.xml").Build();
        var service = await ReportingService.CreateAssemblyEmbedded([xmlType],
            System.Reflection.Assembly.GetExecutingAssembly(), [info], null);

        using var output = new MemoryStream();
        // Receives the generator's messages, so that a failure can be logged with its cause.
        using var stdout = new MemoryStream();
        // The template gets the view model under the key "sale". A false result means no usable
        // output.
        if (!await service.GenerateReportAsync(REPORTNAME_ConNoteXaml, new Dictionary<string, object?> { ["sale"] = sale }, output, stdout))
        {
            log?.Error("Error producing the delivery note of sale {0}: {1}", sale.DisplayNumber, stdout.ToUtf8String());
            return null;
        }
        // The XAML is read back from the output bytes as UTF-8 text.
        return output.ToUtf8String();
    }

    public static async Task<SalesReporter> Create(string outputFolder, ILoggerFacade logger)
    {
        var service = await CreateService();

        return new SalesReporter(outputFolder, service, logger);
    }

    public async Task<string?> SalesListCsv(IEnumerable<Sale> records, IEnumerable<PunnetType> punnetTypes, IEnumerable<SaleChargeType> chargeTypes)
    {
        // Count() enumerates the sequence, and later steps enumerate it again.
        if (records is null || records.Count() == 0)
        {
            return null;
        }

        var data = new Dictionary<string, object>();
        var allRows = new List<List<object>>();

        var trayIds = records.SelectMany(s => s.Pallets.SelectMany(p => p.Trays)).Select(i => i.PunnetTypeId)
            .Distinct().ToArray();

        // Only charge types and punnet types that occur in at least one sale get a column. Types
        // missing from the supplied lists are dropped.
        var chargeIds = records.SelectMany(s => s.Charges.Select(c => c.ChargeTypeId)).Distinct().ToArray();

        var activePunnets = punnetTypes.Where(p => trayIds.Contains(p.PunnetTypeId)).OrderBy(p => p.PayslipDesc).ToArray();
        var activeCharges = chargeTypes.Where(c => chargeIds.Contains(c.Id)).OrderBy(c => c.Id).ToArray();

        // The header and every row are built from the same two sorted arrays, so the columns line
        // up. For example, sales with charge ids 3 and 1 and punnets described "B" and "A" give
        // the columns 1, 3, A, B. That makes 11 fixed columns, plus 2 charge columns, plus 2
        // punnet columns, plus Comments, for 16 in all.
        allRows.Add(getSaleOneLineHeader(activeCharges.Select(a => a.Description).ToArray(),
            activePunnets.Select(a => a.PayslipDesc).ToArray()));
        var rows = records.Select(a => getSaleOneLineRow(a, activeCharges, activePunnets));
        allRows.AddRange(rows);

        data["rows"] = allRows;

        var filename = FileTool.PrepareOutputFilePath("Sales list.csv", outfolder);
        // FileMode.Create replaces any file already at the prepared path.
        using (var outputFileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            await reportingService.GenerateReportAsync(REPORTNAME_SalesListCsv, data, outputFileStream, null, true);
        }

        return filename;
    }

    public async Task<string?> SalesListCsv(IEnumerable<SaleDisplayViewModel> records)
    {
        if (records is null || records.Count() == 0)
        {
            return null;
        }

        var data = DicTool.ToTemplatedCsvData(records);
        // The file name carries the first record's DisplayNumber.
        var filename = FileTool.PrepareOutputFilePath($"Sales list {records.First().DisplayNumber}.csv", outfolder);
        using (var outputFileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            await reportingService.GenerateReportAsync(REPORTNAME_SalesListCsv, data, outputFileStream, null, true);
        }

        return filename;
    }

    private static List<object> getSaleOneLineHeader(string[] chargeTypes, string[] trayTypes)
    {
        var header = new List<object>()
        {
            "Sale Id",
            "Date",
            "Purchase Order",
            "Customer",
            "Gross",
            "Net",
            "Paid",
            "Owing",
            "Pallets",
            "Trays",
            "Priced"
        };
        header.AddRange(chargeTypes);
        header.AddRange(trayTypes);
        header.Add("Comments");

        return header;
    }

    private static List<object> getSaleOneLineRow(Sale sale, IEnumerable<SaleChargeType> activeCharges,
        IEnumerable<PunnetType> activePunnets)
    {
        var list = new List<object>();

        list.Add(sale.GrowerSaleId);
        list.Add(sale.SaleDate.Date.ToShortDateString());
        list.Add(sale.PurchaseOrder);
        // Prefers the delivery customer and falls back to the customer name when it is null.
        list.Add(sale.DeliveryCustomerName ?? sale.CustomerName);
        list.Add(sale.SalesGross);
        list.Add(sale.SalesNet);
        list.Add(sale.AmountPaid);
        list.Add(sale.AmountOwing);
        list.Add(sale.PalletCount);
        list.Add(sale.TrayCount);
        // Writes "No" when any tray lacks a price, and leaves the cell empty otherwise.
        list.Add(sale.UnpricedTrays > 0 ? "No" : "");

        foreach (var ch in activeCharges)
        {
            // Sums every charge of this type on the sale. The total is 0 when the sale has none,
            // so each row keeps the full column count.
            var sum = sale.Charges.Where(a => a.ChargeTypeId == ch.Id).Sum(a => a.Amount);
            list.Add(sum);
        }

        foreach (var pun in activePunnets)
        {
            var sum = sale.Pallets.SelectMany(a => a.Trays).Where(a => a.PunnetTypeId == pun.PunnetTypeId).Sum(a => a.TrayCount);
            // Sums the trays of this punnet type across all pallets. The total is cast to decimal
            // so the numeric columns share a type.
            list.Add((decimal)sum);
        }

        list.Add(sale.Comment);

        return list;
    }


    public async Task<string?> SalesItemsCsv(IEnumerable<Sale> records, IEnumerable<PunnetType> punnetTypes, IEnumerable<Cultivar> cultivars)
    {
        if (records is null || records.Count() == 0)
        {
            return null;
        }

        var data = new Dictionary<string, object>();
        var allRows = new List<List<object>>();

        var trayIds = records.SelectMany(s => s.Pallets.SelectMany(p => p.Trays)).Select(i => i.PunnetTypeId)
            .Distinct().ToArray();

        var thesePunnets = punnetTypes.Where(p => trayIds.Contains(p.PunnetTypeId)).OrderBy(p => p.PayslipDesc).ToArray();

        allRows.Add(getSaleItemsLineHeader());
        foreach (var line in records)
        {
            var tps = line.GetTrayPricings(punnetTypes, cultivars);
            // Each sale yields one row per priced tray line. SaleGuid must have a value, or
            // reading Value throws InvalidOperationException.
            foreach (var item in TrayPricingVM.FromRecords(tps, line.SaleGuid!.Value))
            {
                allRows.Add(getLineItem(line, item));
            }
        }

        data["rows"] = allRows;

        var filename = FileTool.PrepareOutputFilePath("Sales list.csv", outfolder);
        using (var outputFileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
            await reportingService.GenerateReportAsync(REPORTNAME_SalesListCsv, data, outputFileStream, null, true);
        }

        return filename;
    }


    private static List<object> getSaleItemsLineHeader()
    {
        // These twelve columns must stay in the same order as the values added in getLineItem.
        return new List<object>()
        {
            "Sale Id",
            "Date",
            "Purchase Order",
            "Customer",
            "Tray count",
            "Tray type",
            "Inner count",
            "Grade",
            "Size",
            "Variety",
            "Tray price",
            "Line total"
        };
    }

    private static List<object> getLineItem(Sale sale, TrayPricingVM lineItem)
    {
        var list = new List<object>();

        list.Add(sale.GrowerSaleId);
        list.Add(sale.SaleDate.Date.ToShortDateString());
        list.Add(sale.PurchaseOrder);
        list.Add(sale.DeliveryCustomerName ?? sale.CustomerName);
        
        list.Add(lineItem.TrayCount);
        list.Add(lineItem.TrayType);
        list.Add(lineItem.InnerCount);
        list.Add(lineItem.Grade);
        list.Add(lineItem.Size);
        list.Add(lineItem.Cultivar);
        list.Add(lineItem.TrayPrice);
        list.Add(lineItem.LineTotal);
        

        return list;
    }
}
