/*
 * Sets the fill colour in CMYK by passing the colour and the k operator bytes to
 * Colors.insertColorInstructionCMYK, which writes the operands before the operator.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.color;
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetNonStrokingColorCMYK
    {
        public static void Execute(FRenderingContext rc, FOColour color)
        {
            rc.space();
            Colors.insertColorInstructionCMYK(rc, color, SET_NON_STROKING_CMYK);
        }

        /** the k command as a sequence of bytes */
        public static readonly byte[] SET_NON_STROKING_CMYK = ByteHelper.getBytes("k");
    }
}
