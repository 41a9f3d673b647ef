/*
 * Writes the six entries of an FTransform in the order m11, m12, m21, m22, dx, dy, followed by the
 * Tm operator, which sets the text matrix.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_TextTranslate
    {
        /// <summary>
        /// Set the text matrix, Tm, and the text line matrix, Tlm
        /// </summary>
        public static void Execute(FRenderingContext rc, FTransform T)
        {
            rc.space();
            // apply transform
            PDFReal.WriteBytesToStream(rc, T.m11);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m12);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m21);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m22);
            rc.space();
            // Unlike FOp_Translate.Execute, dx and dy are written as stored, without dividing them
            // by 1000.
            PDFReal.WriteBytesToStream(rc, T.dx);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.dy);
            rc.space();
            rc.write(BYTES);
        }

        private static byte[] BYTES = ByteHelper.getBytes("Tm");
    }
}
