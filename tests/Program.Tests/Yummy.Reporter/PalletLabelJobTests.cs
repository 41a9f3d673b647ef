/*
 * Builds one pallet view model and a PalletLabeller over a reporting service whose report
 * definitions are embedded in the labeller's assembly. It then checks what the labeller returns: a
 * PDF stream, a XAML flow document, and a failed result for a format it lacks. The last test
 * renders the shed's XAML label directly through ShedPalletReporter. Each test builds its own
 * labeller and pallet, so the tests share no state.
 */
using System.Reflection;
using System.Xml.Linq;
using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.ReportTypes;
using UglyToad.PdfPig;
using Xunit;
using Yummy.Central;
using Yummy.List;
using Yummy.Packing;
using Yummy.Reporter;
using Yummy.Reporter.Shed;

namespace Program.Tests;

/// <summary>
/// The pallet label, as 004's shed screens run it: the labeller from a service built the way
/// ReportMachine builds it, asked for the label of a pallet in PDF and in XAML.
/// </summary>
public class PalletLabelJobTests
{
    private static PalletDisplayViewModel Pallet()
    {
        var punnets = new[] { new PunnetType(3, "Punnet 250g (12)", "P250", 250, 12, false, 1, null, "CT", "P", false, "punnet", "carton", "BB") };
        var tray = new PalletTray(5, Guid.NewGuid(), 3, Guid.NewGuid(), "L", "A", 8, null, 12m, 2);
        var pallet = new Pallet(4711, null, Guid.NewGuid(), new DateTimeOffset(2025, 2, 1, 7, 30, 0, TimeSpan.Zero), "Shed 1", "jo", null, null, "FARM",
            new DateTime(2025, 2, 2), null, null, null, null, [tray], 2);
        // The organisation's first argument "SB" is the short code that the pdf and shed labels
        // are expected to print before the pallet's display number.
        var org = new Organisation("SB", "FARM", "FS1", "Sunny Berries", null!, null!, null!, "", 7, null!, [], "");
        return PalletDisplayViewModel.FromPallet(pallet, org, punnets, [], PalletType.GetDefaultPalletTypes(), PackageType.GetDefaultPackageTypes());
    }

    /// <summary>
    /// Creating the service is asynchronous, so callers await this before running reports. The
    /// labeller's report list comes from PalletLabeller.GetReportInfos, and the four report types
    /// are registered here.
    /// </summary>
    private static async Task<ITalredexPalletReport> Labeller()
    {
        var service = await ReportingService.CreateAssemblyEmbedded(types: [new IbexFoReportType(), new XmlReportType(), new CsvReportType(), new TextReportType()],
            sourceAssembly: typeof(PalletLabeller).Assembly, reportInfos: PalletLabeller.GetReportInfos(), scripts: null);
        return new PalletLabeller(service);
    }

    [Fact]
    public async Task Label_in_pdf_opens_with_the_growers_code_and_pallet_number()
    {
        var pallet = Pallet();
        var result = await (await Labeller()).RunReport("pdf", pallet);

        Assert.True(result.SuccessWithValue, result.Message);
        // The cast assumes the pdf result comes back as a MemoryStream; any other stream type
        // would throw here.
        var bytes = ((MemoryStream)result.Result!).ToArray();
        using var pdf = PdfDocument.Open(bytes);
        // The first printed line: the grower's short code and the pallet number.
        var first = pdf.GetPage(1).Letters.GroupBy(l => Math.Round(l.StartBaseLine.Y)).First();
        // Letters are joined with no separator, so the expected text has no space between code and
        // number, unlike the shed XAML check further down.
        Assert.Equal("SB" + pallet.DisplayNumber, string.Concat(first.OrderBy(l => l.StartBaseLine.X).Select(l => l.Value)));
        Assert.Equal(1, pdf.NumberOfPages);
    }

    [Fact]
    public async Task Label_in_wpf_is_a_flow_document_and_an_unknown_format_fails()
    {
        var labeller = await Labeller();
        var result = await labeller.RunReport("wpf", Pallet());

        Assert.True(result.SuccessWithValue, result.Message);
        var xaml = XDocument.Load(result.Result!);
        Assert.Equal("FlowDocument", xaml.Root!.Name.LocalName);
        Assert.Contains("8", xaml.Root.Value);

        // An unsupported format comes back as an unsuccessful result rather than as an exception.
        Assert.False((await labeller.RunReport("svg", Pallet())).SuccessWithValue);
    }

    [Fact]
    public async Task Shed_label_xaml_as_the_shed_prints_it_names_the_pallet()
    {
        var pallet = Pallet();

        var xaml = XDocument.Parse(await ShedPalletReporter.ProducePalletLabelXaml(pallet, null));

        Assert.Equal("FlowDocument", xaml.Root!.Name.LocalName);
        Assert.Contains("SB " + pallet.DisplayNumber, xaml.Root.Value);
    }
}
