namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetFont
    {
        /// <summary>
        /// It takes two operands: a name (which must be a font defined in the Resources dictionary) and a number
        /// representing the size of the font in user-space units.
        /// </summary>
        public static void Execute(FRenderingContext rc, string FontName, float FontSize)
        {
            rc.space();
            // FontName is written as given and must include the leading slash of a resource name.
            rc.write(FontName);
            rc.space();
            PDFReal.WriteBytesToStream(rc, FontSize);
            rc.space();
            rc.write(SET_FONT_BYTES);
        }

        /** the Tf command as a sequence of bytes */
        public static readonly byte[] SET_FONT_BYTES = ByteHelper.getBytes("Tf");
    }
}
