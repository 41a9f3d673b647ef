/*
 * Two lookup tables keyed by ImageSize, one giving pixel width and height and one giving a name
 * postfix for each size.
 */
namespace Talredex;

public static class ImageSizeUtils
{
    public static readonly Dictionary<ImageSize, (int width, int height)> ImageDimensionsTable = new() {
        { ImageSize.FHD, (1920, 1080) },
        { ImageSize.HD, (1280, 720) },
        { ImageSize.Face, (300, 300) },
        { ImageSize.Thumbnail, (384, 216) },
        { ImageSize.IDCard, (110, 110)}
    };

    /// <summary>
    /// HD maps to null rather than a string, so readers of this table must handle a null postfix.
    /// </summary>
    public static readonly Dictionary<ImageSize, string?> ImageSizePostfix = new() {
        { ImageSize.FHD, "-fhd" },
        { ImageSize.HD, null },
        { ImageSize.Face, "-face" },
        { ImageSize.Thumbnail, "-thumbnail" },
        { ImageSize.IDCard, "-id" }
    };
}
