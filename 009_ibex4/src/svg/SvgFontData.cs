/*
 * Pairs a font handle with a font size in points.
 */
namespace ibex4.svg
{
    struct SvgFontData {
        public int font_handle;
        public float font_size_pts;
    }
}
