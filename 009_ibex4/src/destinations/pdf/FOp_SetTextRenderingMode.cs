namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetTextRenderingMode
    {
        /// <summary>
        /// Set the text rendering mode such as stroke,fill,fillClip,strokeClip
        /// </summary>
        public static void Execute(FRenderingContext rc, int Mode)
        {
            rc.space();
            // The mode is written as a number; PDF defines modes 0 to 7.
            PDFReal.WriteBytesToStream(rc, Mode);
            rc.space();
            rc.write(BYTES);
        }

        /** the Tr command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("Tr");
    }
}
