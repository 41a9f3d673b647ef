/*
 * Looks up the glyph index for a Unicode code point in a static table and returns zero for any
 * code point the table lacks.
 */
using ibex4.collections;

namespace ibex4.fonts
{
    public abstract partial class CodePage932
    {
        private static ExtendedMap<int, int> _unicode_to_glyph_index = new();

        public static int getGlyphIndex(int code_point)
        {
            if (_unicode_to_glyph_index.ContainsKey(code_point))
            {
                return _unicode_to_glyph_index[code_point];
            }

            // Code points absent from the table fall through to glyph index 0.
            return 0;
        }
    }
}
