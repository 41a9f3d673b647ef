/*
 * Builds the border graphics of a formatting object as paths appended to a segment block, one
 * column of a possibly multi-column cell at a time. CreateBorders works out the box for the column
 * being drawn, with the top edge at y 0 and y going negative downward. It narrows that box for
 * spanned table cells, looks up each side's style and colour, and hands off to DrawBorders. When
 * any corner radius is positive, DrawBorderAsSingleCurve strokes a rounded outline first, and the
 * per-side methods then draw the remaining visible sides by style, sending solid sides to abstract
 * hooks a subclass supplies. The width, offset and clip fields are filled in during CreateBorders
 * and DrawBorders and read by the side methods and the protected clip helpers, so those helpers
 * reflect the most recent DrawBorders call.
 */
using System;

using ibex4.collections;
using ibex4.color;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.curves;

namespace ibex4.utils.creators
{
    ///
    /// Abstract base class for handling border rendering.
    /// 

    abstract class BorderCreator : DecorationCreator
    {
        /// <summary>
        /// Colour given to each follow-on path that CreateNewPathIfWidthChanges opens.
        /// DrawBorderAsSingleCurve sets it to the top colour and nothing here changes it
        /// afterwards, so every segment of the rounded outline is stroked in the top colour.
        /// </summary>
        private FOColour _curve_color;

        /// <summary>
        /// Base clip expansion from the subclass. DrawBorders adds the widest side width to it to
        /// form _effective_clip_offset; for example, an expansion of 2 with a widest side of 8
        /// gives 10.
        /// </summary>
        protected abstract int getClipRegionExpansion();
        /// <summary>
        /// Solid-side hooks, reached only for SOLID style when the side was not already covered by
        /// the rounded outline. Only the left hook receives the area stack, and only the top and
        /// bottom hooks receive the column being rendered.
        /// </summary>
        protected abstract void drawLeftBorderSolid(FRenderingContext rc, AreaStack stack, Corners corners, FOColour color);
        protected abstract void drawRightBorderSolid(FRenderingContext rc, Corners corners, FOColour color);
        protected abstract void drawTopBorderSolid(FRenderingContext rc, Corners corners, FOColour color, int column_number_to_render);
        protected abstract void drawBottomBorderSolid(FRenderingContext rc, Corners corners, FOColour color, int column_number_to_render);

        ///
        /// Constructor for BorderCreator.
        /// 

        public BorderCreator(FRenderingContext rc, ObjectWithAttributes source, FSegmentListWrapper block)
        {
            // Keeps the context and source for later path creation and for the size and radius
            // lookups in CreateBorders.
            _rc = rc;
            _source = source;

            // Border settings are read only when a source is given; otherwise _borders keeps
            // whatever value the field already had.
            if (_source != null)
            {
                _borders = _source.getBorders();
            }

            // Every path this creator starts is appended to this block, in the order the paths are
            // started.
            _border_block = block;
        }

        ///
        /// Starts a new FPointPath with the specified width.
        /// 

        protected FPointPath startNewPath(int width)
        {
            // The path joins the block before anything is drawn into it, so the block order
            // follows path creation, not the order in which paths are stroked or filled.
            var new_path = new FPointPath(_rc);
            _border_block.Add(new_path);
            // The width is applied after the path is added; DrawBorderAsSingleCurve's width-change
            // helper relies on this to start a segment at a given stroke width.
            new_path.SetWidth(width);
            return new_path;
        }

        ///
        /// Starts a new FPointPath with default width.
        /// 

        protected FPointPath StartNewPath()
        {
            // Leaves the width at whatever FPointPath starts with; callers that stroke set a width
            // themselves, as the double, dotted and dashed cases do.
            var new_path = new FPointPath(_rc);
            _border_block.Add(new_path);
            return new_path;
        }

        ///
        /// Creates borders for a specific column with horizontal alignment awareness.
        /// 

