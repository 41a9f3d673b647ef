/*
 * Record tying a Unicode value to a glyph's original and subset indexes, plus a width.
 */
namespace ibex4.destinations.pdf.fonts
{
	internal class Mapping
	{
		public int unicode;
		public int newGlyphIndex;
		public int originalGlyphIndex;
		public int width;
		public Mapping()
		{
		}
		/// <summary>
		/// Leaves originalGlyphIndex and width at 0.
		/// </summary>
		public Mapping(int aunicode, int anewIndex)
		{
			unicode = aunicode;
			newGlyphIndex = anewIndex;
		}
	}
}
