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
internal class PDFWrapperPlaceholderInlineWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// A placeholder draws nothing; it only registers its ids and index keys so that links to it
	/// resolve.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		if (obj is ObjectWithAttributes)  {
			CollectIdsAndIndexKeys(adapter, stack, tstack, 
				(ObjectWithAttributes)obj, add_objects);
		}
	}
}
}
