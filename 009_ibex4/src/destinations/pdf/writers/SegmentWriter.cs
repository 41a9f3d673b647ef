using ibex4.utils;
using ibex4.constants;
using ibex4.collections;
using ibex4.fonts;
using ibex4.interfaces;

namespace ibex4.destinations.pdf.writers {
/// <summary>
/// Turn instructions given in non-PDF format
/// into PDF instructions.  This is how a higher-level
/// component, such as the FOToPDFConverter,
/// can tell a lower-level component, such as a layout manager,
/// to perform an action, without knowing exactly
/// how that lower-level component works.
/// This has been done so that layout managers should not
/// have to deal with PDF objects.
/// Therefore, when you convert for a different output type,
/// such as Java2D, you can use the same layout managers.
/// </summary>
internal  class SegmentWriter : SegmentListHolderWriter {
	/// <summary>
	/// Draws a segment as a straight line using its absolute end points, width and background
	/// colour, in the current top transform.
	/// </summary>
	public override void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		if (!(obj is ibex4.logical.Segment)) return;
		ibex4.logical.Segment segment = (ibex4.logical.Segment)obj;
		var l = new StraightLine(
			segment.absoluteX1, segment.absoluteY1,
			segment.absoluteX2, segment.absoluteY2,
			segment.lineWidth,
			segment.background_color
		);
		// tstack.peek() must hold the transform the segment's coordinates are relative to.
		adapter.addObject(tstack.peek(), l, segment.z_index, add_objects);
	}
}
}
