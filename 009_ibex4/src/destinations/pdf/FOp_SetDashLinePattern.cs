namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_SetDashLinePattern
    {
        /// <summary>
        /// Pattern:
        /// [Dash ....]. 
        ///  
        /// Set the line dash pattern in the graphics state in the current graphic state
        /// </summary>
        public static void Execute(FRenderingContext rc, string Pattern)
        {
            rc.space();
            // Pattern is written verbatim and must already be the array and phase, for example "[3
            // 2] 0".
            rc.write(Pattern);
            rc.space();
            rc.write(BYTES);
        }

        /** the d command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("d");
    }
}