        public void CreateBorders(FRenderingContext rc, AreaStack stack, ObjectWithAttributes priority_source,
            int ColumnNumberOfFirstColumnCovered, int ColumnNumberOfLastColumnCovered, int ColumnNumberToRender)
        {
            // For a cell covering columns 2 to 4, rendering column 2 sets only IsFirstColumn,
            // column 4 sets only IsLastColumn, and column 3 sets neither; a single-column cell
            // sets both.
            bool IsFirstColumn = ColumnNumberToRender == ColumnNumberOfFirstColumnCovered;
            bool IsLastColumn = ColumnNumberToRender == ColumnNumberOfLastColumnCovered;

            // Position of the rendered column inside the cell, e.g. rendering column 3 of a cell
            // starting at column 2 gives 1. The style and colour lookups use this index for all
            // four sides, since the right offset is set to the same value.
            _column_offset_within_cell_left = ColumnNumberToRender - ColumnNumberOfFirstColumnCovered;
            _column_offset_within_cell_right = _column_offset_within_cell_left;

            // A false result ends the call before any path is added, so nothing at all is drawn
            // for this column.
            if (!calculateRotatedBorderWidths())
            {
                return;
            }

            // Interior columns of a span lose their left and right borders, so the pieces of one
            // spanned cell meet without a vertical line between them.
            if (!IsFirstColumn)
            {
                _left_width = 0;
            }

            if (!IsLastColumn)
            {
                _right_width = 0;
            }

            // Get border styles for this specific column
            EBorderStyle TopStyle = _borders.getStyleBefore(_column_offset_within_cell_left);
            // Before maps to the top side, After to the bottom, Start to the left and End to the
            // right in the lookups here.
            EBorderStyle BottomStyle = _borders.getStyleAfter(_column_offset_within_cell_left);
            EBorderStyle RightStyle = _borders.getStyleEnd(_column_offset_within_cell_right);
            EBorderStyle LeftStyle = _borders.getStyleStart(_column_offset_within_cell_left);

            // Get colors for this specific column
            FOColour TopColor = _borders.getColorBefore(_column_offset_within_cell_left);
            // Colours follow the same side mapping as the styles just above.
            FOColour BottomColor = _borders.getColorAfter(_column_offset_within_cell_left);
            FOColour RightColor = _borders.getColorEnd(_column_offset_within_cell_right);
            FOColour LeftColor = _borders.getColorStart(_column_offset_within_cell_left);

            // Create corners structure for this specific column
            Corners corners = new Corners();

            // For table cells spanning multiple columns, offset the borders to align with the appropriate column
            int border_offset_left = 0;
            int border_offset_right = 0;

            // Offsets are computed only for a table cell with a colspan above 1 whose table
            // supplies column widths; in every other case both offsets stay 0 and the box is the
            // whole allocation.
            if (_source is FOTableCell)
            {
                // The cast cannot fail here because the type test has just passed.
                FOTableCell table_cell = (FOTableCell)_source;
                if (table_cell.getColspan() > 1)
                {
                    // This is a multi-column cell (e.g., spanning 2+ columns)
                    // Calculate the cumulative width up to this specific column in the span
                    FOTable containing_table = table_cell.getContainingTable();
                    if (containing_table != null)
                    {
                        // Both offset sums come from this one width array, indexed by absolute
                        // column number.
                        int[] col_widths = containing_table.getColWidths();
                        if (col_widths != null)
                        {
                            // Offset the left edge by the widths of the spanned columns
                            // that come before the column being rendered
                            for (int col = ColumnNumberOfFirstColumnCovered; col < ColumnNumberToRender; col++)
                            {
                                // Column numbers outside the width array are skipped, so they add
                                // nothing to the offset.
                                if (col >= 0 && col < col_widths.Length)
                                {
                                    // Example: a cell covering columns 2 to 4 with widths 100, 150
                                    // and 200 at those indices, rendering column 3, gives a left
                                    // offset of 100.
                                    border_offset_left += col_widths[col];
                                }
                            }

                            // Similarly, for the right edge, offset by summing widths to the right
                            // of this column that are still part of the spanned cell
                            for (int col = ColumnNumberToRender + 1; col <= ColumnNumberOfLastColumnCovered; col++)
                            {
                                if (col >= 0 && col < col_widths.Length)
                                {
                                    // Continuing the example, only column 4 lies to the right
                                    // within the span, so the right offset is 200.
                                    border_offset_right += col_widths[col];
                                }
                            }
                        }
                    }
                }
            }

            // The box starts at the left offset; with the example above and an allocation width of
            // 450, the left edge is 100.
            corners.outer_left = border_offset_left;
            corners.OuterTop = 0;
            // In the same example, the right edge is 450 - 200 = 250, so the rendered piece is 150
            // wide, the width of column 3.
            corners.outer_right = _source.allocation_ipd - border_offset_right;
            // The bottom edge is negative: a block-progression dimension of 300 puts outer_bottom
            // at -300.
            corners.outer_bottom = corners.OuterTop - _source.allocation_block_progression_dimension;

            // The inner box is inset by each side's width; with a top width of 5 and a bottom
            // width of 5, InnerTop is -5 and inner_bottom is -295. Sides zeroed above keep their
            // inner edge equal to the outer edge.
            corners.inner_left = corners.outer_left + _left_width;
            corners.inner_right = corners.outer_right - _right_width;
            corners.InnerTop = corners.OuterTop - _top_width;
            corners.inner_bottom = corners.outer_bottom + _bottom_width;

            if (_source != null)
            {
                // Only apply corner rounding on the appropriate edge columns
                if (IsFirstColumn)
                {
                    // Left radii are read only for the first column and right radii only for the
                    // last, so interior columns keep the radius values a new Corners holds.
                    corners.radius_top_left = _source.get(Ids.IBEX_RADIUS_TOP_LEFT).getMps(_source);
                    corners.radius_bottom_left = _source.get(Ids.IBEX_RADIUS_BOTTOM_LEFT).getMps(_source);

                }
                if (IsLastColumn)
                {
                    corners.radius_top_right = _source.get(Ids.IBEX_RADIUS_TOP_RIGHT).getMps(_source);
                    corners.radius_bottom_right = _source.get(Ids.IBEX_RADIUS_BOTTOM_RIGHT).getMps(_source);
                }
            }

            // The column number is passed through so the solid top and bottom hooks know which
            // column of the span they draw.
            DrawBorders(rc, stack, corners, TopStyle, BottomStyle, RightStyle, LeftStyle,
                TopColor, BottomColor, RightColor, LeftColor, ColumnNumberToRender);
        }

        ///
        /// Draws all four borders (top, bottom, right, left).
        /// 

