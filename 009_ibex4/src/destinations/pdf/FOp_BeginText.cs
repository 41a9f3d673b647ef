namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_BeginText
    {
        /// <summary>
        /// Begin text block.
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Must be paired with FOp_EndText; BT blocks cannot nest.
            rc.write(BEGIN_TEXT);
        }

        /** the BT command as a sequence of bytes */
        public static readonly byte[] BEGIN_TEXT = ByteHelper.getBytes("BT");
    }
}
