/*
 * A block formatting object marked to be treated as a wrapper; createObjectOfSameClass keeps that
 * type for any new instance it makes.
 */
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal class FOWrapper_Placeholder_BlockLevel : FOBlock, ITreatAsWrapper
{
    public FOWrapper_Placeholder_BlockLevel(FRenderingContext rc) : base(rc) {}

    public override FOBlock createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOWrapper_Placeholder_BlockLevel(rc);
    }
}
}
