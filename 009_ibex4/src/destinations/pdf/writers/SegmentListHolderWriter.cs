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
internal class SegmentListHolderWriter : IPDFWriter {
	/// <summary>
	/// Passes each segment to the factory, which picks the writer for its runtime type. Anything
	/// that is not a segment list is ignored.
	/// </summary>
	public virtual void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		if (!(obj is FSegmentListWrapper)) return;
		foreach (ibex4.logical.GraphicObjectWithAttributes line in 
				((FSegmentListWrapper)obj).Segments) {
			WriterFactory.Write(adapter, stack, tstack, line, add_objects, pass_type);
		}
	}
}
}
