/*
 * Image compression: none, or the PDF stream filters DCTDecode and FlateDecode.
 */
namespace ibex4.constants
{
	internal enum ImageCompression
	{
		None,
		DCTDecode,
		FlateDecode
	}
}