        private void DrawBorders(FRenderingContext rc, AreaStack stack, Corners corners,
            EBorderStyle TopStyle, EBorderStyle BottomStyle,
            EBorderStyle RightStyle, EBorderStyle LeftStyle,
            FOColour TopColor, FOColour BottomColor,
            FOColour RightColor, FOColour LeftColor, int ColumnNumberToRender)
        {
            // if we have rounded corners then we will draw them separately
            bool is_curved = (corners.radius_bottom_left > 0)
                || (corners.radius_bottom_right > 0)
                || (corners.radius_top_left > 0)
                || (corners.radius_top_right > 0);
            if (is_curved)
            {
                // The rounded outline is built first, so its paths come before the side paths in
                // the block.
                DrawBorderAsSingleCurve(rc, corners, TopStyle, BottomStyle, RightStyle, LeftStyle,
                    TopColor, BottomColor, RightColor, LeftColor);
            }

            // The widest of the four sides is computed after the outline is drawn, so the outline
            // does not depend on it. It is set before any side method runs, so the solid hooks and
            // clip helpers see the current value.
            _max_width = Math.Max(_right_width, _left_width);
            _max_width = Math.Max(_max_width, _top_width);
            _max_width = Math.Max(_max_width, _bottom_width);
            // border width expansion for beziers is max width+base expansion since it will encompass the border
            _effective_clip_offset = getClipRegionExpansion() + _max_width;

            // Draw Left border
            if (_left_width > 0)
            {
                // for radial borders we don't need to draw the solid vertical borders
                if (!(is_curved && (EBorderStyle.SOLID == LeftStyle)))
                {
                    // A SOLID left side on a rounded box is skipped because the outline has
                    // already stroked it. A non-solid left side on a rounded box is drawn both by
                    // the outline and here.
                    drawLeftBorder(rc, stack, corners, TopStyle, BottomStyle, RightStyle, LeftStyle,
                        TopColor, BottomColor, RightColor, LeftColor);
                }
            }

            // Draw Right border
            if (_right_width > 0)
            {
                // for radial borders we don't need to draw the solid vertical borders
                if (!(is_curved && (EBorderStyle.SOLID == RightStyle)))
                {
                    // The same rule applies on the right: it is skipped only when the box is
                    // rounded and the style is SOLID.
                    drawRightBorder(rc, corners, TopStyle, BottomStyle, RightStyle, LeftStyle,
                        TopColor, BottomColor, RightColor, LeftColor);
                }
            }

            // Draw top border
            if (_top_width > 0)
            {
                // for radial borders we don't need to draw the solid horizontal borders
                if (!(is_curved && (EBorderStyle.SOLID == TopStyle)))
                {
                    // For the top, the skip rule is the same as for the sides, and the column
                    // number travels on to the solid hook.
                    drawTopBorder(rc, corners, TopStyle, BottomStyle, RightStyle, LeftStyle,
                        TopColor, BottomColor, RightColor, LeftColor, ColumnNumberToRender);
                }
            }

            // Draw bottom border
            if (_bottom_width > 0)
            {
                // for radial borders we don't need to draw the solid horizontal borders
                if (!(is_curved && (EBorderStyle.SOLID == BottomStyle)))
                {
                    // The bottom is drawn last, so its paths are the final entries this call adds
                    // to the block.
                    drawBottomBorder(rc, corners, TopStyle, BottomStyle, RightStyle, LeftStyle,
                        TopColor, BottomColor, RightColor, LeftColor, ColumnNumberToRender);
                }
            }
        }

        ///
        /// Draws the top border cell
        /// 

