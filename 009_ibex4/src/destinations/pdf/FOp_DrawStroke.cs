namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_DrawStroke
    {
        /// <summary>
        /// Stroke the path.
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Strokes with the current width, dash and stroking colour.
            rc.write(DRAW_STROKE_BYTES);
        }

        // 'S' is STROKE_PATH as a sequence of bytes
        private static byte[] DRAW_STROKE_BYTES = ByteHelper.getBytes("S");
    }
}
