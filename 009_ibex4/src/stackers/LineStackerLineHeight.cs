/*
 * Sizes a line as its content box plus twice the half leading.
 */
using System;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.stackers;

internal class LineStackerLineHeight : AbstractLineStacker
{
    public LineStackerLineHeight(FRenderingContext rc)
        : base(rc)
    {
    }

    public override void stackImpl(FOBlock block, FFOLine line)
    {
        int maxBox = getMaxBox(m_rc, block, line);
        // Content never counts as shorter than the block font size: a box of 9000 under 12pt still
        // counts as 12000.
        int val2 = Math.Max(m_block_font_size, maxBox);
        line.allocation_block_progression_dimension = m_half_leading * 2 + val2;
    }
}
