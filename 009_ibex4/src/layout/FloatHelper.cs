/*
 * Places side floats inside their reference area and moves areas down to honour clear. placeFloat
 * first sets the reference area's inline dimensions to the inferred float width for the duration
 * of the call. It then positions the float against a copy of the area stack cut back to that area
 * and applies the float's clear. Next it pushes the float below the current block's bottom edge,
 * moves end-side floats to the block's end edge, and shifts or drops the float past side floats
 * already in the area. Last, it registers the float, lays out its children and restores the saved
 * dimensions; intrusion supplies the horizontal overlaps used for the shifts.
 */
using System;
using ibex4.collections;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;
using ibex4.utils;
using ibex4.constants;

namespace ibex4.layout
{
    internal class FloatHelper
    {
        /// <summary>
        /// Measures how far flot reaches into block horizontally, using offsets relative to the
        /// reference area; a negative result means a gap rather than an overlap.
        /// </summary>
        public static int intrusion(FRenderingContext rc, AreaStack stack, FOFloatBase flot, ObjectWithAttributes block)
        {
            int flotOffset = flot.getCumulativeOffsetFromReferenceAreaH(stack);
            int blockOffset = block.getCumulativeOffsetFromReferenceAreaH(stack);
            int retval = 0;
            if (flot.getIsEffectivelyLeft(rc))
            {
                // For a left float this is its end edge minus the block's start, e.g. a float at 0
                // with width 100 and a block at 40 gives 60.
                retval = flotOffset + flot.allocation_ipd - blockOffset;
            }
            else
            {
                // For a right float this is the block's end edge minus the float's start, e.g. a
                // block at 0 with width 300 and a float at 250 gives 50.
                retval = blockOffset + block.allocation_ipd - flotOffset;
            }

            return retval;
        }

        /// <summary>
        /// Moves block below the lowest float on the side named by clear. left is handled like
        /// start and right like end, and null or any value not tested here changes nothing.
        /// </summary>
        public void adjustForClear
            (FRenderingContext rc,
            AreaStack stack,
            ObjectWithAttributes ref_area,
            String clear,
            ObjectWithAttributes block)
        {
            if ("none".Equals(clear))
            {
                return;
            }
            if ("start".Equals(clear))
            {
                placeObjectClearIsStart(rc, stack, ref_area, block);
                return;
            }
            if ("left".Equals(clear))
            {
                placeObjectClearIsStart(rc, stack, ref_area, block);
                return;
            }
            if ("end".Equals(clear))
            {
                placeObjectClearIsEnd(rc, stack, ref_area, block);
                return;
            }
            if ("right".Equals(clear))
            {
                placeObjectClearIsEnd(rc, stack, ref_area, block);
                return;
            }
            if ("inside".Equals(clear))
            {
                placeObjectClearIsInside(rc, stack, ref_area, block);
                return;
            }
            if ("outside".Equals(clear))
            {
                placeObjectClearIsOutside(rc, stack, ref_area, block);
                return;
            }
            // both applies start clearance first and then end clearance, each through its own
            // moveDown call.
            if( "both".Equals(clear))
            {
                placeObjectClearIsStart(rc, stack, ref_area, block);
                placeObjectClearIsEnd(rc, stack, ref_area, block);
            }
        }

        /// <summary>
        /// Pushes block down so its top sits one unit below bottom, adding the same amount to
        /// space_before and to allocation_offset_top_edge. A bottom of zero or less, or a block
        /// already below bottom, is left untouched; e.g. bottom 500 and a block offset of 320 add
        /// 181.
        /// </summary>
        private void moveDown(AreaStack stack, ObjectWithAttributes block, int bottom)
        {
            if (bottom <= 0)
            {
                return;
            }
            AreaStack temp = stack;
            int block_offset = block.getCumulativeOffsetFromReferenceAreaV(temp);

            int extra_await_for_clear = bottom - block_offset;
            // only adjust downwards ie for when values are made negative
            if (extra_await_for_clear > 0)
            {
                block.space_before += (extra_await_for_clear + 1);
                block.allocation_offset_top_edge += (extra_await_for_clear + 1);
            }
        }

        /// <summary>
        /// Each of these four helpers asks the reference area for the bottom of its lowest float on
        /// one side and hands that value to moveDown; the parameter named flot is whatever area is
        /// being cleared.
        /// </summary>
        private void placeObjectClearIsStart
            (FRenderingContext rc,
            AreaStack stack,
            ObjectWithAttributes ref_area,
            ObjectWithAttributes flot)
        {

            int start_bottom = ref_area.getBottomOfLowestFloat(rc, "start");
            moveDown(stack, flot, start_bottom);
        }

