namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_PopGraphicsState
    {
        /// <summary>
        /// Pop graphics state
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Unlike the other operators this one ends with a newline.
            rc.write(POP_GRAPHICS_STACK_BYTES_CR);
        }

        /** the Q command as a sequence of bytes */
        private static readonly byte[] POP_GRAPHICS_STACK_BYTES_CR = ByteHelper.getBytes("Q\n");
    }
}
