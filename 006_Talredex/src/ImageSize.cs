/*
 * Lists image sizes; values run implicitly from zero, so reordering changes each number.
 */
namespace Talredex
{
    public enum ImageSize
    {
        FHD,
        HD,
        Face,
        Thumbnail,
        IDCard,
    }


}
