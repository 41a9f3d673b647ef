/*
 * A sub-region whose block-progression size is the sum of the allocated sizes of its span
 * reference areas, stacked one after another.
 */
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.regions
{
    internal class BeforeFloatReferenceArea : SubRegion
	{
        public BeforeFloatReferenceArea(FRenderingContext rc)
            : base(rc)
		{
		}

        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            int size = 0;
            if (!empty())
            {
                foreach (FSpanReferenceArea sra in m_span_reference_areas)
                {
                    size += sra.allocation_block_progression_dimension;
                }
            }
            // Allocation and content sizes are set equal, so a sub-region with no span areas ends
            // with both at zero.
            allocation_block_progression_dimension = content_block_progression_dimension = size;
        }
	}
}
