/*
 * Coverage as an explicit glyph list, where a glyph's coverage index is its position in the array.
 */
namespace ibex4.fonts
{
    public class CoverageTableFormat1 : CoverageTable
    {
        public override int getCount()
        {
            return GlyphCount;
        }

        public override int indexOf(int code_point)
        {
            // Linear scan; the first matching entry wins if an ID repeats.
            for (int n = 0; n < GlyphArray.Length; n++)
            {
                if (GlyphArray[n] == code_point)
                {
                    return n;
                }
            }
            // -1 means the glyph is not covered.
            return -1;
        }

        public int GlyphCount;
        public int[] GlyphArray;
    }
}
