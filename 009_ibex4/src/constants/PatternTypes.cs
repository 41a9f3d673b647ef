/*
 * Integer codes for tiling patterns, 1, and smooth shading patterns, 2, matching PDF pattern type
 * numbers.
 */
namespace ibex4.constants {
    internal abstract class PatternTypes {

        public const int TILING = 1;
        public const int SMOOTH_SHADING = 2;
    }
}
