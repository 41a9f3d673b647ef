/*
 * A block formatting object that is also marked as a reference area; createObjectOfSameClass
 * returns a new instance of this same type, and ToString returns a fixed lowercase name.
 */
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal class BlockLevelAspect : FOBlock, AReferenceArea
{
    public BlockLevelAspect(FRenderingContext rc) : base(rc)
    {
    }

    public override FOBlock createObjectOfSameClass(FRenderingContext rc)
    {
        return new BlockLevelAspect(rc);
    }

    public override string ToString()
    {
        return "blocklevelaspect";
    }
}
}
