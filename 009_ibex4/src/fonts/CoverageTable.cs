/*
 * Abstract glyph coverage: a count of covered glyphs and an index lookup.
 */
namespace ibex4.fonts
{
    public abstract class CoverageTable
    {
        public abstract int getCount();
        public abstract int indexOf(int code_point);
    }
}
