/*
 * Base for all inline placers, with do-nothing hooks that subclasses override for
 * absolute-position checks, normal placement and child positioning. Absolute placement reuses
 * normal placement without a previous area for spacing. spaceTheLastLine spaces out a block's
 * final line only when the block holds something.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;

namespace ibex4.layout
{
    internal abstract class Placer
    {
        public virtual void checkAbsolutePosBeforeChildLayout(FRenderingContext rc, AreaStack stack, FormattingObject area)
        {
            //Do nothing
        }

        public virtual void checkAbsolutePosAfterChildLayout(FRenderingContext rc, AreaStack stack, FormattingObject area)
        {
            //Do nothing
        }

        public virtual bool continueOnOverflow()
        {
            return false;
        }

        public virtual FInlineLevelNode? PlaceNormally(
            FRenderingContext rc,
            AreaStack stack,
            Spacing spacing,
            BlockOrInlineLevelNode? prevAreaForSpacing,
            BlockOrInlineLevelNode node,
            int CurrentColumnNumberZeroBased)
        {
            return null;
        }

        public FormattingObject? placeAbsolutely(
           FRenderingContext rc,
            AreaStack stack,
            Spacing spacing,
            BlockOrInlineLevelNode node,            
            int current_column_number_zerobased)
        {
            // Absolute placement has no previous area, so null is passed where normal placement
            // takes one.
            return PlaceNormally(rc, stack, spacing, null, node, current_column_number_zerobased);
        }

        public virtual void positionChildren(FRenderingContext rc, AreaStack pc, Spacing spacing, BlockOrInlineLevelNode node, int current_column_number_zerobased)
        {
            //Nothing.
        }

        protected BlockLevelNode? getContainingBlockLevelNode(AreaStack stack)
        {
            return stack.getBlockLevelNode();
        }

        protected void spaceTheLastLine(FRenderingContext rc, AreaStack stack, FOBlock block)
        {
            if (!block.empty())
            {
                // ESituation.Last marks this as the block's final line; an empty block is skipped
                // because there is nothing to space.
                block.SpaceoutAndCheckOverflow(rc, stack, ESituation.Last);
            }
        }

        protected Placer()
        {
            //Nothing.
        }
    }
}
