using ibex4.interfaces;

using ibex4.logical;
using ibex4.collections;
using ibex4.constants;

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
internal class PDFRootWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// A document only has its ids and index keys collected; nothing is drawn. Any other object
	/// type is ignored.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		if (!(obj is ibex4.logical.FODocument_Implementation)) return;
		FODocument_Implementation document = (FODocument_Implementation)obj ;
		if (document == null)  return;

		CollectIdsAndIndexKeys(adapter, stack, tstack, document, add_objects);
	}
}
}
