/*
 * Block-container layout, splitting, positioning and overflow handling. FOBlockContainer hands
 * vertical layout to SolutionHelper through SolutionHelper_FOBlockContainer-style adaptors:
 * GetPartialSolutionsImpl and splitImpl each wrap the container in a new
 * SolutionHelperAdaptor_FOBlockContainer, which supplies new heads, accepts only block-level
 * children and provides a BlockContainerSplittingSolution. Containers positioned by the user are
 * placed through AbstractPositioner according to the absolute-position property, and containers
 * with their own non-zero reference-orientation are placed the same way. After layout,
 * checkOverflowAndReport compares the bottom of the last in-flow child with the container's
 * allocated block-progression dimension and, for error-if-overflow, clamps the container to its
 * limit and logs.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects
{
    
internal class SolutionHelperAdaptor_FOBlockContainer : SolutionHelperAdaptor_BlockWithBlockLevelChildren
{
    private FOBlockContainer _bc;

    public SolutionHelperAdaptor_FOBlockContainer(FOBlockContainer cell) : base(cell)
    {
        _bc = cell;
    }

    public override void preprocess()
    {
        int rotation = _bc.getReferenceOrientation();
    }

    public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOBlockContainer(rc);
    }

    public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
    {
        // Any head that is not a block container, or any child that is not block-level, is ignored
        // without an error.
        if (!(head is FOBlockContainer) || !(child is BlockLevelNode))
            return;
        ((FOBlockContainer)head).push_back((BlockLevelNode)child);
    }

    public override FSolution getClassSpecificSolution()
    {
        // The splitting solution is bound to the container this adaptor was built for, not to the
        // head passed to other calls.
        return new BlockContainerSplittingSolution(_bc);
    }
}

internal class FOBlockContainer : BlockWithBlockLevelChildren, AReferenceArea, System.ICloneable, SupportsPartialSolutions, SupportsOverflowReporting, IPDFWritable
{
    public FOBlockContainer(FRenderingContext rc) : base(rc) { }

    public override object Clone()
    {
        return (FOBlockContainer)base.Clone();
    }

    public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol,
        GetAreaContext context, int current_column_number)
    {
        // A new adaptor and helper are made on every call, so no layout state is carried between
        // calls through these objects.
        SolutionHelperAdaptor h = new SolutionHelperAdaptor_FOBlockContainer(this);
        SolutionHelper helper = new();
        helper.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, h, current_column_number);
    }
    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, 
        ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor h = new SolutionHelperAdaptor_FOBlockContainer(this);
        SolutionHelper helper = new();
        return helper.splitForVerticalLayout(rc, stack, region, best, h, regionUnpositionedBlocks, current_column_number);
    }

    public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
    {
        // When getRotationDegrees reports 90 or 270 the base recalculation of the
        // block-progression dimension is skipped and the current value is kept.
        if (getRotationDegrees(90, 270))
            return;
        base.recalcOwnBPDAfterLockCheck(rc);
    }


    public override IPDFWriter getWriter()
    {
        return new ibex4.destinations.pdf.writers.BlockContainerWriter();
    }

    public override bool getBDPCanBeRecalculated()
    {
        // Only a YesAbsolutely container keeps its block-progression dimension fixed; every other
        // positioning value allows recalculation.
        return !(getAbsolutelyPositioned() == EPositionedByUser.YesAbsolutely);
    }

    private void positionAbsolutely(FRenderingContext rc, AreaStack stack)
    {
        // The specified absolute-position string picks the positioner: "absolute" and "fixed" are
        // handled, and any other value leaves the container where it is.
        string position = get(Ids.ABSOLUTE_POSITION).getSpecifiedWithUnits();
        if ("absolute".Equals(position))
        {
            ibex4.utils.absolute.AbstractPositioner.positionAbsolute(stack, this, false, true);
        }
        else if ("fixed".Equals(position))
        {
            ibex4.utils.absolute.AbstractPositioner.positionFixed(rc, stack, this);
        }
    }

    public void placeBlockPositionedByUser(FRenderingContext rc, AreaStack stack)
    {
        // Returns early for containers that are not absolutely positioned; of the rest, only those
        // marked YesAbsolutely are moved.
        if (!getIsAbsolutelyPositioned())
        {
            return;
        }

        if (getAbsolutelyPositioned() == EPositionedByUser.YesAbsolutely)
        {
            positionAbsolutely(rc, stack);
        }
    }
    public void placeBlockNotPositionedByUserButRotated(FRenderingContext rc, AreaStack stack)
    {
        // Only a reference-orientation set on this element itself counts; an inherited one does
        // not trigger placement.
        if (GetHasPropertyNotInherited(Ids.REFERENCE_ORIENTATION))
        {
            var dimension = get(Ids.REFERENCE_ORIENTATION);
            string ipd = dimension.getSpecifiedWithUnits();
            // Any specified value other than the exact string "0", for example "90", sends the
            // container to positionAbsolute.
            if (!"0".Equals(ipd))
            {
                ibex4.utils.absolute.AbstractPositioner.positionAbsolute(stack, this, false, false);
            }
        }
    }

    public void checkOverflowAndReport()
    {
        // int.MaxValue means no limit on the block-progression dimension, so there is nothing to
        // overflow against.
        int max = getBlockProgressionDimensionLimit();
        if (max == int.MaxValue)
            return;
        if (ExtendedList<BlockLevelNode>.empty(m_children))
            return;
        // Absolutely positioned block containers are left out, so the bottom of the content is
        // taken from the last child that remains in the flow.
        ExtendedList<BlockLevelNode> l = m_children.subset(
            ibex4.collections.Selectors.selectorExcludingAbsolultelyPositionBlockContainers);
        if (l == null || l.empty()) return;
        ObjectWithAttributes last_child = (ObjectWithAttributes)l.last_untyped();
        // Overflow means the last child's top offset plus its own block-progression dimension
        // passes the container's allocation, e.g. 800 + 300 = 1100 against 1000.
        if (last_child.allocation_offset_top_edge + last_child.allocation_block_progression_dimension > this.allocation_block_progression_dimension)
        {
            string overflow = get(142 /*overflow*/).getSpecifiedWithUnits();
            if ("hidden".Equals(overflow)) 
            {
                int childsIwantedOverflow = allocation_block_progression_dimension;
                int iWantedOverflow = content_block_progression_dimension;
            }
            else if ("error-if-overflow".Equals(overflow))
            {
                // The gap between allocation and content (e.g. 1200 - 1150 = 50) is kept: the
                // allocation is clamped to the limit (1000) and the content becomes 950.
                int overflow_height = allocation_block_progression_dimension - content_block_progression_dimension;
                this.allocation_block_progression_dimension = max;
                this.content_block_progression_dimension = allocation_block_progression_dimension - overflow_height;
                ibex4.logging.Logger.getLogger().info("block-container at line " + getXMLLocation() + " content has overflowed");
            }
        }
    }

    public override void postBPDCalculation()
    {
        // Absolutely positioned containers and unrotated ones keep their content origin unchanged.
        if (getIsAbsolutelyPositioned())
            return;
        int rot = getRotationDegreesChecked();
        if (rot == 0)
            return;
        // Only a 180-degree rotation moves the content origin; it is set to the content
        // block-progression dimension, and other angles leave it as it is.
        if (rot == 180)
            content_origin_offset_y = content_block_progression_dimension;
    }

    public override bool getHeightPropertyAppliesToThisElement()
    {
        return true;
    }
}
}