        private void drawTopBorder(FRenderingContext rc, Corners corners, EBorderStyle top_style, EBorderStyle bottom_style,
            EBorderStyle right_style, EBorderStyle left_style, FOColour top_color, FOColour bottom_color, FOColour right_color,
            FOColour left_color, int column_number_to_render)
        {
            FPointPath curve = null;

            int curve_width = 0;
            // These are the ends of the inner edge of the top band, used as the lower corners of
            // the bevel polygons.
            XY inner_end = new XY(corners.inner_right, corners.InnerTop);
            XY inner_start = new XY(corners.inner_left, corners.InnerTop);
            // Both shades default to the plain colour; only the four bevel styles below change
            // them.
            FOColour top_colour_1 = top_color;
            FOColour top_colour_2 = top_color;

            // Top shading treats the top as lit: OUTSET is lighter, INSET is darker, GROOVE is
            // darker outside and lighter inside, and RIDGE is the reverse.
            switch (top_style)
            {
                //Outset/Inset/Groove/Ridge Top Border
                case EBorderStyle.OUTSET:
                    top_colour_2 = top_colour_1 = top_color.lighter();
                    break;
                case EBorderStyle.INSET:
                    top_colour_2 = top_colour_1 = top_color.darker();
                    break;
                case EBorderStyle.GROOVE:
                    top_colour_1 = top_color.darker();
                    top_colour_2 = top_color.lighter();
                    break;
                case EBorderStyle.RIDGE:
                    top_colour_1 = top_color.lighter();
                    top_colour_2 = top_color.darker();
                    break;
            }

            switch (top_style)
            {

                // Any style not listed in this switch draws nothing and leaves no path in the
                // block.
                default:
                    return;

                //Bezel Border
                case EBorderStyle.INSET:
                case EBorderStyle.GROOVE:
                case EBorderStyle.OUTSET:
                case EBorderStyle.RIDGE:
                    // Fills the whole top band as a trapezoid, running from the two outer top
                    // corners to the two inner corners, so the mitred ends meet the side bands
                    // diagonally.
                    curve = StartNewPath();
                    curve.setFillColor(top_colour_1)
                        .moveTo(corners.outer_left, corners.OuterTop)
                        .lineTo(corners.outer_right, corners.OuterTop)
                        .lineTo(inner_end)
                        .lineTo(inner_start)
                        .closeSubPath().fill();

                    if ((top_style == EBorderStyle.RIDGE) || (top_style == EBorderStyle.GROOVE))
                    {
                        // For RIDGE and GROOVE, a second fill over the inner half of the band
                        // gives the two-tone look.
                        curve = StartNewPath();
                        curve.setFillColor(top_colour_2);

                        var mid_start = new XY();
                        // Each midpoint lies halfway across both adjoining bands; for example, a
                        // left width of 6 and a top width of 10 give (outer_left + 3, -5). Odd
                        // widths round down through integer division.
                        mid_start.ax = corners.outer_left + (_left_width / 2);
                        mid_start.ay = corners.OuterTop - (_top_width / 2);

                        var mid_end = new XY();
                        mid_end.ax = corners.outer_right - (_right_width / 2);
                        mid_end.ay = corners.OuterTop - (_top_width / 2);

                        curve.moveTo(mid_start)
                            .lineTo(mid_end)
                            .lineTo(corners.inner_right, corners.InnerTop)
                            .lineTo(corners.inner_left, corners.InnerTop)
                            .closeSubPath().fill();
                    }
                    break;

                //Double Top Border
                case EBorderStyle.DOUBLE:

                    // Each of the two lines is a fixed share of the band width, truncated to an
                    // integer; for example, a width of 9 with a proportion of 0.3 gives 2.
                    curve_width = (int)(_top_width * rc.Settings.DoubleBorderProportion);
                    // The outer line runs the full outer width at half a line width below the top
                    // edge. The inner line sits half a line width above InnerTop and extends one
                    // line width past each inner corner. Both lines share one path and are stroked
                    // separately.
                    StartNewPath().SetStrokingColor(rc, top_color).SetWidth(curve_width)
                        .moveTo(corners.outer_left, corners.OuterTop - (curve_width / 2))
                        .lineTo(corners.outer_right, corners.OuterTop - (curve_width / 2)).stroke()

                        .moveTo(corners.inner_left - curve_width, corners.InnerTop + (curve_width / 2))
                        .lineTo(corners.inner_right + curve_width, corners.InnerTop + (curve_width / 2)).stroke();
                    break;

                //Dotted and Dashed Top border

                case EBorderStyle.DOTTED:
                case EBorderStyle.DASHED:

                    // Dotted and dashed differ only in the pattern set on the path; the geometry
                    // and stroke below are shared.
                    if (EBorderStyle.DASHED == top_style)
                    {
                        curve = StartNewPath();
                        curve.setDashed();
                    }
                    else
                    {
                        curve = StartNewPath();
                        curve.setDotted();
                    }

                    var linestart = new XY();
                    linestart.ax = corners.outer_left;
                    // The stroke runs along the centre of the band, so a stroke of the full band
                    // width exactly covers it; a width of 10 puts the line at y -5.
                    linestart.ay = corners.OuterTop - (_top_width / 2);

                    var lineEnd = new XY();
                    // The end x equals outer_right whenever outer_right is not less than
                    // outer_left.
                    lineEnd.ax = linestart.ax + Math.Abs(corners.outer_right - corners.outer_left);
                    lineEnd.ay = linestart.ay;

                    curve.moveTo(linestart).lineTo(lineEnd).SetStrokingColor(rc, top_color).SetWidth(_top_width).stroke();
                    break;

                //Solid Top Border
                case EBorderStyle.SOLID:
                    // Solid rendering is left to the subclass, which receives the computed corners
                    // and the column being drawn.
                    drawTopBorderSolid(rc, corners, top_color, column_number_to_render);
                    break;

                // These styles are listed so that they end the switch without drawing, the same
                // result as the default branch.
                case EBorderStyle.None:
                case EBorderStyle.Hidden:
                    break;
            }
        }

        ///
        /// Draws the bottom border cell
        /// 

