/*
 * Declares one static int-to-int ExtendedMap field, initially null, on this partial class.
 */
using ibex4.collections;

namespace ibex4.fonts
{
    public abstract partial class CodePage936 
    {
        static ExtendedMap<int, int> _unicode_to_glyph_index = null;
    }
}