        private void placeObjectClearIsEnd
            (FRenderingContext rc,
            AreaStack stack,
            ObjectWithAttributes ref_area,
            ObjectWithAttributes flot)
        {

            int end_bottom = ref_area.getBottomOfLowestFloat(rc, "end");
            moveDown(stack, flot, end_bottom);
        }

        private void placeObjectClearIsInside
            (FRenderingContext rc,
            AreaStack stack,
            ObjectWithAttributes ref_area,
            ObjectWithAttributes flot)
        {

            int inside_bottom = ref_area.getBottomOfLowestFloat(rc, "inside");
            moveDown(stack, flot, inside_bottom);
        }

        private void placeObjectClearIsOutside
            (FRenderingContext rc,
            AreaStack stack,
            ObjectWithAttributes ref_area,
            ObjectWithAttributes flot)
        {

            int outside_bottom = ref_area.getBottomOfLowestFloat(rc, "outside");
            moveDown(stack, flot, outside_bottom);
        }

        /// <summary>
        /// The stack copy is popped until ref_area is on top, so ref_area must be on the stack. The
        /// method changes flot's offsets and spacing and the reference area's float list, and
        /// leaves ref_area's inline dimensions as they were on entry.
        /// </summary>
        public void placeFloat(
            FRenderingContext rc,
            AreaStack stack,
            ObjectWithAttributes ref_area,
            FOBlock block,
            FOFloatBase flot,
            int inferred_float_width,
            int current_column_number_zerobased)
        {

            // Saves both inline dimension properties of ref_area so that ver.rollback at the end
            // can undo the temporary width set below.
            ValueCache2 ver = new ValueCache2(ref_area);
            ver.
                    store("allocation_inline_progression_dimension").
                    store("content_inline_progression_dimension");

            // While the float is positioned and its children laid out, the reference area reports
            // the inferred float width as both its allocation and its content width.
            ref_area.allocation_ipd = inferred_float_width;
            ref_area.content_ipd = inferred_float_width;

            // need to position the flot in its ref area
            AreaStack temp = (AreaStack)(stack.Clone());

            // Pops the copy, not the caller's stack, so the float is positioned relative to
            // ref_area.
            while (temp.peek() != ref_area)
            {
                temp.pop();
            }

            // Clearing space_before lets PositionChildBlock start from zero; moveDown may add to
            // it afterwards.
            flot.space_before = 0;
            LayoutManager.PositionChildBlock(rc, temp, flot, 0, current_column_number_zerobased);

            // need to move the flot down if @clear on the flot dictates
            String clear = flot.@get(Ids.CLEAR).getSpecifiedWithUnits();
            // clear is read from the float itself, so the float drops below earlier floats on the
            // named side.
            adjustForClear(rc, stack, ref_area, clear, flot);

            // We now need to ensure the flot is moved to below
            // the math bottom edge of the block.
            int mathBottomEdge = block.getCumulativeOffsetFromReferenceAreaV(stack) +
                block.cumulative_block_progression_dimension;
            // Keeps the float from starting above the block's bottom edge, e.g. a block top of 200
            // plus 150 gives 350, and a float top of 300 moves down 50.
            int flotTopEdge = flot.getCumulativeOffsetFromReferenceAreaV(stack);

            if (flotTopEdge < mathBottomEdge)
            {
                int diff = mathBottomEdge - flotTopEdge;
                flot.allocation_offset_top_edge += diff;
            }

            // mark floats as being right, if we are in right-hand positioning mode
            bool is_right = false;
            // A float counts as right when it is effectively right, or when it is outside on an
            // odd logical page, or when it is inside on an even one.
            bool isright = flot.getIsEffectivelyRight(rc);
            if (isright)
            {
                is_right = true;
            }
            else
            {
                bool logical_number_even = !rc.getLogicalPageNumberIsOdd();
                if ((!logical_number_even) &&
                        (flot.getIsOutside()))
                {
                    is_right = true;
                }
                else if ((logical_number_even) && (flot.getIsInside()))
                {
                    is_right = true;
                }
            }

            // Right floats are aligned to the block's content width, e.g. a 400 wide block and a
            // 120 wide float give a left offset of 280.
            if (is_right)
            {
                // move the right float to the end edge of the block
                flot.allocation_offset_left_edge = block.content_ipd - flot.allocation_ipd;
            }

            // Now reposition floats, and also other adjacent floats which need to be shifted to the
            // side, next to the properly placed floats
            ExtendedList<object> ref_area_floats = ref_area.getFloatsDescendantFromThisRefArea();
            // With no floats in the reference area, the float keeps the position found above.
            if (!ExtendedList<object>.empty(ref_area_floats))
            {
                // we need to iterate through the list of floats first to see how much extra space
                // we need to allocate to fit in the floats that are on the opposide of the float we are 
                // attempting to position.

                int max_offset = 0;
                int flotHOffset = flot.getCumulativeOffsetFromReferenceAreaH(stack);
                int pgBlockHOffset = block.getCumulativeOffsetFromReferenceAreaH(stack);

                // First pass: max_offset becomes the furthest reach of any opposite-side float
                // into the block, measured from the block's start for left floats and from its end
                // for right floats; e.g. left floats ending 80 and 120 past the block start give
                // 120.
                foreach (FOFloatBase f in ref_area_floats)
                {
                    bool isleft2 = f.getIsEffectivelyLeft(rc);
                    bool isright2 = f.getIsEffectivelyRight(rc);

                    if (isleft2 && is_right)
                    {
                        int displayLHPoint = f.getCumulativeOffsetFromReferenceAreaH(stack) +
                            f.allocation_ipd -
                            pgBlockHOffset;

                        max_offset = Math.Max(max_offset, displayLHPoint);
                    }
                    else if (isright2 && !is_right)
                    {
                        int displayRHPoint = pgBlockHOffset + block.content_ipd - f.getCumulativeOffsetFromReferenceAreaH(stack);
                        max_offset = Math.Max(max_offset, displayRHPoint);
                    }
                }
                // Second pass, over side floats only: each one overlapping flot vertically either
                // shifts flot sideways past it or, with no room, drops flot beneath it, so
                // flotHOffset is read again each time.
                foreach (FOFloatBase f in ref_area_floats)
                {
                    bool isleft2 = f.getIsEffectivelyLeft(rc);
                    bool isright2 = f.getIsEffectivelyRight(rc);

                    if (isleft2 || isright2)
                    {
                        flotHOffset = flot.getCumulativeOffsetFromReferenceAreaH(stack);
                        int fOffset = f.getCumulativeOffsetFromReferenceAreaH(stack);

                        bool notenoughspace = false;

                        // if these two floats overlap vertically, then check to make sure that the new float fits in the space
                        if (f.getOverlapsVertically(stack, flot))
                        {
                            if ((!is_right) && isleft2)
                            {
                                // special case, the (already displayed) floats overlaps with the flot being placed
                                int intrusionWidth = intrusion(rc, stack, f, flot);
                                // Shifts flot right by the intrusion only if the block still has
                                // room for the float, the intrusion and max_offset, e.g. 400 - 120
                                // - 100 - 50 = 130 allows a shift of 100.
                                if ((block.content_ipd - flot.allocation_ipd - intrusionWidth - max_offset) >= 0)
                                {
                                    flot.offsetObject(intrusionWidth, 0);
                                }
                                else
                                {
                                    notenoughspace = true;
                                }
                            }
                            else if ((!is_right) && isright2)
                            {
                                // check that there is enough space to fit the object in
                                if ((flotHOffset + flot.allocation_ipd) > fOffset)
                                {
                                    notenoughspace = true;
                                }
                            }
                            else if (is_right && isleft2)
                            {
                                // check that there is enough space to fit the object in
                                if ((fOffset + f.allocation_ipd) > flotHOffset)
                                {
                                    // A right float starting before the end edge of an overlapping
                                    // left float cannot sit beside it.
                                    notenoughspace = true;
                                }
                            }
                            else if (is_right && isright2)
                            {
                                // special case, the (already displayed) float overlaps with the flot being placed
                                int intrusionWidth = intrusion(rc, stack, f, flot);
                                // Mirrors the left case: the right float moves toward the start by
                                // the intrusion when the same width check passes.
                                if ((block.content_ipd - flot.allocation_ipd - intrusionWidth - max_offset) >= 0)
                                {
                                    flot.offsetObject(-intrusionWidth, 0);
                                }
                                else
                                {
                                    notenoughspace = true;
                                }
                            }

                            if (notenoughspace)
                            {
                                // Drops flot one unit below f, using f's own top offset and block
                                // progression dimension.
                                flot.allocation_offset_top_edge =
                                        f.allocation_offset_top_edge +
                                        f.allocation_block_progression_dimension +
                                        1;
                            }
                        }
                    }
                }
            }
            // Add the new float to the Area Hierarchy (even though it may be centered by the
            // FlowAreaSplit method if it overlaps with flowing text).
            ref_area.addFloatToReferenceArea(flot);
            // Children are laid out on the trimmed stack after the float joins the reference area
            // and before the temporary width is rolled back.
            flot.positionChildBlocks
                    (rc,
                    temp,
                    int.MaxValue,
                    false,
                    new Spacing(false),
                    current_column_number_zerobased);

            ver.rollback();
            flot.setParent(ref_area);
        }
        
    }

}
