using ibex4.collections;

namespace ibex4.fonts {
  public abstract partial class CodePage936 {

    private static ExtendedMap<int, int> _unicode_to_glyph_index = new();
    /// <summary>
    /// Returns the glyph index for a Unicode code point; unmapped code points give glyph zero.
    /// </summary>
    public static int getGlyphIndex(int code_point) {
      if (_unicode_to_glyph_index.ContainsKey(code_point)) {
        return _unicode_to_glyph_index[code_point];
      }
      return 0;
    }

    /// <summary>
    /// Protected constructor; the class only serves static lookups.
    /// </summary>
    protected CodePage936() {
    }
  }
}
