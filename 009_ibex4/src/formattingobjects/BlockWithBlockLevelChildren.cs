/*
 * Stores block children in order and lays them out one under another, stacking their heights.
 * Layout resolves spacing between each pair of siblings, places each child at the running offset,
 * recurses into that child's own children and adds its height plus spaces. It stops when the
 * running point leaves the region, then recomputes its own height as the sum of its non-absolute
 * children. The adaptor exposes the same child list to the solution search and marks floats as
 * unsplittable. Cloning copies the child list and points the copied children at the clone, so the
 * two trees can be split independently.
 */
using System;
using System.Collections;
using ibex4.collections;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects
{
    /**
 *
 * Block class for representing elements which can contain blocks. These elements may not use the inline stacking
 * direction and vice-versa; elements which only accept lines cannot accept blocks. Elements may only have a
 * preferred (resolved) height if the blocks they contain have specified preferred heights, unless this element
 * explicitly sets it. The resolved height can also be set after layout has completed for elements which handle the
 * height property. E.g. a flow element wrapped inside a block-container with a specified height.
 *
 */
    abstract internal class SolutionHelperAdaptor_BlockWithBlockLevelChildren : SolutionHelperAdaptor
    {
        /// <summary>
        /// The same node passed to the base adaptor, kept with its concrete type so the child-list
        /// calls below need no cast.
        /// </summary>
        BlockWithBlockLevelChildren _block_w_block_level_children;

        public SolutionHelperAdaptor_BlockWithBlockLevelChildren(BlockWithBlockLevelChildren cell) : base(cell)
        {
            _block_w_block_level_children = cell;
        }

        override public int getChildElementsSize()
        {
            return _block_w_block_level_children.getCountOfChildren();
        }

        override public ObjectWithAttributes getChildElementAt(int index)
        {
            return _block_w_block_level_children.getAt(index);
        }

        override public bool empty()
        {
            return _block_w_block_level_children.empty();
        }

        override public ObjectWithAttributes first()
        {
            if (_block_w_block_level_children.empty())
            {
                return null;
            }
            return _block_w_block_level_children.first();
        }

        /// <summary>
        /// Returns null rather than throwing when there is no node or no child left, so callers can
        /// drain the children in a loop.
        /// </summary>
        override public ObjectWithAttributes remove_first()
        {
            if (_block_w_block_level_children == null)
            {
                return null;
            }
            if (_block_w_block_level_children.empty())
            {
                return null;
            }
            return (ObjectWithAttributes)(_block_w_block_level_children.remove_first());
        }

        /// <summary>
        /// Floats are the only child type reported as unsplittable here, so the search must place
        /// each one whole.
        /// </summary>
        override public bool getTypeCannotBeSplit(ObjectWithAttributes obj)
        {
            if (obj is FOFloatBase)
            {
                return true;
            }
            return false;
        }
    }

    /**
    * Block container class for representing block-level containers which contain
    * other blocks
    */
    abstract internal class BlockWithBlockLevelChildren : BlockLevelNode, IContainBlocks, IPDFWritable, IHasVerticalChildren, IEnumerable
    {
        /// <summary>
        /// Ordered top to bottom; positioning, height, enumeration and splitting all read this same
        /// list.
        /// </summary>
        protected ExtendedList<BlockLevelNode> m_children = new ExtendedList<BlockLevelNode>();

        public BlockWithBlockLevelChildren(FRenderingContext rc) : base(rc)
        {
        }

        /// <summary>
        /// Each pass starts from the block's offset from the region. The spacing of the previous
        /// in-flow child and the next child gives the resolved space-before, and the first child is
        /// flagged as such. A spawned Spacing lets the child resolve its own children, and its
        /// unused space-after can pass up. Absolutely positioned children add no height and do not
        /// become the previous sibling, so spacing skips over them.
        /// </summary>
        override public bool positionChildElementsImpl(FRenderingContext rc, AreaStack stack, int limit, bool discardOverflow, Spacing spacing, int current_column_number_zerobased)
        {

            /// If an element can only have block level children, ascertain whether its
            /// children are block level. If they are block level, invoke positionChildBlocks
            /// that iterates over all the children and also calculates the bpd for this block
            /// If the element is inline, positionLineElements is invoked

            if (this is AReferenceArea)
            {
                clearFloatsContainedInThisReferenceArea();
            }
            int i = 0;
            bool fits = true;
            int cpd = getCumulativeOffsetFromRegionV(stack);
            BlockLevelNode prevChild = null;
            for (; i < m_children.size(); i++)
            {
                BlockLevelNode child;
                child = m_children.getAt(i);
                child.calcTraits();
                BlockLevelNode next_block = child;
                next_block.start_encroachment = 0;
                next_block.invalidateIndentCaches();
                spacing.update(prevChild, next_block, prevChild == null);
                next_block.space_before = spacing.getResolvedSpace();

                stack.getReferenceArea();
                next_block.calcBackgroundTraits();
                LayoutManager.PositionChildBlock(rc, stack, next_block, (cumulative_block_progression_dimension), current_column_number_zerobased);
                Spacing next_spacing = spacing.spawnChild(next_block);

                int childLimit = next_block.getBlockProgressionDimensionLimit();
                bool childDiscardOverflow = next_block.getDiscardOverflow(rc);
                next_block.positionChildBlocks(rc, stack, childLimit, childDiscardOverflow, next_spacing, current_column_number_zerobased);

                /// Allow space-after from unconsumed children to affect the space-after for their parent.
                spacing.absorbSpaceAfterFromLastChild(rc, next_spacing, next_block);

                if (!next_block.getIsAbsolutelyPositioned())
                {
                    // A child of height 20000 with 6000 before and 4000 after advances the running
                    // offset by 30000. The test uses that offset plus the block's own start, so
                    // stopping depends on the page position rather than only on this block.
                    int total = next_block.allocation_block_progression_dimension + next_block.space_before + next_block.space_after;
                    cumulative_block_progression_dimension += total;
                    if (ChildPlacer.getCanStopFormattingBecausePointIsOffRegion(stack, limit, this, cpd + (cumulative_block_progression_dimension)))
                    {
                        fits = false;
                        break;
                    }
                    prevChild = next_block;
                }
            }
            // Runs even after an early stop, so the block's height covers only the children summed
            // up to that point.
            recalculateOwnBlockProgressionDimension(rc);
            return fits;
        }

        public void add(BlockLevelNode child)
        {
            m_children.push_back(child);
        }

        /// <summary>
        /// Content height is the sum of each in-flow child's height and both spaces, e.g. 30000 and
        /// 20000 give 50000. The allocation adds borders and padding, such as 2000 giving 52000,
        /// and is set only for rotations of 0 or 180 degrees. It is read after
        /// setBlockProgressionDimensionIfSpecified, so it uses whatever content height that call
        /// leaves.
        /// </summary>
        override public void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            bool has_images = true;
            /// The bpd of a block container with block level children is the
            /// sum of the individual bpds
            content_block_progression_dimension = 0;
            if (!ExtendedList<BlockLevelNode>.empty(m_children))
            {
                foreach (BlockLevelNode bl in m_children)
                {
                    if (!bl.getIsAbsolutelyPositioned())
                    {
                        content_block_progression_dimension += bl.allocation_block_progression_dimension + bl.space_before + bl.space_after;
                    }
                }
            }
            setBlockProgressionDimensionIfSpecified(false);
            if (has_images)
            {
                /// Only do this for the '0' or '180' degree rotation case?
                if (content_rotation_ccw_degrees == 0 || content_rotation_ccw_degrees == 180)
                    allocation_block_progression_dimension = content_block_progression_dimension + getBordersAndPaddingBlockProgressionDimension();
            }
        }

        virtual public IPDFWriter getWriter()
        {
            return new BlockWithBlockLevelChildrenWriter();
        }

        /// <summary>
        /// Reference areas apply vertical alignment first, then the block moves by any relative
        /// offset, and only after that are children expanded and aligned in turn.
        /// </summary>
        override public void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
        {
            if (this is AReferenceArea)
            {
                VerticalAlignmentHelperForBlockWithBlockLevelChildren alignHelper = rc.getVerticalAlignmentHelper(this);
                if (alignHelper != null)
                {
                    alignHelper.align(this);
                }
            }
            applyAnyRelativePositioning();
            performPostLayoutExpansionAndAlignmentOfChildren(rc);
        }

        protected void performPostLayoutExpansionAndAlignmentOfChildren(FRenderingContext rc)
        {
            foreach (BlockLevelNode child in m_children)
            {
                child.PerformPostLayoutExpansionAndAlignment(rc);
            }
        }

        override public object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            return null;
        }

        /// <summary>
        /// Sealed so every subclass splits down the page through its own enumerator, which yields
        /// the block children.
        /// </summary>
        override protected sealed IEnumerable getChildrenDownPageForSplitting()
        {
            return this;
        }

        override public void getLengthOfLongestLineForTableAutoFormat(MinContent mc)
        {
            if (empty())
            {
                return;
            }

            foreach (BlockLevelNode c in m_children)
            {
                c.getLengthOfLongestLineForTableAutoFormat(mc);
            }
        }

        override public bool getCanContainBlockLevelChildren()
        {
            return true;
        }

        /// <summary>
        /// The last child's space-after is overwritten, not added to, and the height is recomputed
        /// because it sums each child's space-after.
        /// </summary>
        override public void setSpaceAfterOnLastChild(FRenderingContext rc, int requestedSpaceAfter)
        {
            if (empty())
            {
                return;
            }
            ObjectWithAttributes lastChild = m_children.last();
            lastChild.space_after = requestedSpaceAfter;
            recalculateOwnBlockProgressionDimension(rc);
        }

        /// <summary>
        /// A specified width on this element wins and children are not examined. Otherwise each
        /// figure is the largest over the children, with this element's inline borders and padding
        /// added to each child's longest word but not to the other figures.
        /// </summary>
        override public AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            AutoData data = new AutoData();
            if (checkForSpecifiedWidths(data))
            {
                return data;
            }
            foreach (BlockOrInlineLevelNode n in m_children)
            {
                if (n is BlockLevelNode)
                {
                    AutoData childData = n.getCalculateAutoDataImpl(rc, depth);
                    if (childData != null)
                    {
                        int surrounding = getBorderAndPaddingInline();
                        childData.longest_word_mps += surrounding;
                        if (childData != null)
                        {
                            data.all_words_mps = Math.Max(data.all_words_mps, childData.all_words_mps);
                            data.longest_word_mps = Math.Max(data.longest_word_mps, childData.longest_word_mps);
                            data.maximum_width_specified = Math.Max(data.maximum_width_specified, childData.maximum_width_specified);
                            data.minimum_width_specified = Math.Max(data.minimum_width_specified, childData.minimum_width_specified);
                        }
                    }
                }
            }
            return data;
        }

        public ObjectWithAttributes first()
        {
            if (ExtendedList<BlockLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.first();
        }

        public void push_back(BlockLevelNode child)
        {
            m_children.push_back(child);
        }

        /// <summary>
        /// The node is pushed before it is visited and popped afterwards even when the visitor has
        /// finished, so the visitor's stack stays balanced.
        /// </summary>
        override public void accept(IVisitor visitor)
        {
            /// This is an element with block level children, so if there are children,
            /// they will directly be block level formatting objects which need to be
            /// visited.

            visitor.push(this);
            visitor.visit(this);
            if (!visitor.getFinished())
            {
                if (!ExtendedList<BlockLevelNode>.empty(m_children))
                {
                    // Pass the visitor through the accept tree of each child
                    m_children.accept(visitor);
                }
            }
            visitor.pop();
        }

        public int getCountOfChildren()
        {
            return ExtendedList<BlockLevelNode>.size(m_children);
        }

        public ExtendedList<BlockLevelNode> getChildren()
        {
            return m_children;
        }

        public ObjectWithAttributes getFirstChild()
        {
            if (ExtendedList<BlockLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.first();
        }

        public int getCountOfVerticalChildren()
        {
            return ExtendedList<BlockLevelNode>.size(m_children);
        }

        public ObjectWithAttributes getLastChild()
        {
            if (ExtendedList<BlockLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.last();
        }

        public override bool empty()
        {
            return ExtendedList<BlockLevelNode>.empty(m_children);
        }

        /// <summary>
        /// The copied list is reparented to the clone, so code walking up from a cloned child
        /// reaches the clone, not this original.
        /// </summary>
        public override object Clone()
        {
            // We need to clone the Children Array
            BlockWithBlockLevelChildren o = (BlockWithBlockLevelChildren)base.Clone();
            if (m_children != null)
            {
                o.m_children = (ExtendedList<BlockLevelNode>)m_children.Clone();
                FormattingHelper.setParentOfAllChildrenInCollection(o, o.m_children);
            }
            return o;
        }

        /// Removes the first element from the array and returns it
        public object remove_first()
        {
            if (m_children != null && !m_children.empty())
            {
                return m_children.remove_first();
            }
            return null;
        }

        public void remove_last()
        {
            if (m_children != null)
            {
                m_children.remove_last();
            }
        }

        /// Returns an enumerator with the desired type
        public IEnumerator GetEnumerator()
        {
            // Yields an empty enumerator rather than null, so foreach loops over the block work
            // even without a list.
            if (m_children == null)
            {
                return new ExtendedList<object>().GetEnumerator();
            }
            return m_children.GetEnumerator();
        }

        public BlockLevelNode getAt(int index)
        {
            if (m_children == null)
            {
                throw new IndexOutOfRangeException();
            }
            // An index equal to or beyond the count throws IndexOutOfRangeException before the
            // list is touched.
            if (m_children.size() <= index)
            {
                throw new IndexOutOfRangeException();
            }
            return m_children.getAt(index);
        }

        /// This should be true only if the FO is the last child in the collection
        override public bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child)
        {
            // Promotion applies only when the block is fully loaded and the given child is the
            // same object as the current last child.
            return (getCompletelyLoaded() && (m_children != null && child == getLastChild()));
        }
    }
}
