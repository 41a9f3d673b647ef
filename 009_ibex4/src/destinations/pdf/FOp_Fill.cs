namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_Fill
    {
        /// <summary>
        /// Executes a Fill command that
        /// fills the path, using the nonzero winding number rule to determine the region to fill
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            // Uses the nonzero winding rule; the path must have been built before this call.
            rc.space();
            rc.write(FILL_BYTES);
        }

        /** the f command as a sequence of bytes */
        public static readonly byte[] FILL_BYTES = ByteHelper.getBytes("f");
    }
}
