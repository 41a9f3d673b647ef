using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     Holds constants used for object walking.
    /// </summary>
    internal abstract class OWAConstants {
        /// <summary>
        ///     The id value to use when you don't want to use the relative id passed forward by the ancestor.
        /// </summary>
        public const int DONT_USE_RELATIVE_ID = -1;
    }
}
