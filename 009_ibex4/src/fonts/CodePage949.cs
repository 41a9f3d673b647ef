/*
 * Holds one static integer-to-integer map for the partial class.
 */
namespace ibex4.fonts
{
    public abstract partial class CodePage949
    {
        /// <summary>
        /// Stays null until assigned, and every instance shares this map.
        /// </summary>
        private static ibex4.collections.ExtendedMap<int, int> _unicode_to_glyph_index = null;
    }
}
