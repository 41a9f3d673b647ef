/*
 * Turns label fields into a QR code and returns it as SVG markup text. Svg joins the fields into
 * one payload and encodes it. Render draws each dark module as its own square into an in-memory
 * stream, which is then decoded as UTF-8.
 */
using System.IO;
using Barcoder;
using Barcoder.Qr;
using SvgLib;
using Yummy.Packing;

namespace Yummy.Reporter.Shed;

public static class SouthBarcode
{
    public static string Svg(int width, int height, string serial, string batch, string sku, int packages, PackageTypes packageType, PalletTypes palletType)
    {
        // Fields are pipe-separated except the last two enum values, which are written back to
        // back, so package 3 and pallet 1 give "31".
        var sm = $"{serial}|{batch}|{sku}|{packages}|{(int)packageType}{(int)palletType}";
        // Uses medium error correction, and Auto leaves the choice of encoding mode to the
        // encoder.
        var barcode = QrEncoder.Encode(sm, Barcoder.Qr.ErrorCorrectionLevel.M, Barcoder.Qr.Encoding.Auto);

        using var stream = new MemoryStream();
        Render(barcode, stream, width, height);
        stream.Position = 0;
        var data = stream.ToArray();
        return System.Text.Encoding.UTF8.GetString(data);
    }

    private static void Render(IBarcode barcode, Stream outputStream, int width, int height)
    {
        SvgDocument svg = SvgDocument.Create();

        // custom width and height of
        // the document got scaled
        // to the fit these dimensions
        svg.Width = width;
        svg.Height = height;

        // Set black fill color
        svg.Fill = "#000000";

        // Set viewbox
        svg.ViewBox = new()
        {
            Top = 0,
            Left = 0,
            Width = barcode.Bounds.X,
            Height = barcode.Bounds.Y
        };

        // Add rectangles from the barcode
        for (var y = 0; y < barcode.Bounds.Y; y++)
        {
            for (var x = 0; x < barcode.Bounds.X; x++)
            {
                if (barcode.At(x, y))
                {
                    // Draws one 1x1 rect per dark module in viewBox units, so the whole grid
                    // scales to the given width and height.
                    SvgRect rect = svg.AddRect();
                    rect.X = x;
                    rect.Y = y;
                    rect.Width = 1;
                    rect.Height = 1;
                }
            }
        }

        svg.Save(outputStream);
    }

}
