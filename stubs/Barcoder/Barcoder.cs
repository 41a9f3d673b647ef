// Stand-in for the outside library Barcoder (not served by any registry): the QR encoding that
// 010's SouthBarcode calls, handed on to ZXing.Net. Only the members its callers use.
using ZXing.QrCode.Internal;

namespace Barcoder
{
    /// <summary>The size of a barcode in modules.</summary>
    public readonly record struct Bounds(int X, int Y);

    /// <summary>A 2D barcode: its size in modules and whether the module at (x, y) is dark.</summary>
    public interface IBarcode
    {
        Bounds Bounds { get; }
        bool At(int x, int y);
    }
}

namespace Barcoder.Qr
{
    public enum ErrorCorrectionLevel { M }

    /// <summary>How the content is encoded; Auto lets the encoder choose the smallest mode.</summary>
    public enum Encoding { Auto }

    public static class QrEncoder
    {
        public static Barcoder.IBarcode Encode(string content, ErrorCorrectionLevel level, Encoding encoding)
        {
            var code = Encoder.encode(content, ZXing.QrCode.Internal.ErrorCorrectionLevel.M);
            return new QrCode(code.Matrix);
        }

        private sealed class QrCode(ByteMatrix matrix) : Barcoder.IBarcode
        {
            public Barcoder.Bounds Bounds => new(matrix.Width, matrix.Height);
            public bool At(int x, int y) => matrix[x, y] == 1;
        }
    }
}
