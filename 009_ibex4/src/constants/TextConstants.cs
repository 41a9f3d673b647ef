using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     Sets of string constant values which can be used by various FO design objects, 
    ///     e.g., as possible "white-space-treatment", "linefeed-treatment", and "white-space-collapse" FO property values.
    /// </summary>
    internal class TextConstants {
        /// <summary>
        /// Values shared by several white-space properties; not every value is valid for every
        /// property.
        /// </summary>
        public const string PRESERVE = "preserve";
        public const string IGNORE_IF_BEFORE_LINEFEED = "ignore-if-before-linefeed";
        public const string IGNORE_IF_AFTER_LINEFEED = "ignore-if-after-linefeed";
        public const string IGNORE_IF_SURROUNDING_LINEFEED = "ignore-if-surrounding-linefeed";
        public const string NO_WRAP = "no-wrap";
        public const string WRAP = "wrap";
        /// <summary>
        /// Auto and hidden are general keyword values that are listed here as well.
        /// </summary>
        public const string AUTO       = "auto";
        public const string HIDDEN     = "hidden";
        public const string TREAT_AS_SPACE    = "treat-as-space";
    }
}
