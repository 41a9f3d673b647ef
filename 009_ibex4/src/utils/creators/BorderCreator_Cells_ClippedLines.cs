using ibex4.logical;
using ibex4.renderer;

namespace ibex4.utils.creators
{
    ///
    /// Borders of a table cell. The cell is drawn one covered column at a time (the base class
    /// narrows each slice and keeps the side edges only on the first and last column); each
    /// slice's edges are drawn as clipped lines.
    ///
    class BorderCreator_Cells_ClippedLines : BorderCreator_ClippedLines
    {
        public BorderCreator_Cells_ClippedLines(FRenderingContext rc, ObjectWithAttributes source, FSegmentListWrapper block)
            : base(rc, source, block)
        {
        }
    }
}
