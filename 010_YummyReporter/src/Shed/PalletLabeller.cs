/*
 * Builds the data for a pallet label and hands it to the reporting service as a WPF or PDF report.
 * RunReport takes the pallet view model out of the caller's dictionary. ToDic then writes flat
 * label fields, plus one ExpandoObject per tray, back into that same dictionary, and the chosen
 * report is run against it. Each tray object carries a QR code SVG from SouthBarcode.
 */
using System.Dynamic;
using Punfai.Report;
using Punfai.Report.Ibex;
using Yummy.List;
using Yummy.Packing;
using Yummy.Reporter.Shed;
using Yummy.Types;

namespace Yummy.Reporter.Shed;

public class PalletLabeller : ITalredexPalletReport
{
    public const string REPORTNAME = "Pallet Labeller";
    public const string REPORTNAME_PalletLabelWpf = "PalletLabelWpf";
    public const string REPORTNAME_PalletLabelPdf = "PalletLabelPdf";

    private IReportingService reportingService;

    /// <summary>
    /// Registers the two templates, the WPF one through the CsXml builder step and the PDF one
    /// through the Ibex FO report type with no script. Their names must match the constants
    /// RunReport switches on.
    /// </summary>
    public static IEnumerable<ReportInfo> GetReportInfos()
    {
        var foReportType = new IbexFoReportType();
        var wpfLabel = new ReportInfo.Builder()
            .CsXml(REPORTNAME_PalletLabelWpf)
            .TemplateFileName("Yummy.Reporter.Shed.pallet_label.xml")
            .Build();
        var label = new ReportInfo.Builder()
            .NoScript(REPORTNAME_PalletLabelPdf, foReportType, "Yummy.Reporter.Shed.pallet_label.fo")
            .Build();
        return [wpfLabel, label];
    }

    public PalletLabeller(IReportingService reportingService)
    {
        this.reportingService = reportingService;
    }

    public string ReportName => PalletLabeller.REPORTNAME;

    public string[] Formats => new[] { "wpf", "pdf" };

    public Task<ResultMessage<Stream>> RunReport(
        IDictionary<string, object> data,
        string format
    )
    {
        // The dictionary must hold a PalletDisplayViewModel under "pallet". It is filled before
        // the format is checked, so an unsupported format still leaves the added keys behind.
        ToDic((PalletDisplayViewModel)data["pallet"], data);
        // Matching is exact and case-sensitive, so "PDF" gets the failure result rather than an
        // exception.
        return format switch
        {
            "wpf" => ITalredexPalletReport.run(data, REPORTNAME_PalletLabelWpf, this.reportingService),
            "pdf" => ITalredexPalletReport.run(data, REPORTNAME_PalletLabelPdf, this.reportingService),
            _ => Task.FromResult(ResultMessage<Stream>.Fail($"unsupported format {format}"))
        };
    }

    public static void ToDic(PalletDisplayViewModel pallet, IDictionary<string, object> dic)
    {
        dic["DisplayNumber"] = pallet.DisplayNumber;
        dic["ShortCode"] = pallet.GrowerShortCode;
        dic["TrayCount"] = pallet.TrayCount;                              // total trays on the pallet
        dic["DateString"] = pallet.PackedAt.ToString("dd/MM/yyyy HH:mm");
        dic["JulianDate"] = pallet.PackedAt.Date.ToJulianDDD();
        dic["PalletTypeName"] = pallet.PalletTypeName;
        dic["PalletTypeCode"] = pallet.PalletTypeCode;
        dic["Trays"] = pallet.Trays.Select((a, i) => ToDic(a, i, pallet)).ToArray(); // array of tray dictionaries
        // The pallet-wide batch code uses the first tray's cultivar, or null when there are no
        // trays.
        var batchCode = BatchNumber.GiveMeTheOfficialBatchCode(pallet.PackedAt.Date, 1, pallet.Trays.FirstOrDefault()?.CultivarId2);
        dic["BatchCode"] = batchCode;
        dic["now"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
        // OrderByDescending is stable, so when trays tie on TrayCount the earliest one in the list
        // supplies the outer name.
        dic["MainOuterName"] = PunnetType.Capitalise(PunnetType.Pluralise(pallet.Trays.OrderByDescending(t=>t.TrayCount ).FirstOrDefault()?.OuterName));
    }

    public static ExpandoObject ToDic(PalletTrayViewModel tray, int index, PalletDisplayViewModel pallet)
    {
        // Each tray's batch code shares the pallet's packed date but uses that tray's own
        // cultivar.
        var batch = BatchNumber.GiveMeTheOfficialBatchCode(pallet.PackedAt.Date, 1, tray.CultivarId2);
        dynamic o = new ExpandoObject();

        o.TrayCount = tray.TrayCount;
        o.SizeAndGrade = tray.SizeAndGradeText;
        o.Size = tray.Size;
        o.Grade = tray.Grade;
        o.TrayType = tray.TrayTypeDisplay;
        o.Variety = tray.CultivarDescription;
        o.OuterName = tray.OuterName;
        o.PackageCode = tray.PackageCode;
        o.PackageName = tray.PackageName;
        o.PackageNamePlural = PunnetType.Pluralise(tray.PackageName);
        // The serial falls back to the tray's position when it has no Id, so pallet 42 with its
        // third tray unnumbered gives "42-2". A null TrayCount is encoded as 0.
        o.BarcodeSvg = SouthBarcode.Svg(
            100, 100,
            $"{tray.PalletNumber}-{tray.Id ?? index}",
            batch,
            tray.SizeAndGradeText + " " + tray.TrayTypeDisplay,
            tray.TrayCount ?? 0,
            PackageType.GetByCode(tray.PackageCode), PalletType.GetByCode(pallet.PalletTypeCode)
        );
        // A fixed inline SVG, the same for every tray.
        o.FunSvg = "<svg width=\"100\" height=\"100\" xmlns=\"http://www.w3.org/2000/svg\">\n" +
            "  <circle cx=\"50\" cy=\"50\" r=\"40\" stroke=\"black\" stroke-width=\"3\" fill=\"yellow\" />\n" +
            "  <circle cx=\"35\" cy=\"40\" r=\"5\" stroke=\"black\" stroke-width=\"2\" fill=\"black\" />\n" +
            "  <circle cx=\"65\" cy=\"40\" r=\"5\" stroke=\"black\" stroke-width=\"2\" fill=\"black\" />\n" +
            "  <path d=\"M 30 60 Q 50 80 70 60\" stroke=\"black\" stroke-width=\"3\" />\n" +
            "</svg>";

        return o;
    }

}
