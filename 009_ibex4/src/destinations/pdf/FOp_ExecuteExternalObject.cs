namespace ibex4.destinations.pdf
{
    using ibex4.destinations.pdf.primitives;
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_ExecuteExternalObject
    {
        /// <summary>
        /// Execute FormXObject.
        /// </summary>
        /// <param name="rc"></param>
        /// <param name="InName"></param>
        public static void Execute(FRenderingContext rc, Name InName)
        {
            rc.space();
            // The name must match an XObject entry in the page resources.
            InName.writeAsPDF(rc);
            rc.space();
            rc.write(EXECUTE_EXTERNAL_OBJECT_BYTES);
        }

        /** the 'Do' command as a sequence of bytes */
        public static readonly byte[] EXECUTE_EXTERNAL_OBJECT_BYTES = ByteHelper.getBytes("Do");
    }
}
