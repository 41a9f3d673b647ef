using ibex4.interfaces;
using ibex4.formattingobjects;

using ibex4.constants;
using ibex4.collections;
using ibex4.logical;

namespace ibex4.destinations.pdf.writers {
/// <summary>This class implements PDF writing for FO list items.
/// It relies upon the ListBlockLayoutManager
/// for information about coordinates and dimensions of
/// list items.  The label for each item is a child of the
/// item.
/// </summary>
internal class ListItemWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// The hard cast throws on an object that is not a list item, so the null check only catches
	/// null.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		var ListItem = (FOListItem) obj;
		if (ListItem == null)  return;

		CollectIdsAndIndexKeys(adapter, stack, tstack, ListItem, add_objects);

		// Produces the LI > Lbl / LBody structure. Label and body are each optional.
		using (new MarkedContentScope(adapter, ListItem.GetTag(adapter.rc, "LI"), ListItem.z_index, add_objects, xmllang:ListItem.XmlLang)) {
			using (new PushAllocationTransform(tstack, ListItem)) {
				adapter.WriteBackground(stack, tstack, ListItem, true, add_objects);
				using (new PushContentTransform(tstack, ListItem)) {
					var lbl = ListItem.getLabel();
					if (lbl != null) {
						using (new MarkedContentScope(adapter, lbl.GetTag(adapter.rc, "Lbl"), lbl.z_index, add_objects, xmllang:lbl.XmlLang)) {
							WriterFactory.Write(adapter, stack, tstack, lbl, add_objects, pass_type);
						}
					}
					var body = ListItem.getBody();
					if (body != null) {
						using (new MarkedContentScope(adapter, body.GetTag(adapter.rc, "LBody"), body.z_index, add_objects, xmllang:body.XmlLang)) {
							WriterFactory.Write(adapter, stack, tstack, body, add_objects, pass_type);
						}
					}
				}
				adapter.WriteBorders(stack, tstack, ListItem, add_objects);
				return;
			}
		}
	}
}
}
