namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetLineWidth
    {
        /// <summary>
        /// Set the line width in the graphics state
        /// </summary>
        public static void Execute(FRenderingContext rc, float Width)
        {
            rc.space();
            // Width is written as it stands, already in user-space units.
            PDFReal.WriteBytesToStream(rc, Width);
            rc.space();
            rc.write(BYTES);
        }

        /** the w command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("w");
    }
}
