/*
 * Declares one static integer-to-integer map shared across this partial class.
 */
using ibex4.collections;

namespace ibex4.fonts;

public abstract partial class CodePage950
{
    /// <summary>
    /// Created once when the type initializes, before any code reads it.
    /// </summary>
    private static ExtendedMap<int, int> _unicode_to_glyph_index = new(1000);
}
