/*
 * Base for attributed objects that can be drawn; each subclass supplies the writer that outputs
 * it.
 */
using ibex4.color;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.logical
{
	abstract internal class GraphicObjectWithAttributes : ObjectWithAttributes, IPDFWritable
    {
        public GraphicObjectWithAttributes(FRenderingContext rc) : base(rc)
        {
        }

        public abstract IPDFWriter getWriter();
	}
}
