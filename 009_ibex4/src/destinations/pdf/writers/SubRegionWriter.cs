using ibex4.interfaces;
using ibex4.destinations.pdf.primitives;

using ibex4.constants;
using ibex4.renderer;
using ibex4.collections;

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
internal class SubRegionWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// A subregion only adds its transforms and writes its span reference areas. A null or other
	/// object writes nothing.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
	EPassType pass_type) {
		var SR = obj as ibex4.regions.SubRegion;
		if (SR == null)  return;

		using (new PushAllocationTransform(tstack, SR)) {
			using (new PushContentTransform(tstack, SR)) {
				WriterFactory.WriteEnumerable(adapter, stack, 
					tstack, SR.getSRAs(), add_objects, pass_type);
			}
		}
	}
}
}
