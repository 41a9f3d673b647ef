using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     Holds the names of DLLs loaded by Ibex
    /// </summary>
    internal abstract class DLLNames {
        /// <summary>
        /// Both names are the same, so either entry loads the same file whatever the process
        /// architecture.
        /// </summary>
        public const string SHAPING_ASSEMBLY_NAMEx86 = "ibexshaping40-64.dll";
        public const string SHAPING_ASSEMBLY_NAMEx64 = "ibexshaping40-64.dll";
    }
}
