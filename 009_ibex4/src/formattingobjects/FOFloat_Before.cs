/*
 * A float fixed to EFloatStyle.before that keeps its specified string; splitImpl returns null
 * whatever it is given.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal class FOFloat_Before : FOFloatBase
{
    public FOFloat_Before(FRenderingContext rc, string specified_style) : base(rc, EFloatStyle.before, specified_style)
    {
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, 
        ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        return null;
    }
}
}
