using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Talredex;

namespace ZensaRix.Utils;

/// <summary>Image helpers for photos and codes that arrive as encoded bytes (PNG, JPEG, ...).</summary>
public static class ImageTool
{
    /// <summary>
    /// Decodes the bytes into a bitmap at once. The bitmap keeps its stream as StreamSource, so a
    /// caller that replaces the image can dispose it; the caller may Freeze the bitmap to hand it
    /// to the UI thread.
    /// </summary>
    public static BitmapImage MakeBitmap(byte[] imageBytes)
    {
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.StreamSource = new MemoryStream(imageBytes);
        bitmap.EndInit();
        return bitmap;
    }

    /// <summary>
    /// The photo scaled down to fit the HD size (turned for a portrait photo) and saved as PNG, so
    /// no detail is lost to compression. A smaller photo keeps its size.
    /// </summary>
    public static Task<byte[]> GenerateHDPhotoBytesLossless(byte[] rawBytes) =>
        Task.Run(() => Encode(new PngBitmapEncoder(), FitWithin(rawBytes, ImageSize.HD, turnForPortrait: true)));

    /// <summary>
    /// A face image made from the whole photo, where no face was cut out of it: the photo scaled
    /// down to fit the thumbnail size, as JPEG.
    /// </summary>
    public static Task<byte[]> GenerateFaceBytes(byte[] photoBytes) =>
        Task.Run(() => Encode(new JpegBitmapEncoder(), FitWithin(photoBytes, ImageSize.Thumbnail, turnForPortrait: false)));

    private static BitmapSource FitWithin(byte[] imageBytes, ImageSize size, bool turnForPortrait)
    {
        BitmapSource source = MakeBitmap(imageBytes);
        var (width, height) = ImageSizeUtils.ImageDimensionsTable[size];
        if (turnForPortrait && source.PixelHeight > source.PixelWidth)
            (width, height) = (height, width);
        var scale = Math.Min(1.0, Math.Min((double)width / source.PixelWidth, (double)height / source.PixelHeight));
        if (scale < 1.0)
            source = new TransformedBitmap(source, new ScaleTransform(scale, scale));
        source.Freeze();
        return source;
    }

    private static byte[] Encode(BitmapEncoder encoder, BitmapSource source)
    {
        encoder.Frames.Add(BitmapFrame.Create(source));
        using var stream = new MemoryStream();
        encoder.Save(stream);
        return stream.ToArray();
    }
}
