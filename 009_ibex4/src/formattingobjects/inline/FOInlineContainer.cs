/*
 * An inline-level node that holds block-level content through a BlockLevelAspect it creates and
 * makes its own child. Its width is left as it is: calculateWidth does nothing and
 * recalculateWidth returns allocation_ipd as stored. Height, auto data and visitor traversal all
 * go through the aspect rather than through m_children. Its first baseline comes from a
 * depth-first search of the aspect's formatted elements for the first line.
 */
using ibex4.constants;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using ibex4.logical;

namespace ibex4.formattingobjects.inline
{
    /// <summary>
    /// A kind of inline that can contain block level children, with a block-progression-dimension component.
    /// </summary>
    internal class FOInlineContainer : InlineLevelNodeWithChildren, AReferenceArea, ibex4.interfaces.IPDFWritable
    {
        /// <summary>
        /// Carries the block-level content; created in the constructor, so any container built
        /// through it has one.
        /// </summary>
        private BlockLevelAspect m_blockLevelAspect;

        public FOInlineContainer(FRenderingContext rc) : base(rc)
        {
            m_blockLevelAspect = new BlockLevelAspect(rc);
            m_blockLevelAspect.setParent(this);
        }

        public override object Clone()
        {
            return base.Clone();
        }

        public override bool getCanContainCharacterData()
        {
            return false;
        }

        public override bool getAllowsText()
        {
            return false;
        }

        public override string getDescriptionForErrorMessages()
        {
            return "inline-container";
        }

        public override bool getCanContainBlockLevelChildren()
        {
            return true;
        }

        public BlockLevelAspect getBlockLevelAspect()
        {
            return m_blockLevelAspect;
        }

        public override int recalculateWidth()
        {
            return allocation_ipd;
        }

        /// <summary>
        /// This is called on it's children before them forming lines.
        /// </summary>
        /// <param name="rc"></param>
        /// <param name="previousOnLine"></param>
        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
        {
            // No width is computed here; recalculateWidth simply returns the existing
            // allocation_ipd.
            return;
        }

        public override void accept(ibex4.interfaces.IVisitor visitor)
        {
            // The visitor sees the block-level aspect between push and pop; m_children are not
            // traversed.
            visitor.push(this);
            m_blockLevelAspect.accept(visitor);
            visitor.pop();
        }

        public ibex4.interfaces.IPDFWriter getWriter()
        {
            return new InlineContainerWriter();
        }

        /// <param name="oldAllocationOffsetStartEdge"></param>
        /// <param name="oldAllocationOffsetBeforeEdge"></param>
        public override void OnRepositioned(int oldAllocationOffsetStartEdge, int oldAllocationOffsetBeforeEdge)
        {
            int dleft = allocation_offset_left_edge - oldAllocationOffsetStartEdge;
            int dtop = allocation_offset_top_edge - oldAllocationOffsetBeforeEdge;
            if (dleft == 0)
            {
                return;
            }
        }

        public override int recalculateBlockProgressionDimension()
        {
            // Recomputes the aspect's own bpd first, then copies its content and allocation
            // heights so the container reports the same values.
            m_blockLevelAspect.recalculateOwnBlockProgressionDimension(m_blockLevelAspect.getRC());
            content_block_progression_dimension = m_blockLevelAspect.content_block_progression_dimension;
            allocation_block_progression_dimension = m_blockLevelAspect.allocation_block_progression_dimension;
            return allocation_block_progression_dimension;
        }

        public override HeightSource getHeightSource()
        {
            return HeightSource.InlineContainer;
        }

        public override bool getHeightPropertyAppliesToThisElement()
        {
            return true;
        }

        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            // Returns null, not empty auto data, when there is no aspect.
            if (m_blockLevelAspect == null)
            {
                return null;
            }
            return m_blockLevelAspect.getCalculateAutoData(rc, depth);
        }

        public int getCountOfVerticalChildren()
        {
            // A null child list counts as zero.
            if (m_children == null)
            {
                return 0;
            }
            return m_children.size();
        }

        private FFOLine findFOLine(ExtendedList<IFormattedLineOrBlock> foel)
        {
            // Depth-first in document order: a line in this list is returned at once, otherwise
            // blocks are searched recursively, so the first line of the first block that has one
            // wins.
            foreach (var k in foel)
            {
                if (k is FFOLine)
                {
                    return (FFOLine)k;
                }
                if (k is FOBlock)
                {
                    var bk = (FOBlock)k;
                    var result = findFOLine(bk.FormattedElements);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        public int getHeightAboveFirstBaseline()
        {
            // Height from the aspect's top to its first baseline: the line's offset below the
            // aspect plus its baseline within the line. For example, aspect at 1000, line at 1300
            // and baseline 800 give 1100; with no line the ascender is used.
            var fol = findFOLine(m_blockLevelAspect.FormattedElements);
            if (fol == null)
            {
                return ascender;
            }
            int owncumulative = m_blockLevelAspect.getCumulativeOffsetFromNFRA_V();
            return (fol.getCumulativeOffsetFromNFRA_V() - owncumulative) + fol.baseline_dominant_relative_to_line;
        }

        private void alignAuto(FOBlock containing_block, FFOLine containing_line)
        {
            var fol = findFOLine(m_blockLevelAspect.FormattedElements);
            if (fol == null)
            {
                return;
            }
            int owncumulative = m_blockLevelAspect.getCumulativeOffsetFromNFRA_V();
            var aac = fol.getCumulativeOffsetFromNFRA_V() - owncumulative;
            allocation_offset_top_edge = containing_line.baseline_dominant_relative_to_line - fol.baseline_dominant_relative_to_line - aac;
        }
    }
}