        private void drawBottomBorder(FRenderingContext rc, Corners corners, EBorderStyle top_style, EBorderStyle bottom_style,
            EBorderStyle right_style, EBorderStyle left_style, FOColour top_color, FOColour bottom_color, FOColour right_color,
            FOColour left_color, int column_number_to_render)
        {
            FPointPath curve = null;

            int curve_width = 0;
            // These are the ends of the inner edge of the bottom band.
            XY inner_end = new XY(corners.inner_right, corners.inner_bottom);
            XY inner_start = new XY(corners.inner_left, corners.inner_bottom);
            FOColour bottom_colour_1 = bottom_color;
            FOColour bottom_colour_2 = bottom_color;

            // Bottom shading mirrors the top: OUTSET is darker, INSET is lighter, GROOVE is
            // lighter outside and darker inside, and RIDGE is the reverse.
            switch (bottom_style)
            {
                //Outset/Inset/Groove/Ridge Bottom Border
                case EBorderStyle.OUTSET:
                    bottom_colour_2 = bottom_colour_1 = bottom_color.darker();
                    break;
                case EBorderStyle.INSET:
                    bottom_colour_2 = bottom_colour_1 = bottom_color.lighter();
                    break;
                case EBorderStyle.GROOVE:
                    bottom_colour_2 = bottom_color.darker();
                    bottom_colour_1 = bottom_color.lighter();
                    break;
                case EBorderStyle.RIDGE:
                    bottom_colour_2 = bottom_color.lighter();
                    bottom_colour_1 = bottom_color.darker();
                    break;
            }

            switch (bottom_style)
            {
                default:
                    return;

                //Bezel Border
                case EBorderStyle.INSET:
                case EBorderStyle.GROOVE:
                case EBorderStyle.OUTSET:
                case EBorderStyle.RIDGE:

                    // Fills the bottom band as a trapezoid from the outer bottom corners up to the
                    // inner ones.
                    curve = StartNewPath();
                    curve.setFillColor(bottom_colour_1)
                        .moveTo(corners.outer_left, corners.outer_bottom)
                        .lineTo(corners.outer_right, corners.outer_bottom)
                        .lineTo(inner_end)
                        .lineTo(inner_start)
                        .closeSubPath().fill();

                    // The second fill covers the half of the band nearest the content, from the
                    // band's centre line up to inner_bottom.
                    if ((bottom_style == EBorderStyle.RIDGE) || (bottom_style == EBorderStyle.GROOVE))
                    {
                        curve = StartNewPath();
                        curve.setFillColor(bottom_colour_2);

                        var mid_start = new XY();
                        mid_start.ax = corners.outer_left + (_left_width / 2);
                        // The centre line sits half the bottom width above the outer edge:
                        // outer_bottom -300 with a width of 10 gives -295.
                        mid_start.ay = corners.outer_bottom + (_bottom_width / 2);

                        var mid_end = new XY();
                        mid_end.ax = corners.outer_right - (_right_width / 2);
                        mid_end.ay = corners.outer_bottom + (_bottom_width / 2);

                        curve.moveTo(mid_start)
                            .lineTo(mid_end)
                            .lineTo(corners.inner_right, corners.inner_bottom)
                            .lineTo(corners.inner_left, corners.inner_bottom)
                            .closeSubPath().fill();
                    }
                    break;

                //Double Bottom Border
                case EBorderStyle.DOUBLE:

                    // The proportion and truncation work as in the top case.
                    curve_width = (int)(_bottom_width * rc.Settings.DoubleBorderProportion);
                    // The outer line sits just above outer_bottom and the inner one just below
                    // inner_bottom, and the inner line again reaches one line width past each
                    // inner corner.
                    StartNewPath().SetStrokingColor(rc, bottom_color).SetWidth(curve_width)
                        .moveTo(corners.outer_left, corners.outer_bottom + (curve_width / 2))
                        .lineTo(corners.outer_right, corners.outer_bottom + (curve_width / 2)).stroke()

                        .moveTo(corners.inner_left - curve_width, corners.inner_bottom - (curve_width / 2))
                        .lineTo(corners.inner_right + curve_width, corners.inner_bottom - (curve_width / 2)).stroke();
                    break;

                //Dotted and Dashed Bottom border

                case EBorderStyle.DOTTED:
                case EBorderStyle.DASHED:

                    if (EBorderStyle.DASHED == bottom_style)
                    {
                        curve = StartNewPath();
                        curve.setDashed();
                    }
                    else
                    {
                        curve = StartNewPath();
                        curve.setDotted();
                    }

                    var linestart = new XY();
                    linestart.ax = corners.outer_left;
                    // The stroke is centred in the bottom band, so a stroke of the full band width
                    // fills it.
                    linestart.ay = corners.outer_bottom + (_bottom_width / 2);

                    var lineEnd = new XY();
                    lineEnd.ax = linestart.ax + Math.Abs(corners.outer_right - corners.outer_left);
                    lineEnd.ay = linestart.ay;

                    curve.moveTo(linestart).lineTo(lineEnd).SetStrokingColor(rc, bottom_color).SetWidth(_bottom_width).stroke();
                    break;

                //Solid Bottom Border
                case EBorderStyle.SOLID:
                    // The column number is passed to the solid hook, as for the top side.
                    drawBottomBorderSolid(rc, corners, bottom_color, column_number_to_render);
                    break;

                case EBorderStyle.None:
                case EBorderStyle.Hidden:
                    break;
            }
        }

        ///
        /// Draws the right border cell
        /// 

        private void drawRightBorder(FRenderingContext rc, Corners corners, EBorderStyle top_style, EBorderStyle bottom_style,
            EBorderStyle right_style, EBorderStyle left_style, FOColour top_color, FOColour bottom_color,
            FOColour right_color, FOColour left_color)
        {
            FPointPath curve = null;

            int curve_width = 0;
            // The two inner corners on the right edge, top then bottom, bound the bevel polygon on
            // the content side.
            XY inner_end = new XY(corners.inner_right, corners.InnerTop);
            XY inner_start = new XY(corners.inner_right, corners.inner_bottom);
            FOColour right_colour_1 = right_color;
            FOColour right_colour_2 = right_color;

            // Right shading matches the bottom, so the right and bottom sides darken together for
            // OUTSET.
            switch (right_style)
            {
                //Outset/Inset/Groove/Ridge Right Border
                case EBorderStyle.OUTSET:
                    right_colour_2 = right_colour_1 = right_color.darker();
                    break;
                case EBorderStyle.INSET:
                    right_colour_2 = right_colour_1 = right_color.lighter();
                    break;
                case EBorderStyle.GROOVE:
                    right_colour_2 = right_color.darker();
                    right_colour_1 = right_color.lighter();
                    break;
                case EBorderStyle.RIDGE:
                    right_colour_2 = right_color.lighter();
                    right_colour_1 = right_color.darker();
                    break;
            }

            switch (right_style)
            {
                default:
                    return;

                //Bezel Border
                case EBorderStyle.INSET:
                case EBorderStyle.GROOVE:
                case EBorderStyle.OUTSET:
                case EBorderStyle.RIDGE:

                    // The polygon goes from the inner top corner out to the outer right corners
                    // and back to the inner bottom corner, covering the full right band.
                    curve = StartNewPath();
                    curve.setFillColor(right_colour_1)
                        .moveTo(inner_end)
                        .lineTo(corners.outer_right, corners.OuterTop)
                        .lineTo(corners.outer_right, corners.outer_bottom)
                        .lineTo(inner_start)
                        .closeSubPath().fill();

                    // The inner half of a RIDGE or GROOVE right band is filled from the inner edge
                    // out to the band's centre column.
                    if ((right_style == EBorderStyle.RIDGE) || (right_style == EBorderStyle.GROOVE))
                    {
                        curve = StartNewPath();

                        var mid_start = new XY();
                        // The centre x is half the right width inside the outer edge, and its top
                        // and bottom y values are the centre lines of the top and bottom bands.
                        mid_start.ax = corners.outer_right - (_right_width / 2);
                        mid_start.ay = corners.OuterTop - (_top_width / 2);

                        var mid_end = new XY();
                        mid_end.ax = corners.outer_right - (_right_width / 2);
                        mid_end.ay = corners.outer_bottom + (_bottom_width / 2);

                        curve.setFillColor(right_colour_2)
                            .moveTo(corners.inner_right, corners.InnerTop)
                            .lineTo(mid_start.ax, mid_start.ay)
                            .lineTo(mid_end)
                            .lineTo(corners.inner_right, corners.inner_bottom)
                            .closeSubPath().fill();
                    }
                    break;

                //Double Right Border
                case EBorderStyle.DOUBLE:

                    // The inner line spans only the inner height, while the outer line spans the
                    // full outer height; the proportion and truncation are the same as for the
                    // top.
                    curve_width = (int)(_right_width * rc.Settings.DoubleBorderProportion);
                    StartNewPath().SetStrokingColor(rc, right_color).SetWidth(curve_width)
                        .moveTo(corners.inner_right + (curve_width / 2), corners.InnerTop)
                        .lineTo(corners.inner_right + (curve_width / 2), corners.inner_bottom).stroke()

                        .moveTo(corners.outer_right - (curve_width / 2), corners.OuterTop)
                        .lineTo(corners.outer_right - (curve_width / 2), corners.outer_bottom).stroke();
                    break;

                //Dotted and Dashed Right border

                case EBorderStyle.DOTTED:
                case EBorderStyle.DASHED:

                    // The path is started before the pattern is chosen, so exactly one path is
                    // added for either style.
                    curve = StartNewPath();
                    if (EBorderStyle.DASHED == right_style)
                    {
                        curve.setDashed();
                    }
                    else
                    {
                        curve.setDotted();
                    }

                    var lineStart = new XY();
                    // The line runs down the centre of the right band over the full outer height.
                    lineStart.ax = corners.outer_right - (_right_width / 2);
                    lineStart.ay = corners.OuterTop;

                    var lineEnd = new XY();
                    lineEnd.ax = lineStart.ax;
                    lineEnd.ay = corners.outer_bottom;

                    curve.moveTo(lineStart)
                        .lineTo(lineEnd)
                        .SetStrokingColor(rc, right_color)
                        .SetWidth(_right_width)
                        .stroke();
                    break;

                //Solid Right Border
                case EBorderStyle.SOLID:
                    // The solid right hook receives no column number and no area stack.
                    drawRightBorderSolid(rc, corners, right_color);
                    break;

                case EBorderStyle.None:
                case EBorderStyle.Hidden:
                    break;
            }
        }

