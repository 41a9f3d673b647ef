/*
 * Adapts an FOBlock to the SolutionHelperAdaptor members used when splitting content, so the
 * splitting code can walk, remove and move the block's formatted lines and nested blocks without
 * knowing the block type. Most members forward to the wrapped block. The adaptor adds the widow
 * and orphan split decision, the rule that lines and floats are indivisible, and the typed copy of
 * children into a head block made by createObjectOfSameClass.
 */
using ibex4.logical;
using ibex4.layout;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.formattingobjects
{
    class SolutionHelperAdaptor_FOBlock : SolutionHelperAdaptor
    {
        FRenderingContext m_rc;
        FOBlock m_block;

        public SolutionHelperAdaptor_FOBlock(FRenderingContext rc, FOBlock block) : base(block)
        {
            m_block = block;
            m_rc = rc;
        }

        public override void populateWidowOrphanValues(GetAreaContext childContext)
        {
            // Only orphans are passed to the child context, and widows are not set here.
            childContext.orphans = m_block.getOrphans();
        }

        /// <summary>
        /// Returns true only when the widow and orphan counts forbid a split and no child carries a
        /// page or column break. With clipping, both counts are zero before the block is asked.
        /// </summary>
        public override bool getWidowsOrphansPreventSplit(bool clipping)
        {
            int widows = m_block.getWidows();
            int orphans = m_block.getOrphans();
            if (clipping)
            {
                orphans = widows = 0;
            }
            if (m_block.getWidowsAndOrphansPreventSplit(widows, orphans))
            {
                bool pageBreak = false;
                bool columnBreak = false;
                // The break flags are passed by value, so only the returned count matters, and any
                // nonzero count allows the split.
                if (FPositionAndSplitHelper.containsChildrenWithPageOrColumnBreaks(m_rc, m_block, pageBreak, columnBreak) != 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public override bool empty()
        {
            return m_block.empty();
        }

        public override ObjectWithAttributes first()
        {
            if (m_block.empty())
            {
                return null;
            }
            return m_block.firstLineOrBlock();
        }

        public override ObjectWithAttributes getChildElementAt(int index)
        {
            return m_block.getFormattedElementAt(index);
        }

        public override int getChildElementsSize()
        {
            return m_block.getFormattedLinesAndBlocksCount();
        }

        public override ObjectWithAttributes remove_first()
        {
            // Unlike first(), this also checks for a null block and returns null in that case.
            if (m_block == null || m_block.empty())
            {
                return null;
            }
            return m_block.removeFirstLineOrBlockAndRemoveElementsFromFOTree();
        }

        public override bool getTypeCannotBeSplit(ObjectWithAttributes obj)
        {
            // Floats and lines are never broken across a split, but any other child, such as a
            // nested block, may be.
            if (obj is FOFloatBase || obj is FFOLine)
            {
                return true;
            }
            return false;
        }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return m_block.createObjectOfSameClass(rc);
        }

        public override void moveFootnotes(BlockLevelNode head)
        {
            // The cast assumes head is an FOBlock and throws InvalidCastException otherwise.
            m_block.fixFootnotesOnSplit((FOBlock)head);
        }

        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            // A head that is not an FOBlock, or a child that is neither a line nor a block-level
            // node, is dropped without error.
            if (!(head is FOBlock))
            {
                return;
            }
            if (!(child is FFOLine) && !(child is BlockLevelNode))
            {
                return;
            }

            FOBlock thisHead = (FOBlock)head;
            if (child is FFOLine)
            {
                thisHead.push_back_formatted_element((FFOLine)child);
            }
            else if (child is BlockLevelNode)
            {
                thisHead.push_back_formatted_element((BlockLevelNode)child);
            }
        }

        public override FSolution getClassSpecificSolution()
        {
            return new BlockSplittingSolution(m_block);
        }

        public override bool getRemainingLinesAreNotEnoughForWidows(int accepted)
        {
            return m_block.getRemainingLinesAreNotEnoughForWidows(accepted);
        }
    }
}
