namespace ibex4.destinations.pdf
{
    using System;
    using ibex4.utils.helpers;
    using ibex4.renderer;


    /// <summary>
    /// Show one or more text strings, allowing individual glyph positioning.
    /// This operation shows the text string using the current font, which must be a Type 0 font.
    /// </summary>
    static class FOp_TJ
    {
        /// <summary>
        /// Executes a Show Strings command
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            // TJ expects its array operand to have been written already; this only appends the
            // operator and a newline.
            rc.space();
            rc.write(BYTES);
        }

        /** the TJ command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("TJ\n");
    }
}
