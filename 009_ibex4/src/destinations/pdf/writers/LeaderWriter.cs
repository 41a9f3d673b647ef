/*
 * Draws a leader in three steps: a background strip as tall as the rule thickness, then the
 * pattern, then borders. The pattern is dots, spaces, a solid or double rule, or dashes, produced
 * by factory classes and always written through WriterFactory in the Normal pass. Background and
 * border drawing read the node's block-progression dimensions. The writer therefore overwrites
 * those dimensions with the thickness and restores the saved values after each use. One start
 * transform, raised by the start position plus half the thickness, frames both the background and
 * the borders.
 */
using ibex4.color;
using ibex4.constants;
using ibex4.destinations.pdf.leaderwriters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.logical;
using System;

namespace ibex4.destinations.pdf.writers
{
    class LeaderWriter : WordWithBorderWriter
    {
        public override void Write(WriterAdapter adapter,
                                        AreaStack stack,
                                        TransformationStack tstack,
                                        Object obj,
                                        bool add_objects,
                                        EPassType pass_type)
        {
            // A null object or adapter, or any object other than a leader, returns before any
            // state is touched.
            if ( obj == null ||
                 adapter == null ||
                 !(obj is FOLeader)
               )
            {
                return;
            }
            FRenderingContext rc = adapter.getRC();

            if (rc == null)
            {
                return;
            }

            FLogicalPage logical_page = rc.GetLogicalPage();

            if (logical_page == null)
            {
                return;
            }

            FOLeader foleader = (FOLeader)obj;

            XY start = foleader.getStart();

            int thickness_to_really_use =
                foleader[Ids.RULE_THICKNESS].getMps(foleader);
            int orig_abpd = foleader.allocation_block_progression_dimension;
            int orig_cblock_progression_dimension = foleader.content_block_progression_dimension;

            // The saved values are overwritten with the thickness so the background is only as
            // tall as the rule. Example: with a thickness of 600 and an original allocation of
            // 12000, the background is 600 high and 12000 is put back afterwards.
            foleader.allocation_block_progression_dimension
                = thickness_to_really_use;
            foleader.content_block_progression_dimension = foleader.allocation_block_progression_dimension;



            FTransform null_transform_fortunately = tstack.peek();
            FTransform start_transform = TransformationHelper.makeTransform( 
                tstack, foleader, 0, -(start.ay + thickness_to_really_use / 2));
            tstack.push(start_transform);
            writeBackgroundOnly(adapter, stack, tstack, foleader, add_objects);
            tstack.pop();



                // The dimensions are restored before the pattern is built, so the factories see
                // the node's original sizes.
                foleader.allocation_block_progression_dimension = orig_abpd;
                foleader.content_block_progression_dimension = orig_cblock_progression_dimension;


            eLeaderStyle style = foleader.getStyle();

            ibex4.utils.FSegmentListWrapper element = null;
            // default shares the solid case, so any style not listed draws a solid rule.
            switch (style)
            {
            case eLeaderStyle.dots:
                    DotFactory dotFactory = new DotFactory();
                    ExtendedList<object> words = dotFactory.getWritableGraphics(stack, tstack,
                                                        foleader, rc, logical_page);

                    // The foreach casts each element of the returned list to FPCDATA.
                    foreach (FPCDATA leaderWord in words)
                    {
                        WriterFactory.Write(
                            adapter, stack, tstack, leaderWord, add_objects, EPassType.Normal);
                    }
                break;

            default:
            case eLeaderStyle.solid:
                // false selects a single rule; the double_line case passes true to the same
                // factory.
                element = RuleFactory.getWritableGraphics(foleader, rc, false);
                    if (element != null)
                    {
                        WriterFactory.Write(
                            adapter, stack, tstack, element, add_objects, EPassType.Normal);
                    }
                break;
            case eLeaderStyle.dashes:
                element = DashFactory.getWritableGraphics(foleader, rc);
                    if (element != null)
                    {
                        WriterFactory.Write(
                            adapter, stack, tstack, element, add_objects, EPassType.Normal);
                    }
                break;
            case eLeaderStyle.double_line:
                element = RuleFactory.getWritableGraphics(foleader, rc, true);
                    if (element != null)
                    {
                        WriterFactory.Write(
                            adapter, stack, tstack, element, add_objects, EPassType.Normal);
                    }
                break;
            case eLeaderStyle.space:
                SpaceFactory spaceFactory = new SpaceFactory();
                ExtendedList<object> spaces = spaceFactory.getWritableGraphics(stack, tstack,
                                                        foleader, rc, logical_page);

                foreach (FPCDATA space in spaces)
                {
                    WriterFactory.Write(
                        adapter, stack, tstack, space, add_objects, EPassType.Normal);
                }
                break;
            }


                // The thickness is applied again so the borders are drawn around the same thin
                // strip as the background.
                foleader.allocation_block_progression_dimension
                    = thickness_to_really_use;
                foleader.content_block_progression_dimension = foleader.allocation_block_progression_dimension;

                tstack.push(start_transform);
                // writeTransformedBorders pushes its own allocation offset on top of
                // start_transform and pops it before returning.
                writeTransformedBorders(adapter, stack, tstack, foleader, add_objects);
                tstack.pop();


            // The final restore leaves the leader's dimensions as they were on entry.
            foleader.allocation_block_progression_dimension = orig_abpd;
            foleader.content_block_progression_dimension = orig_cblock_progression_dimension;

        }

    }
}
