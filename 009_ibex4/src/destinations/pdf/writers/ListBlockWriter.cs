using ibex4.interfaces;

using ibex4.constants;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.destinations.pdf.writers {
/// <summary>This class implements PDF writing for FO list block.
/// It relies upon the ListBlockLayoutManager
/// for information about coordinates and dimensions of
/// list blocks.
/// </summary>
internal class ListBlockWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// Tags the list block as "L" (or the element's own tag). The background is written before the
	/// content transform and the borders after the children, so the borders sit on top.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		var ListBlock = obj as FOListBlock;
		if (ListBlock == null)  return;

		CollectIdsAndIndexKeys(adapter, stack, tstack, ListBlock, add_objects);

		using (new MarkedContentScope(adapter, ListBlock.GetTag(adapter.rc, "L"), ListBlock.z_index, add_objects, xmllang:ListBlock.XmlLang)) {
			using (new PushAllocationTransform(tstack, ListBlock)) {
				adapter.WriteBackground(stack, tstack, ListBlock, true, add_objects);
				using (new PushContentTransform(tstack, ListBlock)) {
					WriterFactory.WriteEnumerable(adapter, stack, tstack, 
						ListBlock, add_objects, pass_type);
				}
				adapter.WriteBorders(stack, tstack, ListBlock, add_objects);
				return;
			}
		}
	}
}
}
