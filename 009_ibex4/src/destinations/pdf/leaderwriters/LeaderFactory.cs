/*
 * Turns a leader into a row of repeated single-character text items laid across the leader's
 * allocated width. Subclasses supply the character, the step factor and the bare FPCDATA.
 * getWritableGraphics computes a starting offset from the leader-alignment property and walks
 * positions across the allocation. It calls makeDot for each position that fits, and makeDot
 * copies the leader's line metrics, spacing traits and font onto the new item. Each call returns a
 * new list, which is empty when the leader, context, page or font is missing or the glyph has no
 * width.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf.leaderwriters;

internal abstract class LeaderFactory
{
    /// <summary>
    /// Creates the bare text item for one repeat; makeDot fills in everything else.
    /// </summary>
    public abstract FPCDATA makeDotImpl (FRenderingContext rc, float font_size, FLogicalPage page);
    public abstract char getCharacter (FRenderingContext rc);
    /// <summary>
    /// Step factor applied to the glyph width between repeats; a value within 0.001 of zero means a
    /// step of exactly one glyph width.
    /// </summary>
    public abstract float getSpacing (FRenderingContext rc);


    /// <summary>
    /// Worked example: an allocation from 0 with width 20000, offset 0, glyph width 3000 and factor
    /// 0 places items at 3000, 6000, 9000, 12000 and 15000. The next position, 18000, would end at
    /// 21000, which is past 20000, so the loop stops there.
    /// </summary>
    public ExtendedList<object> getWritableGraphics (AreaStack stack, TransformationStack tstack, FOLeader leader, FRenderingContext rc, FLogicalPage page)
    {
        ExtendedList<object> a = new ExtendedList<object> ();
        if (leader == null || rc == null || page == null) {
            return a;
        }
        int font_handle = leader.Fonts.MainFontHandle;
        ibex4.interfaces.ILogicalFont font = rc.getFont (font_handle);
        if (font == null) {
            return a;
        }
        float font_size = leader.FontSize;
        // A zero font size falls back to 12 so the glyph width can still be measured.
        if (font_size == 0) {
            font_size = 12;
        }
        leader.GetIndentStart ();
        if (leader.traits_rtl) {
            leader.GetIndentEnd ();
        }
        leader.getStart ();
        leader.@get (Ids.LEADER_PATTERN).getString (leader);
        int COMPENSATION = 0;
        // The starting offset depends on leader-alignment. reference-area cancels the leader's
        // horizontal offset from its reference area, page uses 0, and none uses the containing
        // region's left content offset. Any other value keeps 0.
        string reference_orientation = leader.@get (Ids.LEADER_ALIGNMENT).getString (leader);
        if ("reference-area".Equals (reference_orientation)) {
            if (leader._containingReferenceAreaStartEdgeIsSet) {
                COMPENSATION = -leader._amountOfDeferrementAdjustmentX;
            } else {
                COMPENSATION = -leader.getCumulativeOffsetFromReferenceAreaH (stack);
            }

        } else if ("page".Equals (reference_orientation)) {
            COMPENSATION = 0;

        } else if ("none".Equals (reference_orientation)) {
            ObjectWithAttributes containing_region = leader.getContainingRegion ();
            if (containing_region != null) {
                COMPENSATION = containing_region.content_offset_left_edge;
            }

        }


        char character = getCharacter (rc);
        int dot_width = font.getWidthOf (character, 0, font_size);
        // With zero glyph width the position would never advance, so nothing is produced.
        if (dot_width == 0) {
            return a;
        }
        leader.getParent ();

        // The first item starts one glyph width after the offset, not at the offset itself.
        int drawing_position = COMPENSATION + dot_width;//beginning of the first dot.

        float spacing = getSpacing (rc);

        for (;;) {

            // Positions left of the allocation are skipped but the walk continues, so an offset
            // left of the leader still reaches it. The loop ends at the first position whose item
            // would reach the allocation's right edge.
            if (drawing_position >= leader.allocation_offset_left_edge && drawing_position + dot_width < leader.allocation_offset_left_edge + leader.allocation_ipd) {
                FPCDATA dot = makeDot (rc, leader, font_size, page, font_handle, dot_width);
                dot.allocation_offset_left_edge = drawing_position;
                dot.allocation_offset_top_edge = leader.allocation_offset_top_edge;
                a.push_back (dot);
            } else if (drawing_position + dot_width >= leader.allocation_offset_left_edge + leader.allocation_ipd) {
                break;
            }

            if (System.Math.Abs (spacing) < 0.001) {
                drawing_position += dot_width;
            } else {
                // The step is truncated to whole units; for example, width 3000 and factor 1.5
                // advance by 4500.
                drawing_position += (int)(dot_width * spacing);
            }
        }

        return a;
    }

    /// <summary>
    /// Builds one repeat item that inherits the leader's z-order, vertical metrics, space traits,
    /// parent and attributes, so it sits on the leader's line. Its widths are preset to the
    /// measured glyph width before calculateWidth runs with the leader's main font handle.
    /// </summary>
    public virtual FPCDATA makeDot (FRenderingContext rc, FOLeader leader, float font_size, FLogicalPage page, int font_handle, int dot_width)
    {
        BidiTypeResolver bidi_type_resolver = rc.getBidiTypeResolver ();
        FPCDATA dot = makeDotImpl (rc, font_size, page);
        dot.z_index = leader.z_index;
        dot.ascender = leader.ascender;
        dot.baseline_shift = leader.baseline_shift;
        dot.descender = leader.descender;
        dot.half_leading = leader.half_leading;
        dot.inline_precedence_left = leader.inline_precedence_left;
        dot.textarea_precedence_right = leader.textarea_precedence_right;

        dot.inline_raw_space_start = leader.inline_raw_space_start;
        dot.inline_raw_space_end = leader.inline_raw_space_end;
        dot.space_before = leader.space_before;
        dot.inline_retain_space_start = leader.inline_retain_space_start;
        dot.inline_retain_space_end = leader.inline_retain_space_end;

        dot.setParent (leader.getParent ());
        dot.allocation_ipd = dot.content_ipd = dot_width;
        dot.appendAttributesFrom (leader);
        char character = getCharacter (rc);
        dot.appendCharacter (character, bidi_type_resolver.getType (character));
        dot.Fonts = new FWordFontList (rc);
        dot.Fonts.MainFontHandle = font_handle;
        dot.calculateWidth (rc, null);
        return dot;
    }


}
