/*
 * Image kinds: bitmap formats, vector, and PngSmask, with Unknown as the zero default.
 */
namespace ibex4.logical
{
	internal enum ImageType
	{
		Unknown, Bmp, Gif, Jpeg, Vector, Tiff, Png, PngSmask
	}
}
