namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_BMC
    {
        /// <summary>
        /// Opens a marked-content sequence with an associated property list,
        /// the syntax of which may be implementation-dependent.
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Always tags the sequence as an artifact and needs no matching property list; close
            // it with EMC.
            rc.write("/Artifact BMC\n");
        }
    }
}
