/*
 * Sets the stroking RGB colour through Colors.insertColorInstructionRGB with the RG operator; a
 * null colour leaves only the leading space written.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.color;
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetStrokingColorRGB
    {
        public static void Execute(FRenderingContext rc, FOColour color)
        {
            rc.space();
            Colors.insertColorInstructionRGB(rc, color, SET_STROKING_RGB_CR);
        }

        /** the RG command as a sequence of bytes */
        private static byte[] SET_STROKING_RGB_CR = ByteHelper.getBytes("RG");
    }
}
