/*
 * Shared base for placements that stack caption and table. The node's height is borders and
 * padding plus both parts' heights and spacing added together, and the node reports its parts as
 * not side by side.
 */
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.collections;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// Base for caption or table on top of other
    /// </summary>
    internal abstract class FOTableAndCaption_Vertical : FOTableAndCaption
    {
        public FOTableAndCaption_Vertical(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// For example, 2000 of borders and padding, a caption of 12000 with 5000 of spacing and a
        /// table of 40000 with 3000 of spacing give 62000.
        /// </summary>
        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            allocation_block_progression_dimension = getBordersAndPaddingBlockProgressionDimension();

            if (m_caption != null)
            {
                allocation_block_progression_dimension += m_caption.space_before;
                allocation_block_progression_dimension += m_caption.space_after;
                allocation_block_progression_dimension += m_caption.allocation_block_progression_dimension;
            }

            if (m_table != null)
            {
                allocation_block_progression_dimension += m_table.space_before;
                allocation_block_progression_dimension += m_table.space_after;
                allocation_block_progression_dimension += m_table.allocation_block_progression_dimension;
            }

            setBlockProgressionDimensionIfSpecified(false);
        }

        public override bool getHasMoreThanOneBlockHorizontally()
        {
            return false;
        }
    }
}
