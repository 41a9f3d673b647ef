namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetStrokeWidth
    {
        /// <summary>
        /// Execute Stroke width.
        /// </summary>
        public static void Execute(FRenderingContext rc, int WidthMPS)
        {
            rc.space();
            // Converts 1/1000 pt to points before writing the operator.
            PDFReal.getBytesFromMps(rc, WidthMPS);
            rc.space();
            rc.write(SET_STROKE_WIDTH_BYTES);
        }

        /// <summary>
        /// Execute Stroke width.
        /// </summary>
        public static void Execute(FRenderingContext rc, float WidthMPS)
        {
            // As in the int overload, a leading space is written here to
            // separate it from the previous token.
            rc.space();
            PDFReal.WriteBytesToStreamFromMPS(rc, WidthMPS);
            rc.space();
            rc.write(SET_STROKE_WIDTH_BYTES);
        }

        /** the w command as a sequence of bytes */
        private static byte[] SET_STROKE_WIDTH_BYTES = ByteHelper.getBytes("w");
    }
}
