/*
 * Each solid edge is drawn in three steps on a new path at the edge's width: set the colour, clip
 * to a quadrilateral from the edge's two outer corners to its two inner corners, then stroke a
 * straight line along the band's centre inside that clip. The outer corners are pushed outward by
 * _effective_clip_offset and by getHorizontalClipOffset or getVerticalClipOffset, which take the
 * edge's width and its neighbour's. The stroke is lengthened by the same offsets so it reaches
 * both ends of the clip. The widths and the clip offset are base-class fields, and Corners gives
 * the outer and inner rectangles.
 */
using ibex4.collections;
using ibex4.color;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.utils.creators
{
    ///
    /// Draws each solid edge as one stroke along the middle of its band, clipped to the edge's
    /// trapezoid (outer edge, inner edge and the two corner diagonals), so that edges of different
    /// widths or colours meet on a mitred diagonal.
    ///
    class BorderCreator_ClippedLines : BorderCreator
    {
        public BorderCreator_ClippedLines(FRenderingContext rc, ObjectWithAttributes source, FSegmentListWrapper block)
            : base(rc, source, block)
        {
        }

        /// <summary>
        /// The clip is pushed out past the outer edge by the widest border alone.
        /// </summary>
        protected override int getClipRegionExpansion()
        {
            return 0;
        }

        protected override void drawTopBorderSolid(FRenderingContext rc, Corners corners, FOColour color, int column_number_to_render)
        {
            // The outer corners move out by the clip offset, along the diagonals towards the
            // inner corners, so the clip keeps the mitre angle.
            int left = getHorizontalClipOffset(_left_width, _top_width);
            int right = getHorizontalClipOffset(_right_width, _top_width);
            // The centre line sits half the width inside the outer edge, so a stroke of the full
            // width fills the band; halving rounds down, so a width of 5 at OuterTop 500 gives
            // 498, and the stroke then spans 495.5 to 500.5.
            int y = corners.OuterTop - (_top_width / 2);
            // closeAndClip must come before the stroke so that the line is confined to the
            // trapezoid; without it the line would run past the mitre diagonals into the
            // neighbouring edges.
            startNewPath(_top_width).SetStrokingColor(rc, color)
                .moveTo(corners.outer_left - left, corners.OuterTop + _effective_clip_offset)
                .lineTo(corners.outer_right + right, corners.OuterTop + _effective_clip_offset)
                .lineTo(corners.inner_right, corners.InnerTop)
                .lineTo(corners.inner_left, corners.InnerTop)
                .closeAndClip()
                .moveTo(corners.outer_left - left, y)
                .lineTo(corners.outer_right + right, y)
                .stroke();
        }

        protected override void drawBottomBorderSolid(FRenderingContext rc, Corners corners, FOColour color, int column_number_to_render)
        {
            int left = getHorizontalClipOffset(_left_width, _bottom_width);
            int right = getHorizontalClipOffset(_right_width, _bottom_width);
            // This mirrors the top edge, with the inward direction reversed, so the centre line
            // lies half the width above outer_bottom.
            int y = corners.outer_bottom + (_bottom_width / 2);
            startNewPath(_bottom_width).SetStrokingColor(rc, color)
                .moveTo(corners.outer_left - left, corners.outer_bottom - _effective_clip_offset)
                .lineTo(corners.outer_right + right, corners.outer_bottom - _effective_clip_offset)
                .lineTo(corners.inner_right, corners.inner_bottom)
                .lineTo(corners.inner_left, corners.inner_bottom)
                .closeAndClip()
                .moveTo(corners.outer_left - left, y)
                .lineTo(corners.outer_right + right, y)
                .stroke();
        }

        protected override void drawLeftBorderSolid(FRenderingContext rc, AreaStack stack, Corners corners, FOColour color)
        {
            // The vertical offsets lengthen both the clip and the stroke past the top and bottom
            // corners, as the horizontal offsets do for the top and bottom edges.
            int top = getVerticalClipOffset(_left_width, _top_width);
            int bottom = getVerticalClipOffset(_left_width, _bottom_width);
            int x = corners.outer_left + (_left_width / 2);
            startNewPath(_left_width).SetStrokingColor(rc, color)
                .moveTo(corners.outer_left - _effective_clip_offset, corners.OuterTop + top)
                .lineTo(corners.inner_left, corners.InnerTop)
                .lineTo(corners.inner_left, corners.inner_bottom)
                .lineTo(corners.outer_left - _effective_clip_offset, corners.outer_bottom - bottom)
                .closeAndClip()
                .moveTo(x, corners.OuterTop + top)
                .lineTo(x, corners.outer_bottom - bottom)
                .stroke();
        }

        protected override void drawRightBorderSolid(FRenderingContext rc, Corners corners, FOColour color)
        {
            int top = getVerticalClipOffset(_right_width, _top_width);
            int bottom = getVerticalClipOffset(_right_width, _bottom_width);
            // The centre line lies half the width inside outer_right; for example, a width of 4 at
            // outer_right 300 gives 298.
            int x = corners.outer_right - (_right_width / 2);
            startNewPath(_right_width).SetStrokingColor(rc, color)
                .moveTo(corners.outer_right + _effective_clip_offset, corners.OuterTop + top)
                .lineTo(corners.inner_right, corners.InnerTop)
                .lineTo(corners.inner_right, corners.inner_bottom)
                .lineTo(corners.outer_right + _effective_clip_offset, corners.outer_bottom - bottom)
                .closeAndClip()
                .moveTo(x, corners.OuterTop + top)
                .lineTo(x, corners.outer_bottom - bottom)
                .stroke();
        }
    }
}
