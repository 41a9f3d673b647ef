/*
 * Reports a Type 1 font's metrics, widths and kerning by forwarding almost every query to the
 * Type1FileInMemory set through setSourceFont, so that source must be set before any of those
 * queries. The rest are fixed answers. The font is never Unicode, symbolic or bold, it does no
 * mark positioning, and it counts as italic only through the source's italic angle. Kerning comes
 * from the source file, not from the base class's pair map.
 */
using ibex4.interfaces;

namespace ibex4.fonts
{
    /// <summary>
    /// A Type 1 font loaded from a PFB/PFM pair; its metrics and kerning come from the PFM file.
    /// </summary>
    internal class LogicalType1Font : LogicalType1FontBase
    {
        /// <summary>
        /// Every forwarding method below dereferences this field, so a call before setSourceFont
        /// fails.
        /// </summary>
        private Type1FileInMemory _source;

        public void setSourceFont(Type1FileInMemory source) { _source = source; }
        public Type1FileInMemory getSourceFont() { return _source; }

        /// <summary>
        /// The null-conditional gives null while no source is set, so the inherited isBuiltIn
        /// reports such a font as built in.
        /// </summary>
        public override string getSourceFileName() { return _source?.getFileName(); }

        /// <summary>
        /// The code in this font's encoding for a Unicode code point.
        /// </summary>
        public int translate(int code_point) { return _source.translate(code_point); }

        /// <summary>
        /// This override replaces the base lookup, so pairs stored with setKerningX are not
        /// consulted here.
        /// </summary>
        public override int getKerningX(int c1, int c2) { return _source.getKerningX(c1, c2); }
        /// <summary>
        /// glyphIndex is not passed on; the source measures by the character code and the size
        /// alone.
        /// </summary>
        public override int getWidthOf(int ch, int glyphIndex, float size) { return _source.getWidthOf(ch, size); }
        public override bool getSupportsCodePoint(int code_point) { return _source.getSupportsCodePoint(code_point); }
        public override int getAscender() { return _source.getAscender(); }
        public override int getDescender() { return _source.getDescender(); }
        public override bool getIsUnicode() { return false; }
        public override bool getIsSymbol() { return false; }
        public override bool getWindowsIsBold() { return false; }
        /// <summary>
        /// A non-zero italic angle makes it italic; for example, -12 gives true and 0 gives false.
        /// </summary>
        public override bool getWindowsIsItalic() { return _source.getItalicAngle() != 0; }
        public override int getUnderlineThickness() { return _source.getUnderlineThickness(); }
        public override int getUnderlineOffset() { return _source.getUnderlineOffset(); }
        public override int getOverlineOffset() { return _source.getOverlineOffset(); }
        public override int getStrikeoutThickness() { return _source.getStrikeoutThickness(); }
        public override int getStrikeoutOffset() { return _source.getStrikeoutOffset(); }
        public override int getSuperscriptOffset() { return _source.getSuperscriptOffset(); }
        public override int getSubscriptOffset() { return _source.getSubscriptOffset(); }
        /// <summary>
        /// No glyph is a mark, no code point has a mark class (-1), and both anchor lookups give
        /// MARK_NOT_FOUND.
        /// </summary>
        public override bool isMark(int glyphIndex) { return false; }
        public override int getClassOfMark(int code_point) { return -1; }
        public override int getYAnchorOfMark(int glyph_index) { return FontConstants.MARK_NOT_FOUND; }
        public override int getYAnchorOfBase(int glyph_index, int classs) { return FontConstants.MARK_NOT_FOUND; }
    }
}
