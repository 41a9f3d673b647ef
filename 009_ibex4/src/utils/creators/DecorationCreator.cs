namespace ibex4.utils.creators;

using ibex4.logical;
using ibex4.properties;
using ibex4.renderer;

// Base class for borders and background creators.
internal abstract class DecorationCreator {
	
	protected ObjectWithAttributes _source;
	protected FSegmentListWrapper _border_block;
	protected FRenderingContext _rc;
	protected FBorders _borders;
	// this column number through the allocation area is
	// used when an area's table's table-col has any of
	// border-left, border-right, background-color,
	// border-top or border-bottom.
	protected int _column_offset_within_cell_left;
	protected int _column_offset_within_cell_right;
	// default values for the four.  nonzero means set.
	protected int _top_width;
	protected int _bottom_width;
	protected int _left_width;
	protected int _right_width;

	protected int _max_width;
	/// <summary>
	/// The border widths stay 0 when there are no borders or no source, so the backgrounds then
	/// fill the whole allocation.
	/// </summary>
	protected int _effective_clip_offset;
	protected XY _start = new XY();
	protected XY _end   = new XY();

	// Returns false if the borders or the source are missing.
	protected bool calculateRotatedBorderWidths() {
		if (_borders == null || _source == null) {
			return false;
		}
		_top_width    = _borders.getWidthTop   (_column_offset_within_cell_left);
		_bottom_width = _borders.getWidthBottom(_column_offset_within_cell_left);
		_right_width  = _borders.getWidthRight (_column_offset_within_cell_right);
		_left_width   = _borders.getWidthLeft  (_column_offset_within_cell_left);
		return true;
	}
}
