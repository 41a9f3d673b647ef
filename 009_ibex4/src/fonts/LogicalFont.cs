using ibex4.collections;
using ibex4.interfaces;

namespace ibex4.fonts
{
    /// <summary>
    /// Base of the logical (measuring) fonts: names, subsetting and pair kerning shared by the
    /// standard, Type 1 and TrueType fonts. Metrics are in 1/1000 em units.
    /// </summary>
    internal abstract class LogicalFont : ILogicalFont
    {
        private string _uniqueName;
        private string _windowsName;
        private bool _written;
        private bool _shouldSubset;

        /// <summary>
        /// Kerning between two 16-bit codes, keyed by first code in the high half and second in
        /// the low half.
        /// </summary>
        private ExtendedMap<int, int> _kerning = new ExtendedMap<int, int>();

        public void setUniqueName(string s) { _uniqueName = s; }
        public string getUniqueName() { return _uniqueName; }

        public void setWritten(bool b) { _written = b; }
        public bool getWritten() { return _written; }

        public void setWindowsName(string name) { _windowsName = name; }
        public virtual string getWindowsName() { return _windowsName; }

        public virtual void canSubset(bool value) { _shouldSubset = value; }
        public bool getShouldSubset() { return _shouldSubset; }

        public virtual string getSourceFileName() { return null; }

        /// <summary>
        /// A font with no file of its own is one of the viewer's built-in fonts.
        /// </summary>
        public virtual bool isBuiltIn() { return getSourceFileName() == null; }

        public void setKerningX(char c1, char c2, int value)
        {
            _kerning[(c1 << 16) | c2] = value;
        }

        public virtual int getKerningX(int c1, int c2)
        {
            if (c1 < 0 || c1 > 0xFFFF || c2 < 0 || c2 > 0xFFFF)
            {
                return 0;
            }
            int value;
            return _kerning.TryGetValue((c1 << 16) | c2, out value) ? value : 0;
        }

        public abstract string getBaseFont();
        public abstract int getAscender();
        public abstract int getDescender();
        public abstract int getWidthOf(int ch, int glyphIndex, float size);
        public abstract bool getSupportsCodePoint(int code_point);
        public abstract bool getIsUnicode();
        public abstract bool getIsSymbol();
        public abstract bool getWindowsIsBold();
        public abstract bool getWindowsIsItalic();
        public abstract int getUnderlineThickness();
        public abstract int getUnderlineOffset();
        public abstract int getOverlineOffset();
        public abstract int getStrikeoutThickness();
        public abstract int getStrikeoutOffset();
        public abstract int getSuperscriptOffset();
        public abstract int getSubscriptOffset();
        public abstract bool isMark(int glyphIndex);
        public abstract int getClassOfMark(int code_point);
        public abstract int getYAnchorOfMark(int glyph_index);
        public abstract int getYAnchorOfBase(int glyph_index, int classs);
    }
}
