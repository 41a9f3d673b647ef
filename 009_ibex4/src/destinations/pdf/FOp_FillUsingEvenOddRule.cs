namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_FillUsingEvenOddRule
    {
        /// <summary>
        /// Fills the path, using the even-odd rule to determine the region to fill
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Uses the even-odd rule, so overlapping regions alternate between filled and
            // unfilled.
            rc.write(BYTES);
        }

        /** the EO_FILL command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("f*");
    }
}
