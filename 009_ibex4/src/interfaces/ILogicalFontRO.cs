/*
 * Read-only view of a font. It gives the source file, the written flag, and the unique, base and
 * Windows names with bold and italic flags. It also gives the ascender, descender, width at a
 * size, kerning for a pair, code point support, Unicode and symbol flags, and decoration metrics.
 */
namespace ibex4.interfaces
{
    internal interface ILogicalFontRO
    {
        string getSourceFileName();
        bool getWritten();
        int getAscender();
        int getDescender();
        bool isBuiltIn();
        int getWidthOf(int ch, int glyphIndex, float size);
        bool getSupportsCodePoint(int code_point);
        string getUniqueName();
        int getKerningX(int c1, int c2);
        string getBaseFont();
        bool getIsUnicode();
        bool getIsSymbol();
        string getWindowsName();
        bool getWindowsIsBold();
        bool getWindowsIsItalic();
        int getUnderlineThickness();
        int getUnderlineOffset();
        int getOverlineOffset();
        int getStrikeoutThickness();
        int getStrikeoutOffset();
        int getSuperscriptOffset();
        int getSubscriptOffset();
	}
}
