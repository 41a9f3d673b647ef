namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_MoveTo
    {
        /// <summary>
        /// Start a new subpath by moving the current point to the specified coordinate, and creates a
        /// current path consisting of a single subpath of length 0.
        /// </summary>
        public static void Execute(FRenderingContext rc, int X, int Y)
        {
            rc.space();
            // Coordinates are integers in 1/1000 pt and are converted to points when written.
            PDFReal.getBytesFromMps(rc, X);
            rc.space();
            PDFReal.getBytesFromMps(rc, Y);
            rc.space();
            rc.write(GRAPHICS_MOVE_BYTES);
        }

        private static byte[] GRAPHICS_MOVE_BYTES = ByteHelper.getBytes("m");
    }
}
