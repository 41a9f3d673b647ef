/*
 * Extends ILogicalFontRO with setters, subsetting control and mark anchor queries. getClassOfMark
 * takes a code point, while the other mark methods take glyph indexes.
 */
namespace ibex4.interfaces
{
    internal interface ILogicalFont : ILogicalFontRO
    {
        void setUniqueName(string s);
        void setWritten(bool b);
        void setWindowsName(string name);
        void canSubset(bool value);
        bool getShouldSubset();
        bool isMark(int glyphIndex);
		int getClassOfMark(int code_point);
        int getYAnchorOfMark(int glyph_index);
        int getYAnchorOfBase(int glyph_index, int classs);
	}
}
