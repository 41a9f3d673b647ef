using ibex4.collections;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.fonts
{
    /// <summary>
    /// The descendant of a composite TrueType font: maps Unicode code points to glyph indexes and
    /// measures glyphs from the font's horizontal metrics.
    /// </summary>
    internal class LogicalCIDFontType2 : LogicalFont
    {
        private string _baseFont;
        private TTFileInMemory _source;
        private GlyphMetric[] _metrics;
        private ExtendedMap<int, int> _unicodeToGlyphIndex = new ExtendedMap<int, int>();
        private ExtendedMap<int, int> _glyphIndexToUnicode = new ExtendedMap<int, int>();

        public void setBaseFont(FRenderingContext rc, string s) { _baseFont = s; }
        public override string getBaseFont() { return _baseFont; }

        public void setSource(TTFileInMemory source) { _source = source; }

        public void setUnicodeToGlyphIndexes(ExtendedMap<int, int> unicodeToGlyphIndex, ExtendedMap<int, int> glyphIndexToUnicode)
        {
            _unicodeToGlyphIndex = unicodeToGlyphIndex;
            _glyphIndexToUnicode = glyphIndexToUnicode;
        }

        public ExtendedMap<int, int> getUnicodeToGlyphIndex() { return _unicodeToGlyphIndex; }

        public void setGlyphMetrics(GlyphMetric[] metrics) { _metrics = metrics; }
        public GlyphMetric[] getGlyphMetrics() { return _metrics; }

        /// <summary>
        /// The glyph for a code point, or 0 (notdef) when the font has none.
        /// </summary>
        public int getGlyphIndexFromCodePoint(int code_point)
        {
            int glyph;
            return _unicodeToGlyphIndex.TryGetValue(code_point, out glyph) ? glyph : 0;
        }

        /// <summary>
        /// The code point a glyph stands for. A glyph no code point maps to (a ligature or a
        /// shaped form) gives 0 when zero_if_unmapped is set, else -1.
        /// </summary>
        public int getGlyphForIndex(int glyph_index, bool zero_if_unmapped)
        {
            int code_point;
            if (_glyphIndexToUnicode.TryGetValue(glyph_index, out code_point))
            {
                return code_point;
            }
            return zero_if_unmapped ? 0 : -1;
        }

        /// <summary>
        /// Width in 1/1000 em times size. A glyph index of 0 means the glyph is found from the
        /// code point; a code point the font lacks measures as notdef.
        /// </summary>
        public override int getWidthOf(int ch, int glyphIndex, float size)
        {
            if (_metrics == null || _metrics.Length == 0)
            {
                return 0;
            }
            int glyph = glyphIndex != 0 ? glyphIndex : getGlyphIndexFromCodePoint(ch);
            if (glyph < 0 || glyph >= _metrics.Length)
            {
                glyph = 0;
            }
            return (int)(toPDFUnits(_metrics[glyph].getWidth()) * size);
        }

        private int toPDFUnits(int n)
        {
            return _source != null ? _source.convertToPDFUnits(n) : n;
        }

        public override bool getSupportsCodePoint(int code_point) { return _unicodeToGlyphIndex.ContainsKey(code_point); }
        public override string getSourceFileName() { return _source?.getFileName(); }
        public override int getAscender() { return toPDFUnits(_source.getHHEA_Ascender()); }
        public override int getDescender() { return toPDFUnits(_source.getHHEA_Descender()); }
        public override bool getIsUnicode() { return true; }
        public override bool getIsSymbol() { return _source.getIsSymbolFont(); }
        public override bool getWindowsIsBold() { return _source.getWindowsIsBold(); }
        public override bool getWindowsIsItalic() { return _source.getWindowsIsItalic(); }
        public override int getUnderlineThickness() { return _source.getUnderlineThickness(); }
        public override int getUnderlineOffset() { return _source.getUnderlineOffset(); }
        public override int getOverlineOffset() { return _source.getOverlineOffset(); }
        public override int getStrikeoutThickness() { return _source.getStrikeoutThickness(); }
        public override int getStrikeoutOffset() { return _source.getStrikeoutOffset(); }
        public override int getSuperscriptOffset() { return _source.getSuperscriptOffset(); }
        public override int getSubscriptOffset() { return _source.getSubscriptOffset(); }

        public override bool isMark(int glyphIndex) { return getClassOfMark(glyphIndex) != -1; }

        public override int getClassOfMark(int code_point)
        {
            return _source?.m_GPOSTable != null ? _source.m_GPOSTable.getClassOfMark(code_point) : -1;
        }

        public override int getYAnchorOfMark(int glyph_index)
        {
            return _source?.m_GPOSTable != null ? _source.m_GPOSTable.getYAnchorOfMark(glyph_index) : FontConstants.MARK_NOT_FOUND;
        }

        public override int getYAnchorOfBase(int glyph_index, int classs)
        {
            return _source?.m_GPOSTable != null ? _source.m_GPOSTable.getYAnchorOfBase(glyph_index, classs) : FontConstants.MARK_NOT_FOUND;
        }
    }
}
