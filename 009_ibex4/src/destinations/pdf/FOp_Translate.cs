/*
 * Emits the cm operator from an FTransform in two ways. Execute writes the four linear entries as
 * given and divides only the offsets by 1000, so a dx of 72000 is written as 72. ExecuteFromMPS
 * passes all six entries through PDFReal.WriteBytesToStreamFromMPS. In both, the order m11, m12,
 * m21, m22, dx, dy fills the six operands of cm.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_Translate
    {
        /// <summary>
        /// Concatenates the matrix T with the current transformation matrix, the CTM
        /// </summary>
        public static void Execute(FRenderingContext rc, FTransform T)
        {
            // apply transform
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m11);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m12);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m21);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.m22);
            rc.space();
            // Only the offsets are divided: with dx 36000 and dy 0, the operands written are 36
            // and 0, while m11 to m22 are written unchanged.
            PDFReal.WriteBytesToStream(rc, T.dx / 1000f);
            rc.space();
            PDFReal.WriteBytesToStream(rc, T.dy / 1000f);
            rc.space();
            rc.write(CM_TRANSLATE);
        }

        /// <summary>
        /// Concatenates the matrix T with the current transformation matrix, the CTM
        /// </summary>
        public static void ExecuteFromMPS(FRenderingContext rc, FTransform T)
        {
            // apply transform
            rc.space();
            // Here every entry, including the linear ones, goes through the MPS conversion, so the
            // caller picks this overload or Execute according to the units T is stored in.
            PDFReal.WriteBytesToStreamFromMPS(rc, T.m11);
            rc.space();
            PDFReal.WriteBytesToStreamFromMPS(rc, T.m12);
            rc.space();
            PDFReal.WriteBytesToStreamFromMPS(rc, T.m21);
            rc.space();
            PDFReal.WriteBytesToStreamFromMPS(rc, T.m22);
            rc.space();
            PDFReal.WriteBytesToStreamFromMPS(rc, T.dx);
            rc.space();
            PDFReal.WriteBytesToStreamFromMPS(rc, T.dy);
            rc.space();
            rc.write(CM_TRANSLATE);
        }

        private static byte[] CM_TRANSLATE = ByteHelper.getBytes("cm");
    }
}
