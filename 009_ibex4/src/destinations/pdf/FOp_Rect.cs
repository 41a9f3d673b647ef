namespace ibex4.destinations.pdf
{
    using ibex4.renderer;
    using ibex4.utils.helpers;

    static class FOp_Rect
    {
        /// <summary>
        /// Appends a rectangle to the current path as a complete subpath,
        /// with (x, y) as the lower-left corner and width and height as the dimensions
        /// </summary>
        public static void Execute(FRenderingContext rc,
            int InLeft,
            int InTop,
            int InWidth,
            int InHeight)
        {
            rc.space();
            // All four values are integers in 1/1000 pt and are converted to points; InTop is
            // emitted as the y operand of re, the lower-left corner, not the top edge.
            PDFReal.getBytesFromMps(rc, InLeft);
            rc.space();
            PDFReal.getBytesFromMps(rc, InTop);
            rc.space();
            PDFReal.getBytesFromMps(rc, InWidth);
            rc.space();
            PDFReal.getBytesFromMps(rc, InHeight);
            rc.space();
            rc.write(RECTANGLE_BYTES);
        }

        /** the re command as a sequence of bytes */
        public static readonly byte[] RECTANGLE_BYTES = ByteHelper.getBytes("re");
    }
}
