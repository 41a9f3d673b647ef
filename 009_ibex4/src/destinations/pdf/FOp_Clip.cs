namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_Clip
    {
        /// <summary>
        /// Intersects the current clipping path with the current path, using the nonzero winding number rule
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // W only takes effect after the next painting operator, normally FOp_EndPath.
            rc.write(CLIP_BYTES);
        }

        /** the W command as a sequence of bytes */
        public static readonly byte[] CLIP_BYTES = ByteHelper.getBytes("W");
    }
}
