/*
 * Bit values tested against a composite glyph's flags word; each is a distinct power of two, so
 * several combine with bitwise OR and are checked with AND.
 */
namespace ibex4.constants {
    /// <summary>
    ///     The set of flags for composite glyphs.
    /// </summary>
    internal class CompositeFlags {
        public static readonly int ARG_1_AND_2_ARE_WORDS = 1;
        public static readonly int ARGS_ARE_XY_VALUES = 2;
        public static readonly int ROUND_XY_TO_GRID = 4;
        public static readonly int WE_HAVE_A_SCALE = 8;
        public static readonly int RESERVED = 16;
        public static readonly int MORE_COMPONENTS = 32;
        public static readonly int WE_HAVE_AN_X_AND_Y_SCALE = 64;
        public static readonly int WE_HAVE_A_TWO_BY_TWO = 128;
    }
}
