using ibex4;

namespace ibex4.constants {
    /// <summary> 
    /// A typesafe enumeration class describing the values of fo "font-style" and
    ///     "font-variant-style" properties.
    /// </summary>
    internal sealed class FontStyles {
        /// <summary>
        /// These are mutable static fields rather than constants, so code that assigns to them
        /// changes the value for every caller.
        /// </summary>
        public static string BACKSLANT = "backslant";
        public static string NORMAL = "normal";
        public static string ITALIC = "italic";
        public static string OBLIQUE = "oblique";
    }
}
