/*
 * String values of the font-weight property recognised by name: normal and bold.
 */
using ibex4;
using ibex4.logical;

namespace ibex4.constants {
    internal sealed class FontWeights {
        public static string NORMAL = "normal";
        public static string BOLD   = "bold";
    }
}
