/*
 * A formatting object that adds nothing to ObjectWithAttributes beyond passing the rendering
 * context to its constructor.
 */
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
internal class FOInitialPropertySet : ObjectWithAttributes
{
    public FOInitialPropertySet(FRenderingContext rc) : base(rc)
    {
    }
}
}
