using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///  Holds constants used by instream foreign objects 
    /// </summary>
    internal abstract class InstreamForeignObjectConstants {
        /// <summary>
        ///     The filename prefix to use for in-line generated foreign objects.
        /// </summary>
        public const string INLINE_FILENAME_PREFIX = "inline-svg-";
    }
}
