namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_PushGraphicsState
    {
        /// <summary>
        /// Push graphics state
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            // Every q must be balanced by a later Q on the same stream.
            rc.write(BYTES);
        }

        /** the q command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("q");
    }
}
