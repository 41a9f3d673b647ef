/*
 * Pairs a logical font with one descendant that does most of the work. setTTFFile hands the same
 * source file to both, and glyph lookups, widths, style flags, line metrics and mark positioning
 * are forwarded to the descendant. Only ascender and descender are stored here, through their
 * setters, and getIsUnicode is fixed at true. setTTFFile has to run before the forwarded style and
 * metric getters, since the descendant reads the source for them.
 */
namespace ibex4.fonts
{
    /// <summary>
    /// A TrueType font written as a Type 0 (composite) font with one CIDFontType2 descendant.
    /// Glyph lookups and widths come from the descendant; ascender, descender and pair kerning
    /// are set here by TTFFileReader.
    /// </summary>
    internal class FLogicalCompositeFont : LogicalFont
    {
        /// <summary>
        /// Created with the font and never replaced, so forwarding never meets a null descendant. A
        /// new instance starts with empty code point maps.
        /// </summary>
        private LogicalCIDFontType2 _descendant = new LogicalCIDFontType2();
        private TTFileInMemory _source;
        /// <summary>
        /// Stay 0 until setAscender and setDescender are called. Unlike the descendant's own
        /// getAscender, which converts the hhea values, nothing here reads them from the source.
        /// </summary>
        private int _ascender;
        private int _descender;

        public LogicalCIDFontType2 getDescendant() { return _descendant; }

        public void setTTFFile(TTFileInMemory ttf)
        {
            // Both objects must see the same file: this one for getSourceFileName, the descendant
            // for metrics and GPOS lookups.
            _source = ttf;
            _descendant.setSource(ttf);
        }

        public TTFileInMemory getSource() { return _source; }

        public void setAscender(int n) { _ascender = n; }
        public override int getAscender() { return _ascender; }
        public void setDescender(int n) { _descender = n; }
        public override int getDescender() { return _descender; }

        /// <summary>
        /// The descendant is what is subset, so it takes the setting too.
        /// </summary>
        public override void canSubset(bool value)
        {
            base.canSubset(value);
            _descendant.canSubset(value);
        }

        /// <summary>
        /// Maps a glyph index back to its code point. An unmapped glyph gives 0 or -1, as
        /// zero_if_unmapped chooses.
        /// </summary>
        public int getGlyphForIndex(int glyph_index, bool zero_if_unmapped) { return _descendant.getGlyphForIndex(glyph_index, zero_if_unmapped); }
        public int getGlyphIndexFromCodePoint(int code_point) { return _descendant.getGlyphIndexFromCodePoint(code_point); }

        public override string getBaseFont() { return _descendant.getBaseFont(); }
        /// <summary>
        /// Gives null before setTTFFile instead of throwing, whereas getWindowsIsBold and the other
        /// source-backed getters would throw.
        /// </summary>
        public override string getSourceFileName() { return _source?.getFileName(); }
        /// <summary>
        /// A glyphIndex of 0 makes the descendant look the glyph up from ch. For example, a glyph
        /// whose width converts to 500 units returns (int)(500 * 12) = 6000 at size 12.
        /// </summary>
        public override int getWidthOf(int ch, int glyphIndex, float size) { return _descendant.getWidthOf(ch, glyphIndex, size); }
        public override bool getSupportsCodePoint(int code_point) { return _descendant.getSupportsCodePoint(code_point); }
        public override bool getIsUnicode() { return true; }
        public override bool getIsSymbol() { return _descendant.getIsSymbol(); }
        public override bool getWindowsIsBold() { return _descendant.getWindowsIsBold(); }
        public override bool getWindowsIsItalic() { return _descendant.getWindowsIsItalic(); }
        public override int getUnderlineThickness() { return _descendant.getUnderlineThickness(); }
        public override int getUnderlineOffset() { return _descendant.getUnderlineOffset(); }
        public override int getOverlineOffset() { return _descendant.getOverlineOffset(); }
        public override int getStrikeoutThickness() { return _descendant.getStrikeoutThickness(); }
        public override int getStrikeoutOffset() { return _descendant.getStrikeoutOffset(); }
        public override int getSuperscriptOffset() { return _descendant.getSuperscriptOffset(); }
        public override int getSubscriptOffset() { return _descendant.getSubscriptOffset(); }
        public override bool isMark(int glyphIndex) { return _descendant.isMark(glyphIndex); }
        public override int getClassOfMark(int code_point) { return _descendant.getClassOfMark(code_point); }
        public override int getYAnchorOfMark(int glyph_index) { return _descendant.getYAnchorOfMark(glyph_index); }
        public override int getYAnchorOfBase(int glyph_index, int classs) { return _descendant.getYAnchorOfBase(glyph_index, classs); }
    }
}
