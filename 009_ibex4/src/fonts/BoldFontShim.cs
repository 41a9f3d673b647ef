/*
 * Wraps another logical font and forwards nearly every query and setting to it, so measurement,
 * metrics, subsetting and naming all come from the wrapped face. Only getWindowsIsBold and
 * getRealFont answer on their own. Setters such as setUniqueName, setWritten and canSubset change
 * the wrapped font's state, so the shim and the face it wraps share one written flag, one unique
 * name and one subsetting choice.
 */
using ibex4.interfaces;

namespace ibex4.fonts
{
    /// <summary>
    /// Stands for the bold face of a font that has none: it measures as the regular face it wraps,
    /// and the writer draws that face emboldened (FRun checks for this type).
    /// </summary>
    internal class BoldFontShim : ILogicalFont
    {
        /// <summary>
        /// Set once by the constructor. Every forwarded call dereferences it, so a null here
        /// surfaces as an exception on first use rather than at construction.
        /// </summary>
        private ILogicalFont _real;

        public BoldFontShim(ILogicalFont real)
        {
            _real = real;
        }

        /// <summary>
        /// Gives callers the wrapped face itself; getBaseFont and getUniqueName already report that
        /// face's names.
        /// </summary>
        public ILogicalFont getRealFont() { return _real; }

        /// <summary>
        /// The one answer not taken from the wrapped font: even when that face reports false, the
        /// shim reports bold.
        /// </summary>
        public bool getWindowsIsBold() { return true; }

        public void setUniqueName(string s) { _real.setUniqueName(s); }
        public void setWritten(bool b) { _real.setWritten(b); }
        public void setWindowsName(string name) { _real.setWindowsName(name); }
        public void canSubset(bool value) { _real.canSubset(value); }
        public bool getShouldSubset() { return _real.getShouldSubset(); }
        public bool isMark(int glyphIndex) { return _real.isMark(glyphIndex); }
        public int getClassOfMark(int code_point) { return _real.getClassOfMark(code_point); }
        public int getYAnchorOfMark(int glyph_index) { return _real.getYAnchorOfMark(glyph_index); }
        public int getYAnchorOfBase(int glyph_index, int classs) { return _real.getYAnchorOfBase(glyph_index, classs); }
        public string getSourceFileName() { return _real.getSourceFileName(); }
        public bool getWritten() { return _real.getWritten(); }
        public int getAscender() { return _real.getAscender(); }
        public int getDescender() { return _real.getDescender(); }
        public bool isBuiltIn() { return _real.isBuiltIn(); }
        /// <summary>
        /// Widths are the wrapped face's unchanged. A run set in the shim therefore takes exactly
        /// the room of the same text in the regular face, and its lines break at the same places.
        /// </summary>
        public int getWidthOf(int ch, int glyphIndex, float size) { return _real.getWidthOf(ch, glyphIndex, size); }
        public bool getSupportsCodePoint(int code_point) { return _real.getSupportsCodePoint(code_point); }
        public string getUniqueName() { return _real.getUniqueName(); }
        public int getKerningX(int c1, int c2) { return _real.getKerningX(c1, c2); }
        public string getBaseFont() { return _real.getBaseFont(); }
        public bool getIsUnicode() { return _real.getIsUnicode(); }
        public bool getIsSymbol() { return _real.getIsSymbol(); }
        public string getWindowsName() { return _real.getWindowsName(); }
        public bool getWindowsIsItalic() { return _real.getWindowsIsItalic(); }
        public int getUnderlineThickness() { return _real.getUnderlineThickness(); }
        public int getUnderlineOffset() { return _real.getUnderlineOffset(); }
        public int getOverlineOffset() { return _real.getOverlineOffset(); }
        public int getStrikeoutThickness() { return _real.getStrikeoutThickness(); }
        public int getStrikeoutOffset() { return _real.getStrikeoutOffset(); }
        public int getSuperscriptOffset() { return _real.getSuperscriptOffset(); }
        public int getSubscriptOffset() { return _real.getSubscriptOffset(); }
    }
}
