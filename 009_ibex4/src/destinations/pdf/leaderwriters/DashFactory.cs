/*
 * Builds a dashed leader as a list of horizontal line segments. The public entry point returns an
 * empty FSegmentListWrapper on null input, and copies the parent's block-progression dimension
 * when the leader's is zero. It then hands off to getWritableGraphics000, which lays dashes of
 * fixed length and pitch along the leader's allocated inline width, at the rule thickness and
 * foreground colour. When the thickness is positive, the leader's block-progression dimension is
 * overwritten with that thickness.
 */
using System;
using ibex4.formattingobjects.inline;
using ibex4.renderer;
using ibex4.utils;
using ibex4.logical;
using ibex4.constants;
namespace ibex4.destinations.pdf.leaderwriters
{
    class DashFactory
    {
        /// <summary>
        /// Length of each dash. The loop advances each dash start by DASH_SPACE, so DASH_SPACE is
        /// the pitch from one dash start to the next, and the gap between dashes is 8000 - 4000 =
        /// 4000.
        /// </summary>
        const int DASH_LEN = 4000;
        const int DASH_SPACE = 8000;

        /// <summary>
        /// Private so the class cannot be instantiated; it is used only through its static methods.
        /// </summary>
        private DashFactory()
        {
            return;
        }

        public static FSegmentListWrapper getWritableGraphics(
                                                FOLeader word,
                                                FRenderingContext rc)
        {
            FSegmentListWrapper result = new FSegmentListWrapper(rc);
            // With a null leader or context the caller gets an empty list, and the leader is not
            // touched.
            if (word == null || rc == null)
            {
                return result;
            }
            if (word.allocation_block_progression_dimension == 0)
            {
                // There is no property specifying leader-thickness. However, it seems
                // we should default to the block height in this case (see regression
                // test test_leader_i).  For discussion see comment in LeaderWriter.
                ObjectWithAttributes word_parent = word.getParent();
                if (word_parent != null)
                {
                    word.allocation_block_progression_dimension = word_parent.allocation_block_progression_dimension;
                }
            }

            getWritableGraphics000(result, word, rc);
            return result;
        }
        private static int getStartIndent(FOLeader word)
        {
            int startIndent = word.GetIndentStart();
            // For right-to-left text the end indent is the one that sits at the start edge.
            if (word.traits_rtl)
            {
                startIndent = word.GetIndentEnd();
            }
            return startIndent;
        }
        private static int getThickness(FOLeader word)
        {
            return word.get(Ids.RULE_THICKNESS).getMps(word);
        }
        private static void applyAlignmentAdjust(FOLeader word, XY start, XY end)
        {
            String adjust = word.get(Ids.ALIGNMENT_ADJUST).getString(word);
            return;
        }
        private static void getWritableGraphics000(FSegmentListWrapper result, FOLeader word, FRenderingContext rc)
        {
            int startIndent = getStartIndent(word);
            int thickness = getThickness(word);
            var foreground_color = word.foreground_color;

            XY start_delta1 = word.getStart();
            XY end_delta1 = new XY();

            // The leader ends exactly one allocated inline width after its start.
            end_delta1.ax = start_delta1.ax + word.allocation_ipd;
            applyAlignmentAdjust(word, start_delta1, end_delta1); // does nothing

            end_delta1.ay = start_delta1.ay;

            // A zero or negative rule thickness draws nothing, so the returned list stays empty
            // and the block height is left as set above.
            if (thickness > 0)
            {
                // New XY objects are made here, so the loop's changes to ax go into start and end
                // rather than into start_delta1.
                XY start = new XY(start_delta1);
                XY end = new XY(start_delta1);
                start.ax += DASH_SPACE;
                end.ax = start.ax + DASH_LEN;
                // overwrite the block height because we can only really draw
                // horizontal lines
                word.allocation_block_progression_dimension = thickness;
                // A dash is kept only if its end stays strictly before the leader end. Example:
                // start ax 0 and allocation_ipd 30000 give dashes 8000–12000, 16000–20000 and
                // 24000–28000; the next one, 32000–36000, is dropped.
                while (end.ax < end_delta1.ax)
                {
                    Segment segment = Segment.absolute(rc,
                                                 start,
                                                 end,
                                                 thickness,
                                                 foreground_color);

                    result.Add(segment);
                    start.ax += DASH_SPACE;
                    end.ax = start.ax + DASH_LEN;
                }
            }
        }
    }
}
