/*
 * A formatting object that adds nothing beyond passing the rendering context to its base.
 */
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal class FOTitle : FormattingObject
{
    public FOTitle(FRenderingContext rc) : base(rc)
    {
    }
}
}
