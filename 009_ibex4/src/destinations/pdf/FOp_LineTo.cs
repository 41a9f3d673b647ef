namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;


    static class FOp_LineTo
    {
        /// <summary>
        /// Append a straight line segment from the current point to the point (x, y). The following point becomes the new current point
        /// </summary>
        public static void Execute(FRenderingContext rc, int xMps, int yMps)
        {
            rc.space();
            // Coordinates are integers in 1/1000 pt; a current point must already exist from a
            // move.
            PDFReal.getBytesFromMps(rc, xMps);
            rc.space();
            PDFReal.getBytesFromMps(rc, yMps);
            rc.space();
            rc.write(GRAPHICS_DO_LINE_BYTES);
        }

        // 'l' is GRAPHICS_DO_LINE as a sequence of bytes
        private static byte[] GRAPHICS_DO_LINE_BYTES = ByteHelper.getBytes("l");
    }
}
