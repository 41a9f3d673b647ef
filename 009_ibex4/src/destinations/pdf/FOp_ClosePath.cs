namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_ClosePath
    {
        /// <summary>
        /// Close the current subpath by appending a straight line segment from the current point to the starting
        /// point of the subpath.
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Closing adds the final segment; fill or stroke still has to follow.
            rc.write(CLOSE_PATH_BYTES);
        }

        /** the h command as a sequence of bytes */
        public static readonly byte[] CLOSE_PATH_BYTES = ByteHelper.getBytes("h");
    }
}
