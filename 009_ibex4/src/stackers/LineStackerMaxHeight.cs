/*
 * Sizes a line from its measured content plus leading, never below the block's line height.
 */
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.stackers;

internal class LineStackerMaxHeight : AbstractLineStacker
{
    public LineStackerMaxHeight(FRenderingContext rc)
        : base(rc)
    {
    }

    public override void stackImpl(FOBlock block, FFOLine line)
    {
        int maxBox = getMaxBox(m_rc, block, line);
        // A zero content box, such as a line whose nodes add nothing to the maxima, takes the line
        // height as is. Otherwise, with half leading 1200 and a 15000 box, 17400 is used when it
        // exceeds the line height.
        if (maxBox == 0)
        {
            line.allocation_block_progression_dimension = m_line_height;
        }
        else
        {
            line.allocation_block_progression_dimension = m_half_leading * 2 + maxBox;
            if (line.allocation_block_progression_dimension < m_line_height)
                line.allocation_block_progression_dimension = m_line_height;

            if (line.allocation_block_progression_dimension < 0)
                line.allocation_block_progression_dimension = m_line_height;
        }
    }
}
