/*
 * Declares one static integer-to-integer ExtendedMap, shared by the whole abstract CodePage932
 * type and its subclasses.
 */
using ibex4.collections;
using ibex4.io;

namespace ibex4.fonts {
    public abstract partial class CodePage932 {
        private static ExtendedMap<int, int> _unicode_to_glyph_index;
    }
}
