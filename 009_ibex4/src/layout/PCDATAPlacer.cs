/*
 * Places character data on lines. When a word is too wide, it splits the word at the room left,
 * preferring soft hyphens, then hard hyphens, then a plain cut. The first part goes onto the
 * current line, and that line is spaced out and closed. The returned remainder carries new inline
 * start and end markers so that it reopens the same inline formatting.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.layout
{
    internal class PCDATAPlacer : TextTransformElementPlacer
    {
        public PCDATAPlacer() : base(Behaviours.pcdata)
        {
        }

        public override bool getWordCanBeSplit()
        {
            return true;
        }

        protected override FInlineLevelNode splitWord(FRenderingContext rc, AreaStack stack, FFOLine currentLine, FInlineLevelNode abs, int room)
        {
            FPCDATA fp = (FPCDATA)abs;
            string hy = fp.get(Ids.HYPHENATE).getSpecifiedWithUnits();
            HyphenCounts hs = HyphenCounts.ZERO;
            if ("true".Equals(hy))
            {
                hs = fp.getHyphenCounts();
            }
            // Trailing inline edges must still fit after the split, so their widths are taken off
            // first. For example, 5000 of room with 1200 of trailing edges leaves 3800 for
            // letters. With no room left, the whole word goes onto the line and null is returned.
            room -= fp.getSumOfTrailingEdges();
            FPCDATA overflow = null;
            if (room > 0)
            {
                if (hs.soft > 0)
                {
                    overflow = fp.shrinkAndReturnOverflow_SoftHyphenate(rc, room, true, hs);
                }
                else if (hs.ascii > 0 || hs.unicode > 0)
                {
                    overflow = fp.shrinkAndReturnOverflow_HardHyphenate(rc, room, true, hs);
                }
                else
                {
                    overflow = fp.shrinkAndReturnOverflow_NoHyphens(rc, room, true);
                }
                if (overflow != null && fp != null)
                {
                    overflow.leading_edges.clear();
                    overflow.trailing_edges.clear();
                    foreach (Edge e in fp.leading_edges)
                    {
                        InlineStartMarker im = new InlineStartMarker(rc, e.inline);
                        im.setProperties(e.inline.getProperties());
                        im.calcBackgroundTraits();
                        overflow.addLeadingEdge(e.inline, im);
                    }
                    foreach (Edge e in fp.trailing_edges)
                    {
                        InlineEndMarker iem = new InlineEndMarker(rc, e.inline);
                        iem.setProperties(e.inline.getProperties());
                        overflow.addTrailingEdge(e.inline, iem).activated = e.activated;
                    }
                }
            }
            currentLine.push_back(fp);
            FOBlock block = stack.getBlockNotWrapper();
            // The line's height is taken out of the block's running total before spacing and added
            // back afterwards, so the total follows any height change that spacing causes.
            block.cumulative_block_progression_dimension = block.cumulative_block_progression_dimension - currentLine.allocation_block_progression_dimension;
            currentLine.SpaceoutAndCheckOverflow(rc, ESituation.Normal);
            block.cumulative_block_progression_dimension = block.cumulative_block_progression_dimension + currentLine.allocation_block_progression_dimension;
            // Clearing the active line makes the next placement start a new line.
            block.setActiveLine(null);
            return overflow;
        }
    }
}
