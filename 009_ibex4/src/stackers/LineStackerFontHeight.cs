using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.constants;
using ibex4.formattingobjects.inline;

namespace ibex4.stackers;

/// <summary>
/// Strategy that sets every line to the block's line height whatever its content, and gives each
/// node the block font's metrics.
/// </summary>
internal class LineStackerFontHeight : AbstractLineStacker
{
    public LineStackerFontHeight(FRenderingContext rc)
        : base(rc)
    {
    }

    public override void stackImpl(FOBlock block, FFOLine line)
    {
        int num1 = 0;
        string str1 = null;
        line.allocation_block_progression_dimension = m_line_height;
        foreach (FInlineLevelNode inlineLevelNode in line)
        {
            inlineLevelNode.ascender = m_block_ascender;
            inlineLevelNode.descender = m_block_descender;
            switch (inlineLevelNode.getHeightSource())
            {
                case HeightSource.Image:
                case HeightSource.InlineContainer:
                    num1 = inlineLevelNode.recalculateBlockProgressionDimension();
                    str1 = inlineLevelNode.get(Ids.ALIGNMENT_BASELINE).getString(inlineLevelNode);
                    // Middle-aligned images and containers are split evenly about the baseline;
                    // all others sit wholly above it.
                    if ("middle".Equals(str1))
                    {
                        inlineLevelNode.ascender = num1 / 2;
                        inlineLevelNode.descender = (-inlineLevelNode.ascender);
                        break;
                    }
                    inlineLevelNode.ascender = num1;
                    inlineLevelNode.descender = 0;
                    break;
                case HeightSource.FontSize:
                    break;
            }
            // Top offset puts the node on the block baseline, one half leading plus ascender from
            // the line top: text by its ascender, an image or container by the ascender set above
            // from its recalculated height (its bottom, or its middle when middle-aligned).
            inlineLevelNode.allocation_offset_top_edge =
                m_half_leading + m_block_ascender - inlineLevelNode.ascender;
        }
    }
}
