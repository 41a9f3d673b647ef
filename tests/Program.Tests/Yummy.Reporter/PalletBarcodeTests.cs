using System.Globalization;
using System.Xml.Linq;
using Xunit;
using Yummy.Packing;
using Yummy.Reporter.Shed;
using ZXing.Common;
using ZXing.QrCode.Internal;

namespace Program.Tests;

/// <summary>
/// The QR code a pallet label carries for each tray line (SouthBarcode, as PalletLabeller calls it).
/// </summary>
public class PalletBarcodeTests
{
    [Fact]
    public void Svg_draws_a_QR_code_that_reads_back_as_the_tray_lines_fields()
    {
        var svg = XDocument.Parse(SouthBarcode.Svg(100, 100, "4711-2", "B24312", "Large A 12x250g", 8, PackageTypes.Carton, PalletTypes.Loscam));

        var root = svg.Root!;
        Assert.Equal("100", root.Attribute("width")?.Value);
        var box = root.Attribute("viewBox")!.Value.Split(' ').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        // One 1x1 rect per dark module, on a grid of the QR code's size.
        var modules = new BitMatrix(box[2], box[3]);
        foreach (var rect in root.Elements().Where(e => e.Name.LocalName == "rect"))
        {
            modules[int.Parse(rect.Attribute("x")!.Value, CultureInfo.InvariantCulture), int.Parse(rect.Attribute("y")!.Value, CultureInfo.InvariantCulture)] = true;
        }

        var text = new Decoder().decode(modules, null).Text;

        // Serial, batch, SKU, package count, then the package and pallet type numbers run together.
        Assert.Equal("4711-2|B24312|Large A 12x250g|8|11", text);
    }
}