        ///
        /// Draws the left border cell
        /// 

        private void drawLeftBorder(FRenderingContext rc, AreaStack stack, Corners corners, EBorderStyle top_style, EBorderStyle bottom_style,
            EBorderStyle right_style, EBorderStyle left_style, FOColour top_color, FOColour bottom_color, FOColour right_color, FOColour left_color)
        {
            FPointPath curve = null;

            int curve_width = 0;
            // The two inner corners on the left edge, top then bottom, bound the bevel polygon.
            XY inner_end = new XY(corners.inner_left, corners.InnerTop);
            XY inner_start = new XY(corners.inner_left, corners.inner_bottom);
            FOColour left_colour_1 = left_color;
            FOColour left_colour_2 = left_color;

            // Left shading matches the top, so the top and left sides appear lit together.
            switch (left_style)
            {
                //Outset/Inset/Groove/Ridge Left Border
                case EBorderStyle.OUTSET:
                    left_colour_2 = left_colour_1 = left_color.lighter();
                    break;
                case EBorderStyle.INSET:
                    left_colour_2 = left_colour_1 = left_color.darker();
                    break;
                case EBorderStyle.GROOVE:
                    left_colour_2 = left_color.lighter();
                    left_colour_1 = left_color.darker();
                    break;
                case EBorderStyle.RIDGE:
                    left_colour_2 = left_color.darker();
                    left_colour_1 = left_color.lighter();
                    break;
            }

            switch (left_style)
            {
                default:
                    return;

                //Bezel Border
                case EBorderStyle.INSET:
                case EBorderStyle.GROOVE:
                case EBorderStyle.OUTSET:
                case EBorderStyle.RIDGE:

                    // The polygon goes from the inner top corner out to the outer left corners and
                    // back to the inner bottom corner.
                    curve = StartNewPath();
                    curve.setFillColor(left_colour_1)
                        .moveTo(inner_end)
                        .lineTo(corners.outer_left, corners.OuterTop)
                        .lineTo(corners.outer_left, corners.outer_bottom)
                        .lineTo(inner_start)
                        .closeSubPath().fill();

                    // The inner half of the band is filled from inner_left out to the band's
                    // centre column.
                    if ((left_style == EBorderStyle.RIDGE) || (left_style == EBorderStyle.GROOVE))
                    {
                        curve = StartNewPath();
                        curve.setFillColor(left_colour_2);

                        var mid_start = new XY();
                        // The centre x is half the left width inside the outer edge; a width of 6
                        // gives outer_left + 3.
                        mid_start.ax = corners.outer_left + (_left_width / 2);
                        mid_start.ay = corners.OuterTop - (_top_width / 2);

                        var mid_end = new XY();
                        mid_end.ax = corners.outer_left + (_left_width / 2);
                        mid_end.ay = corners.outer_bottom + (_bottom_width / 2);

                        curve.moveTo(corners.inner_left, corners.InnerTop)
                            .lineTo(mid_start.ax, mid_start.ay)
                            .lineTo(mid_end)
                            .lineTo(corners.inner_left, corners.inner_bottom)
                            .closeSubPath().fill();
                    }
                    break;

                //Double Left Border
                case EBorderStyle.DOUBLE:

                    // The inner line sits half a line width left of inner_left over the inner
                    // height, and the outer line sits half a line width right of outer_left over
                    // the full height.
                    curve_width = (int)(_left_width * rc.Settings.DoubleBorderProportion);
                    StartNewPath().SetStrokingColor(rc, left_color).SetWidth(curve_width)
                        .moveTo(corners.inner_left - (curve_width / 2), corners.InnerTop)
                        .lineTo(corners.inner_left - (curve_width / 2), corners.inner_bottom).stroke()

                        .moveTo(corners.outer_left + (curve_width / 2), corners.OuterTop)
                        .lineTo(corners.outer_left + (curve_width / 2), corners.outer_bottom).stroke();
                    break;

                //Dotted and Dashed Left border

                case EBorderStyle.DOTTED:
                case EBorderStyle.DASHED:

                    // A single path is started and then given the dash or dot pattern.
                    curve = StartNewPath();
                    if (EBorderStyle.DASHED == left_style)
                    {
                        curve.setDashed();
                    }
                    else
                    {
                        curve.setDotted();
                    }

                    var lineStart = new XY();
                    // The line runs down the centre of the left band over the full outer height,
                    // stroked at the full left width.
                    lineStart.ax = corners.outer_left + (_left_width / 2);
                    lineStart.ay = corners.OuterTop;

                    var lineEnd = new XY();
                    lineEnd.ax = lineStart.ax;
                    lineEnd.ay = corners.outer_bottom;

                    curve.moveTo(lineStart)
                        .lineTo(lineEnd)
                        .SetStrokingColor(rc, left_color)
                        .SetWidth(_left_width)
                        .stroke();
                    break;

                //Solid Left Border
                case EBorderStyle.SOLID:
                    // Only the left solid hook gets the area stack passed in from CreateBorders.
                    drawLeftBorderSolid(rc, stack, corners, left_color);
                    break;

                case EBorderStyle.None:
                case EBorderStyle.Hidden:
                    break;
            }
        }

