using UglyToad.PdfPig;
using Xunit;
using Yummy.Hardware;
using Yummy.Logging;
using Yummy.Reporter.Barcodes;

namespace Program.Tests;

/// <summary>
/// The field barcode sheet, as 004's fields setup prints it: captioned labels on a 2x5 sheet.
/// </summary>
public class BarcodeSheetTests
{
    [Fact]
    public async Task Field_sheet_is_a_pdf_with_each_fields_title_and_cultivar()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var barcodes = Enumerable.Range(1, 11)
            .Select(n => new BarcodeTitleCaptionVM($"Field{n}", $"Cultivar{n}", new Scancode(BarcodeType.FieldNumber, n.ToString("000"))))
            .ToList();

        var reporter = await BarcodeReporter.Create(folder, new EmptyLogger());
        var path = await reporter.GenerateSheet2x5(barcodes, "Blocks", fileInNewOrder: false);

        Assert.Equal(Path.Combine(folder, "Blocks.pdf"), path);
        using var pdf = PdfDocument.Open(path);
        // Ten labels a page, so the eleventh starts a second page.
        Assert.Equal(2, pdf.NumberOfPages);
        // Each label's QR code is drawn, module by module.
        Assert.NotEmpty(pdf.GetPage(2).ExperimentalAccess.Paths);
        // Each row is the label stock's 55 mm tall, whatever its content.
        var titles = pdf.GetPage(1).GetWords().Where(w => w.Text.StartsWith("Field")).ToDictionary(w => w.Text, w => w.Letters[0].StartBaseLine.Y);
        Assert.Equal(55 * 72 / 25.4, titles["Field1"] - titles["Field3"], 1);
        Assert.Equal(4 * 55 * 72 / 25.4, titles["Field1"] - titles["Field9"], 1);
        var text = string.Concat(pdf.GetPages().Select(p => p.Text));
        foreach (var b in barcodes)
        {
            Assert.Contains(b.Title, text);
            Assert.Contains(b.Caption, text);
        }
    }
}
