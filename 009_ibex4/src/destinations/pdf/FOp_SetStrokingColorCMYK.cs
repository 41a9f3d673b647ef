/*
 * Sets the stroking colour in CMYK by passing the colour and the K operator bytes to
 * Colors.insertColorInstructionCMYK, which writes the operands first.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.color;
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetStrokingColorCMYK
    {
        public static void Execute(FRenderingContext rc, FOColour color)
        {
            rc.space();
            Colors.insertColorInstructionCMYK(rc, color, SET_STROKING_CMYK);
            return;
        }

        /** the K command as a sequence of bytes */
        private static byte[] SET_STROKING_CMYK = ByteHelper.getBytes("K");
    }
}
