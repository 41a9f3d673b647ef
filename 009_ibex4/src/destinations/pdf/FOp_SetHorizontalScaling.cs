namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetHorizontalScaling
    {
        /// <summary>
        /// Set the horizontal scaling parameter to a given percentage
        /// </summary>
        public static void Execute(FRenderingContext rc, float InScale)
        {
            rc.space();
            // The scale is a fraction and Tz takes a percentage, so 0.8 is written as 80.
            PDFReal.WriteBytesToStream(rc, (InScale * 100f));
            rc.space();
            rc.write(HORIZONTAL_SCALING);
        }

        /** the Tz command as a sequence of bytes */
        private static readonly byte[] HORIZONTAL_SCALING = ByteHelper.getBytes("Tz");
    }
}
