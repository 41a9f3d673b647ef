namespace ibex4.destinations.pdf
{
    using ibex4.color;
    using ibex4.renderer;
    using ibex4.utils.helpers;

    static class FOp_SetNonStrokingColorRGB
    {
        /// <summary>
        /// Sets the colour used for non-stroking operations in the DeviceRGB colour space.
        /// </summary>
        public static void Execute(FRenderingContext rc, FOColour color)
        {
            // The operands are written by Colors; an invalid colour emits nothing but the space.
            rc.space();
            Colors.insertColorInstructionRGB(rc, color, SET_NON_STROKING_RGB);
        }

        /** the rg command as a sequence of bytes */
        public static readonly byte[] SET_NON_STROKING_RGB = ByteHelper.getBytes("rg");
    }
}