        ///
        /// Gets the vertical clip offset based on border widths.
        /// 

        protected int getVerticalClipOffset(int vertical_border_width, int horizontal_border_width)
        {
            // Scales the stored clip offset by horizontal over vertical width, truncated; for
            // example, an offset of 12 with widths 8 and 4 gives 12 * 0.5 = 6. A zero vertical
            // width gives 0 rather than dividing by zero.
            if (vertical_border_width != 0)
            {
                float ratio = (float)horizontal_border_width / (float)vertical_border_width;
                return ((int)(_effective_clip_offset * ratio));
            }
            return 0;
        }

        ///
        /// Gets the horizontal clip offset based on border widths.
        /// 

        protected int getHorizontalClipOffset(int vertical_border_width, int horizontal_border_width)
        {
            // This is the mirror of the vertical case, using vertical over horizontal width;
            // widths 8 and 4 give 12 * 2 = 24, and a zero horizontal width gives 0.
            if (horizontal_border_width != 0)
            {
                float ratio = (float)vertical_border_width / (float)horizontal_border_width;
                return ((int)(_effective_clip_offset * ratio));
            }
            return 0;
        }

        ///
        /// Helper method to create new path when width changes.
        /// 

        private FPointPath CreateNewPathIfWidthChanges(FPointPath CurrentPath, int NewWidth)
        {
            // Stroke the previous path before changing width
            if (NewWidth == CurrentPath.Width)
            {
                // With an unchanged width, later segments keep adding to the same path and are
                // stroked together.
                return CurrentPath;
            }
            // The old path is stroked before the switch so its segments keep the width they were
            // drawn with.
            CurrentPath.stroke();
            FPointPath new_path = startNewPath(NewWidth);
            // The replacement path takes the shared curve colour, since the width-only helper does
            // not set a colour.
            new_path.SetStrokingColor(_rc, _curve_color);
            return new_path;
        }

        ///
        /// Draws a border as a single continuous curve.
        /// 

