/*
 * Writes the EMC operator, which closes a marked-content sequence, followed by a newline.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_EMC
    {
        /// <summary>
        /// Closes a marked-content sequence
        /// </summary>
        public static void Execute(FRenderingContext rc)
        {
            rc.space();
            rc.write(" EMC\n");
        }
    }
}
