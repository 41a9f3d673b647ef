namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_EndText
    {
        /// <summary>
        /// End text block.
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Carries its own leading space and trailing newline, so output holds extra spaces.
            rc.write(END_TEXT);
        }

        /** the ET command as a sequence of bytes */
        private static readonly byte[] END_TEXT = ByteHelper.getBytes(" ET\n");
    }
}
