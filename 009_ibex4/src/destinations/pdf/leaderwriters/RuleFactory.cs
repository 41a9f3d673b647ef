/*
 * Converts a leader into one or two horizontal line segments across its allocated width, placed at
 * the leader's start point and drawn in its foreground colour. getWritableGraphics first fills a
 * zero block-progression dimension from the parent. The drawing step then overwrites that
 * dimension with the rule thickness. A thickness of zero or less leaves the segment list empty.
 */
using ibex4.color;
using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.destinations.pdf.leaderwriters;

internal class RuleFactory
{
    /// <summary>
    /// All members are static, so the class is never instantiated.
    /// </summary>
    private RuleFactory ()
    {
    }

    public static FSegmentListWrapper getWritableGraphics (FOLeader word, FRenderingContext rc, bool doubleLine)
    {
        FSegmentListWrapper result = new FSegmentListWrapper (rc);
        if (word == null || rc == null) {
            return result;
        }
        if (0 == word.allocation_block_progression_dimension) {
            ObjectWithAttributes attr = word.getParent ();
            if (attr != null) {
                word.allocation_block_progression_dimension = attr.allocation_block_progression_dimension;
            }

        }
        getWritableGraphics000 (result, word, rc, doubleLine);
        return result;
    }

    private static int getStartIndent (FOLeader word)
    {
        int indentStart = word.GetIndentStart ();
        if (word.traits_rtl) {
            indentStart = word.GetIndentEnd ();
        }
        return indentStart;
    }

    private static int getThickness (FOLeader word)
    {
        // The thickness is read in millipoints and truncated to an integer.
        float thickness = word.@get (Ids.RULE_THICKNESS).getMps (word);
        return (int)thickness;
    }

    private static void applyAlignmentAdjust (FOLeader word, XY start, XY end)
    {
        word.@get (Ids.LEADER_PATTERN).getString (word);
    }

    private static void adjustForLineThickness (FOLeader word, XY start)
    {
        int thickness = getThickness (word);
        int deccalageY = -thickness / 2;
        start.ay = start.ay + deccalageY;
    }

    private static void getWritableGraphics000 (FSegmentListWrapper result, FOLeader word, FRenderingContext rc, bool doubleLine)
    {
        getStartIndent (word);
        int thickness = getThickness (word);
        FOColour colour = word.foreground_color;
        XY start = word.getStart ();
        XY end = new XY ();
        end.ax = start.ax + word.allocation_ipd;
        applyAlignmentAdjust (word, start, end);
        // Both ends share the start's y, so every rule is horizontal.
        end.ay = start.ay;

        if (thickness > 0) {
            word.allocation_block_progression_dimension = thickness;


            if (!doubleLine) {
                Segment sgm = Segment.absolute (rc, start, end, thickness, colour);
                result.Add (sgm);
            } else {
                // A double rule uses two lines, each one third of the thickness. For example,
                // thickness 3000 puts the first line at start y + 1000 and, with a gap of 2000,
                // the second at start y - 1000.
                start.ay = start.ay + thickness / 3;
                end.ay = start.ay;
                Segment sgm = Segment.absolute (rc, start, end, thickness / 3, colour);
                result.Add (sgm);

                int gap = getGap (thickness);
                start.ay = start.ay - gap;
                end.ay = start.ay;
                sgm = Segment.absolute (rc, start, end, thickness / 3, colour);
                result.Add (sgm);

            }
        }


    }

    /// <summary>
    /// Vertical distance between the two lines of a double rule: two thirds of the thickness, but
    /// at least 1000, so thickness 900 gives 1000 rather than 600.
    /// </summary>
    private static int getGap (int thickness)
    {
        int g = thickness * 2 / 3;
        if (g < 1000) {
            g = 1000;
        }
        return g;
    }
}