        private void DrawBorderAsSingleCurve(FRenderingContext rc, Corners corners, EBorderStyle top_style,
            EBorderStyle bottom_style, EBorderStyle right_style, EBorderStyle left_style,
            FOColour top_color, FOColour bottom_color, FOColour right_color, FOColour left_color)
        {
            // The outline begins on one path; later segments move onto a new path only when their
            // stroke width differs.
            FPointPath curve = StartNewPath();

            //Top
            //top width
            FOColour path_color = top_color;
            // This stores the colour for every follow-on path, which is why all segments use the
            // top colour.
            _curve_color = path_color;
            XY control1 = new XY();
            XY point2 = new XY();
            int curve_width = 0;
            BezierResult control_points = null;

            // The path starts at the top width and colour, and the top-right and top-left corners
            // are later drawn at the top width as well.
            curve.SetWidth(_top_width).SetStrokingColor(rc, path_color);
            if (_top_width > 0)
            {
                // Start top line
                if (corners.radius_top_left == 0)
                {
                    // Rectilinear - start from top-left corner.
                    curve.moveTo(corners.outer_left, corners.OuterTop - (_top_width / 2));
                }
                else
                {
                    // With a rounded top-left corner, the top line starts where that corner's
                    // curve ends, a radius to the right of inner_left, at the centre line of the
                    // top band.
                    curve.moveTo(corners.inner_left + corners.radius_top_left, corners.OuterTop - (_top_width / 2));
                }

                // Top line
                if (corners.radius_top_right == 0)
                {
                    // Rectilinear - go all the way to the top-right corner.
                    curve.lineX(corners.outer_right - _right_width / 2);
                }
                else
                {
                    // With a rounded top-right corner, the line stops a radius short of
                    // inner_right, which is exactly where the corner curve begins.
                    curve.lineX(corners.inner_right - corners.radius_top_right);
                }
            }
            // Top-right corner
            if (((_top_width > 0)) && (corners.radius_top_right > 0))
            {
                // The corner runs from the top band's centre line to the right band's centre line;
                // for example, inner_right 200, radius 10, right width 4 and InnerTop -6 give
                // point2 (190, -3) and control1 (202, -16), 12 apart horizontally.
                point2.ax = corners.inner_right - corners.radius_top_right;
                point2.ay = corners.InnerTop + (_top_width / 2);
                control1.ax = corners.inner_right + (_right_width / 2);
                control1.ay = corners.InnerTop - corners.radius_top_right;
                curve_width = Math.Abs(point2.ax - control1.ax);
                // The boolean and the horizontal span are handed to Bezier.calculateControlPoints,
                // whose two returned points shape the curve from point2 toward control1.
                control_points = Bezier.calculateControlPoints(false, point2, control1, curve_width);
                curve.moveTo(point2).curveTo(control1, control_points.control1, control_points.control2);
            }

            //Right

            //Right Line Right width
            if (_right_width > 0)
            {
                // The right line switches to the right width when it differs from the current
                // stroke width.
                curve = CreateNewPathIfWidthChanges(curve, _right_width);
                // The line runs down the right band's centre between the ends of the two right
                // corners; with zero radii it covers only InnerTop to inner_bottom.
                curve.moveTo(corners.inner_right + (_right_width / 2), corners.InnerTop - corners.radius_top_right)
                    .lineY(corners.inner_bottom + corners.radius_bottom_right);
            }

            //Bottom Right
            //Right bottom width
            if (((_bottom_width > 0)) && (corners.radius_bottom_right > 0))
            {
                // The bottom-right corner is stroked at the bottom width, while the top-right
                // corner uses the top width.
                curve = CreateNewPathIfWidthChanges(curve, _bottom_width);
                //Control Points
                point2.ax = corners.inner_right + (_right_width / 2);
                // The corner starts on the right band's centre line a radius above inner_bottom
                // and ends on the bottom band's centre line a radius left of inner_right.
                point2.ay = corners.inner_bottom + corners.radius_bottom_right;
                control1.ax = corners.inner_right - corners.radius_bottom_right;
                control1.ay = corners.inner_bottom - (_bottom_width / 2);
                curve_width = Math.Abs(point2.ax - control1.ax);
                control_points = Bezier.calculateControlPoints(true, point2, control1, curve_width);
                curve.moveTo(point2).curveTo(control1, control_points.control1, control_points.control2);
            }

            //Bottom Line
            //Bottom width
            if (_bottom_width > 0)
            {
                // No path switch happens if the bottom-right corner already set the bottom width.
                curve = CreateNewPathIfWidthChanges(curve, _bottom_width);
                // The bottom line spans only between the inner corners, offset by any radii, and
                // lies on the bottom band's centre line.
                curve.moveTo(corners.inner_right - corners.radius_bottom_right, corners.inner_bottom - (_bottom_width / 2))
                    .lineX(corners.inner_left + corners.radius_bottom_left);
            }

            // Bottom-left corner: from inner-bottom to Outer-left
            // bottom Left
            //bottom left width
            if (((_bottom_width > 0)) && (corners.radius_bottom_left > 0))
            {
                // The bottom-left corner uses the bottom width, from the bottom band's centre line
                // around to the left band's centre line.
                curve = CreateNewPathIfWidthChanges(curve, _bottom_width);
                //Control Points
                point2.ax = corners.inner_left + corners.radius_bottom_left;
                point2.ay = corners.inner_bottom - (_bottom_width / 2);
                // The end point lies on the left band's centre line, a radius above inner_bottom,
                // where the left line starts.
                control1.ax = corners.inner_left - (_left_width / 2);
                control1.ay = corners.inner_bottom + corners.radius_bottom_left;
                curve_width = Math.Abs(point2.ax - control1.ax);
                control_points = Bezier.calculateControlPoints(false, point2, control1, curve_width);
                curve.moveTo(point2).curveTo(control1, control_points.control1, control_points.control2);
            }

            // Left Line
            //Left width
            if (_left_width > 0)
            {
                // The left line runs up the left band's centre from the bottom-left corner end to
                // the start of the top-left corner.
                curve = CreateNewPathIfWidthChanges(curve, _left_width);
                curve.moveTo(corners.inner_left - (_left_width / 2), corners.inner_bottom + corners.radius_bottom_left)
                    .lineY(corners.InnerTop - corners.radius_top_left);
            }

            // Top-left corner: from inner-left  to outer-top
            // Top Left
            //Top Left Width
            if (((_top_width > 0)) && (corners.radius_top_left > 0))
            {
                // The top-left corner returns to the top width and closes the outline at the point
                // where the top line began.
                curve = CreateNewPathIfWidthChanges(curve, _top_width);
                //Control Points
                point2.ax = corners.inner_left - (_left_width / 2);
                // This starts on the left band's centre line a radius below InnerTop and ends on
                // the top band's centre line a radius right of inner_left.
                point2.ay = corners.InnerTop - corners.radius_top_left;
                control1.ax = corners.inner_left + corners.radius_top_left;
                control1.ay = corners.InnerTop + (_top_width / 2);
                curve_width = Math.Abs(point2.ax - control1.ax);
                control_points = Bezier.calculateControlPoints(true, point2, control1, curve_width);
                curve.moveTo(point2).curveTo(control1, control_points.control1, control_points.control2);
            }
            // This strokes whatever path is current; earlier paths were already stroked when the
            // width changed.
            curve.stroke();
        }
    }
}
