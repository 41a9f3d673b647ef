namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_EndPath
    {
        /// <summary>
        /// Ends the path without filling or stroking it.This operator shall be a path-painting no-op, used primarily after
        /// the Clip operator.
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            // Paints nothing, so a clip set by W takes effect without a visible mark.
            rc.space();
            rc.write(BYTES);
        }

        /** the n command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("n");
    }
}
