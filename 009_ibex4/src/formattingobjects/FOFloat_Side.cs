/*
 * A float on a side given by the caller and marked as a reference area; its splitImpl returns null
 * whatever arguments it receives.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    
internal class FOFloat_Side : FOFloatBase, AReferenceArea
{
    public FOFloat_Side(FRenderingContext rc, EFloatStyle side, string specified_style) : base(rc, side, specified_style)
    {
    }

    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, 
        ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        return null;
    }
}
}
