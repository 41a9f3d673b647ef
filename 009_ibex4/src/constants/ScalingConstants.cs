/*
 * Keyword values for fitting content to its box: scale either way, only down, or only up.
 */
namespace ibex4.constants {
    internal abstract class ScalingConstants {
        public static string SCALE_TO_FIT = "scale-to-fit";
        public static string SCALE_DOWN_TO_FIT = "scale-down-to-fit";
        public static string SCALE_UP_TO_FIT = "scale-up-to-fit";
    }
}
