/*
 * Drives region layout by picking a formatter from whether the region is limited, its column count
 * and whether the page sequence has footnotes, and records the formatter's result on the rendering
 * context. Before-floats are formatted first so the main reference area can be shrunk and moved
 * down to make room before the body is formatted. Static helpers decide whether a block or its
 * space-before fits in the remaining space. CreateSolutionsToSplitCell uses them to build a
 * SolutionTree holding either a fully accepted cell or partial solutions produced by the cell
 * itself.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.visitors;
using System;

namespace ibex4.layout
{
    /**
     * Formats or splits the contents of a region.
     */
    internal class FPositionAndSplitHelper
    {
        /**
      * Splits the contents of the region and place it in overflow.
      */
        public void LayoutRegion(AreaStack stack, ExtendedList<object> overflow,
            FRenderingContext rc,
            ExtendedList<BlockLevelNode> blocks,
            Spacing spacing,
            ExtendedList<FOFootnoteBody> pendingFootnotesGoHere,
            bool data_is_complete)
        {

            // Limited regions always use the single-column formatter without footnotes and skip
            // before-floats, and their result is not stored on the rendering context.
            FORegion pars = stack.getRegion();
            int cbd = pars.content_block_progression_dimension;
            if (pars.getIsLimited())
            {
                int col = 0;
                Formatter1ColNoFootnotes ff = new Formatter1ColNoFootnotes(pars.allocation_block_progression_dimension);
                ff.FormatMainReferenceArea(rc, pars, stack, blocks, cbd, spacing, overflow, col);
            }
            else
            {
                // Runs before any body formatter so that before-floats take their space out of the
                // main reference area before the body fills it.
                positionBeforeFloats(rc, stack, pars);
                FOPageSequence sequence = rc.getCurrentPageSequence();
                FormattingResult r = null;
                // Any column count other than 1 goes to the two-column formatters, and the
                // footnote choice depends on the whole page sequence, not on this region.
                if (pars.getColumnCount() == 1)
                {
                    // 1-column layout
                    if (sequence.getContainsFootnotes())
                    {
                        // 1-column with footnotes
                        Formatter1ColFootnotes ff = new Formatter1ColFootnotes(pars.allocation_block_progression_dimension);
                        r = ff.format(rc, pars, stack, blocks, cbd, pendingFootnotesGoHere, spacing, overflow);
                    }
                    else
                    {
                        // 1-column without footnotes
                        int col = 0;
                        Formatter1ColNoFootnotes ff = new Formatter1ColNoFootnotes(pars.allocation_block_progression_dimension);
                        r = ff.FormatMainReferenceArea(rc, pars, stack, blocks, cbd, spacing, overflow, col);
                    }
                }
                else
                {
                    // 2-column layout
                    if (sequence.getContainsFootnotes())
                    {
                        // 2-columns with footnotes
                        Formatter2ColFootnotes ff = new Formatter2ColFootnotes(pars.allocation_block_progression_dimension);
                        r = ff.format(rc, pars, stack, blocks, cbd, spacing, overflow, pendingFootnotesGoHere);
                    }
                    else
                    {
                        // 2-columns without footnotes
                        Formatter2ColNoFootnotes ff = new Formatter2ColNoFootnotes(pars.allocation_block_progression_dimension);
                        r = ff.format(rc, pars, stack, blocks, cbd, spacing, overflow);
                    }
                }
                rc.setLastFormattingResult(r);
            }
        }

        /**
        * Layout footnotes.
        */
        public void layout_footnotes(AreaStack stack, ExtendedList<object> overflow,
            FRenderingContext rc,
            ExtendedList<BlockLevelNode> blocks,
            Spacing spacing,
            ExtendedList<object> pendingFootnotesGoHere,
            bool data_is_complete)
        {
            // Footnote bodies are always formatted in one column, into the footnote reference area
            // of the region on top of the stack.
            FORegion r = stack.getRegion();
            int cbd = r.content_block_progression_dimension;
            Formatter1ColNoFootnotes ff = new Formatter1ColNoFootnotes(r.allocation_block_progression_dimension);
            ff.FormatFootnoteReferenceArea(rc, r, stack, blocks, cbd, spacing, overflow);
        }

        /// <summary>
        /// Formats the region's unpositioned before-floats into its before-float reference area. If
        /// all of them fit, it carves their height out of the top of the main reference area and
        /// clears the pending list. If any float overflows, nothing is shrunk and the list is left
        /// as it was.
        /// </summary>
        private void positionBeforeFloats(FRenderingContext rc, AreaStack existing_stack, FORegion region)
        {
            AreaStack stack = new AreaStack(existing_stack, 3);
            ExtendedList<FOFloat_Before>? floats = region.getUnpositionedBeforeFloats();
            if (floats == null || floats.empty())
            {
                return;
            }
            ExtendedList<object> overflow = new ExtendedList<object>();
            Formatter1ColNoFootnotes fnf = new Formatter1ColNoFootnotes(region.allocation_block_progression_dimension);
            Spacing spacing = new Spacing(true);
            // Uses the region's whole allocation height as the limit, not its content height.
            int cbd = region.allocation_block_progression_dimension;
            int col = 0;
            ExtendedList<BlockLevelNode> blocks = new ExtendedList<BlockLevelNode>();
            foreach (FOFloat_Before fOFloat_Before in floats)
            {
                blocks.push_back(fOFloat_Before);
            }
            fnf.formatBeforeFloatReferenceArea(rc, region, stack, blocks, cbd, spacing, overflow, col);
            // The overflow list is local to this call, so an empty list means every float was
            // placed.
            if (ExtendedList<object>.empty(overflow))
            {
                BeforeFloatReferenceArea bfra = region.getBeforeFloatReferenceArea();
                if (bfra != null)
                {
                    // Recalculated so that its height reflects the floats just formatted.
                    bfra.recalculateOwnBlockProgressionDimension(rc);
                    if (bfra.allocation_block_progression_dimension != 0)
                    {
                        // make room for float(s) before
                        MainReferenceArea bpsa = region.getMainReferenceArea();
                        if (bpsa != null)
                        {
                            // Example: a main area 50000 tall with 8000 of before-floats becomes
                            // 42000 tall in both allocation and content. Its top edge moves down
                            // by 8000, so the body starts below the floats.
                            bpsa.allocation_block_progression_dimension -= bfra.allocation_block_progression_dimension;
                            bpsa.content_block_progression_dimension -= bfra.allocation_block_progression_dimension;
                            bpsa.allocation_offset_top_edge += bfra.allocation_block_progression_dimension;
                        }
                    }
                }
                // Cleared only on success, so floats that were placed are not positioned again on
                // the next call.
                floats.clear();
            }
        }

        /**
		 * Does the block "fit"? It fits if the space before and the block
		 * together are not larger than the available space.
		 * In a limited region a block that does not fit is accepted
		 * when the region is visible.
		 * 
		 * @return
		 *     <code>true</code> if the block fits.	 
		 */
        public static bool blockFits(FRenderingContext rc, FORegion region, int bpdOfBlock, int spaceBefore, int available)
        {
            // Example: a space-before of 1000 plus a block of 4000 fits in 6000 available. It does
            // not fit in 4500, unless the region is limited and visible, in which case the
            // overflow is accepted.
            bool fits = spaceBefore + bpdOfBlock <= available;
            if (fits == false && region.getIsLimited() == true)
            {
                var v = region.getVisibility(rc);
                fits = v.visible ? true : false;
            }
            return fits;
        }

        /// <summary>
        /// True when the space-before alone exceeds the room, so no part of the block can be
        /// placed; equal values still count as fitting.
        /// </summary>
        public static bool spaceBeforeDoesNotFit(int spaceBefore, int available)
        {
            return spaceBefore > available;
        }

        /**
		 * Does the block (part) traverse, or "cross" the end of the
		 * region? Always <code>true</code>.
		 */
        public static bool blockCrossesEndOfRegion()
        {
            return true;
        }

        private void addSolutionsForAcceptingPartOfThisBlockToPageBreak(FSolution sol,
            BlockLevelNode? block,
            int remainingSpace)
        {
            GetAreaContext sr = new GetAreaContext();
            sr.setMps(remainingSpace);
        }

        /// <summary>
        /// Asks the block itself for ways to place part of it. The context carries the remaining
        /// space and whether placement starts at the top of a page, and the block adds its
        /// sub-solutions to sol.
        /// </summary>
        private void addSolutionsForAcceptingPartOfThisBlock(FRenderingContext rc, AreaStack stack, FSolution sol,
            BlockLevelNode? block,
            int remainingSpace,
            bool atTopOfPage,
            int current_column_number)
        {
            GetAreaContext sr = new GetAreaContext();
            sr.setMps(remainingSpace);
            sr.setAtTopOfPage(atTopOfPage);

            block.getPartialSolutions(rc, stack, sol, sr, current_column_number);
        }

        /**
		 * Creates the solutions for placing or splitting a table cell
		 * in the remaining space.
		 */
        public SolutionTree CreateSolutionsToSplitCell(FRenderingContext rc, AreaStack stack, FORegion region, FOTableCell block, int remainingSpace, int current_column_number)
        {
            // The tree ends up empty when nothing can be placed; otherwise it holds at most one
            // solution, either the full cell or a solution whose sub-solutions come from the
            // cell's partial placement, so callers must handle an empty list.
            SolutionTree pts = new SolutionTree();
            // Both keep strengths stay zero here, so every solution this method builds carries a
            // keep strength of zero.
            int keepStrengthWithNext = 0;
            int keepStrengthWithPrevious = 0;
            // Partial solutions for cells are always requested as not being at the top of the
            // page.
            bool atTopOfPage = false;
            int bpd = block.content_block_progression_dimension;

            if (spaceBeforeDoesNotFit(block.space_before, remainingSpace))
            {
                return pts; // No perfect or other solution possible.
            }

            FSolution sol = null;

            if (blockFits(rc, region, bpd, block.space_before, remainingSpace))
            {
                // Perfect solution.      
                sol = new RegionSplittingSolution(null);
                // Even a cell that fits goes through partial placement when the break finder
                // reports a page or column break, so that the break can be honoured inside the
                // cell.
                EBreakType crb = containsChildrenWithPageOrColumnBreaks(rc, block, false, false);
                if (crb != EBreakType.None)
                {
                    sol.KeepWithNextOrPrevStrength = Math.Max(keepStrengthWithNext, keepStrengthWithPrevious);

                    addSolutionsForAcceptingPartOfThisBlock(rc, stack, sol, block, remainingSpace, atTopOfPage, current_column_number);
                    // A partial attempt that yields no sub-solutions is dropped rather than added
                    // empty.
                    if (sol.getSubSolutionCount() > 0)
                    {
                        pts.solutions.push_back(sol);
                    }
                }
                else
                {
                    // Normal table.
                    sol.addFullyAcceptedBlock(block);
                    sol.KeepWithNextOrPrevStrength = Math.Max(keepStrengthWithNext, keepStrengthWithPrevious); // We know it fits. Don't request keep strength from it!
                    // The cumulative BPD is the cell's offset from the region plus its content
                    // height; for example, an offset of 12000 and a height of 3000 give 15000.
                    sol.setCumulativeBPD(block.getCumulativeOffsetFromRegionV(stack)+bpd, block.getIsAbsolutelyPositioned());
                    pts.solutions.push_back(sol);
                }
            }
            else if (blockCrossesEndOfRegion())
            {
                // Try a partially accepted solution.
                sol = new RegionSplittingSolution(null);
                // Reached when the cell plus its space-before is too tall. Because
                // blockCrossesEndOfRegion always returns true, this branch always runs in that
                // case.
                addSolutionsForAcceptingPartOfThisBlock(rc, stack, sol, block, remainingSpace, atTopOfPage, current_column_number);
                if (sol.getSubSolutionCount() > 0)
                {
                    pts.solutions.push_back(sol);
                }
            }
            return pts;
        }

        /// <summary>
        /// Runs the break-finding visitor over the block; the two flags tell it whether the block
        /// starts at the top of a page or a column. A block that is not IVisitable is not walked,
        /// and the visitor's initial answer is returned.
        /// </summary>
        public static EBreakType containsChildrenWithPageOrColumnBreaks(FRenderingContext rc, ObjectWithAttributes block, bool at_top_of_page, bool at_top_of_column)
        {
            PageOrColumnBreakFindingVisitorExcludeTopLevel visitor = new PageOrColumnBreakFindingVisitorExcludeTopLevel(block, at_top_of_page, at_top_of_column);
            if (block is IVisitable visitable)
            {
                visitable.accept(visitor);
            }
            return visitor.getBreak();
        }

    }
}
