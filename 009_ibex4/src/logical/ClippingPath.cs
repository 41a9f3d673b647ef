using ibex4.renderer;

namespace ibex4.logical
{
	// stuff the clipping path is made of
	internal class ClippingPath : FPointPath
    {
        /// <summary>
        /// A point path used as a clipping region.
        /// </summary>
        public ClippingPath(FRenderingContext rc) : base(rc)
        {
        }
    }
}
