namespace ibex4.fonts;

using ibex4.collections;

#pragma warning disable CS1591

/*
 * Summary:   Windows Code Page 949 to unicode mapping
 * Hangul (Wansung)
 */

public abstract partial class CodePage949
{
    /// <summary>
    /// Shared by all callers; getGlyphIndex only reads it.
    /// </summary>
    private static ExtendedMap<int, int> _unicode_to_glyph_index = new();

    /*
     * Gets the glyph index for the provided unicode code point
     */
    public static int getGlyphIndex(int code_point)
    {
        // A code point absent from the table falls through to glyph 0, the missing glyph, instead
        // of throwing.
        if (_unicode_to_glyph_index.ContainsKey(code_point))
        {
            return _unicode_to_glyph_index[code_point];
        }
        return 0;
    }
}
