using System.IO;
using System.Windows.Media.Imaging;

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
}
