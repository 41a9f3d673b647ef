using ibex4.color;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.utils.creators
{
    ///
    /// Draws a single horizontal line along the top of the given corners, used to mark edges of
    /// areas when laying out is being checked.
    ///
    class BorderCreator_HorizontalLine : BorderCreator_ClippedLines
    {
        public BorderCreator_HorizontalLine(FRenderingContext rc, ObjectWithAttributes source, FSegmentListWrapper block)
            : base(rc, source, block)
        {
        }

        /// <summary>
        /// Strokes from outer_left to outer_right at OuterTop. A width of 0 gives the thinnest line
        /// the device can show.
        /// </summary>
        public void drawLine(FRenderingContext rc, Corners corners, FOColour color, int width)
        {
            startNewPath(width).SetStrokingColor(rc, color)
                .moveTo(corners.outer_left, corners.OuterTop)
                .lineTo(corners.outer_right, corners.OuterTop)
                .stroke();
        }
    }
}
