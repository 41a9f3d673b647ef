/*
 * A span reference area whose child areas sit side by side, so its block-progression size is that
 * of its tallest child after each child recalculates its own. It can re-place its children from
 * right to left for right-to-left regions, and test whether the children end at uneven depths.
 * Partial-solution requests do nothing here and split requests return null.
 */
using ibex4.constants;
using ibex4.formattingobjects;

using System;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.regions
{
    internal class FSpanReferenceArea_None : FSpanReferenceArea, AnObjectWhichDoesNotCreateAreas
    {
        public FSpanReferenceArea_None(FRenderingContext rc)
            : base(rc, ESpanType.none)
        {
        }

        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            // Allocation is reset first so the early return below leaves it at zero.
            allocation_block_progression_dimension = 0;
            if (m_children == null || m_children.empty()) return;

            NormalFlowReferenceArea maximum = null; 
            foreach (NormalFlowReferenceArea block in m_children )
            {
                // Each child's size is recalculated before the comparison, so the maximum uses
                // fresh values.
                block.recalculateOwnBlockProgressionDimension(rc);
                if (maximum == null)
                {
                    maximum = block; 
                    continue;
                }
                // Strict comparison keeps the earliest child among equals; sizes 300, 500, 500
                // pick the second child.
                if (maximum.allocation_block_progression_dimension < block.allocation_block_progression_dimension)
                {
                    maximum = block; 
                }
            }

            if (maximum == null)
            {
                allocation_block_progression_dimension = content_block_progression_dimension = 0;
                return;
            }
            allocation_block_progression_dimension = content_block_progression_dimension = maximum.allocation_block_progression_dimension; 
        }

        /// <summary>
        /// Picks the block with the largest optimum space-before, skipping null entries; ties keep
        /// the earlier block, and an empty or all-null array gives null.
        /// </summary>
        BlockLevelNode maxOf(BlockLevelNode[] blocks)
        {
            BlockLevelNode maxObj = null;
            RangeSpecifier maxrs = null;
            for (int q = 0; q < blocks.Length; q++)
            {
                if (blocks[q] == null) continue; 
                SpaceSpecifier ss = new SpaceSpecifier();
                ss.populateFromSpaceBefore(blocks[q]);

                if (maxrs == null)
                {
                    maxrs = ss.getRange();
                    maxObj = blocks[q];
                    continue;
                }

                RangeSpecifier rs = ss.getRange();
                if (rs.getOptimum() > maxrs.getOptimum())
                {
                    maxrs = rs;
                    maxObj = blocks[q];
                }
            }
            return maxObj;
        }

        /// <summary>
        /// Copies the list into an array; the foreach casts each element to BlockLevelNode.
        /// </summary>
        BlockLevelNode maxOf(ExtendedList<object> blocks)
        {
            BlockLevelNode[] blockArray = new BlockLevelNode[blocks.size()];
            int index = 0; 
            foreach (BlockLevelNode child in blocks)
            {
                blockArray[index++] = child;
            }
            return maxOf(blockArray);
        }

        /** Used in RTL direction when the document specifies two or more columns (three, four, ...) */
        public void reverseColumnsforRTL(FRenderingContext rc, FORegion region)
        {
            if (region == null) return;
            if (m_children == null) return;
            if (m_children.empty()) return;

            int total_columns_in_region = region.getColumnCount();
            int total_child_ref_areas = m_children.size();
            int widthOfColumn = region.getColumnWidthIncludingGap();
            // Children fill the rightmost columns: with 4 region columns, 3 child areas and a
            // column width of 100 including the gap, placement starts at (4 - 3) * 100 = 100.
            int posn = (total_columns_in_region - total_child_ref_areas) * widthOfColumn;
            // Walking in reverse, the last child gets the leftmost position; in the example
            // children 3, 2 and 1 get offsets 100, 200 and 300.
            foreach (NormalFlowReferenceArea nfra in m_children.Reversed())
            {
                nfra.allocation_offset_left_edge = posn;
                posn += widthOfColumn;
            }

        }

        public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
        {

        }

        public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
        {
            return null;
        }

        /// <summary>
        /// Compares each column's bottom, the top offset plus size of its last block, against a
        /// running minimum seeded by the first column; an empty column counts as bottom 0.
        /// </summary>
        public override bool getColumnsAreUnbalanced()
        {
            if (empty()) return false;

            int topEdge = 0; 
            foreach(NormalFlowReferenceArea reference_area in m_children)
            {
                int blockBottom = 0;
                if (!reference_area.empty())
                {
                    ObjectWithAttributes reference_area_lastChild = reference_area.last();
                    if (reference_area_lastChild != null)
                    {
                        blockBottom = reference_area_lastChild.allocation_offset_top_edge + reference_area_lastChild.allocation_block_progression_dimension;
                    }
                }
                // Reference comparison identifies the first child, whose bottom seeds the running
                // value.
                if (reference_area == m_children.first())
                {
                    topEdge = blockBottom;
                    continue;
                }

                // With bottoms 500, 400, 450 the second lowers the minimum to 400 and the third,
                // 450 > 400, returns true; bottoms 500, 500, 400 return false.
                if (blockBottom > topEdge) return true;
                topEdge = System.Math.Min(topEdge, blockBottom); 
            }

            return false; 
        }
    }
}
