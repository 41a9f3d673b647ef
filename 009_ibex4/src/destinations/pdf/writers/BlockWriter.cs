using ibex4.interfaces;

using ibex4.constants;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.destinations.pdf.writers {
/// <summary>
/// Writes an fo:block: its formatted lines and child blocks, with the background under them and
/// the borders over them, all within the block's allocation transform. When tagging, the block
/// is a "P" structure element (or the element its role maps to).
/// </summary>
internal class BlockWriter : IDCollector, IPDFWriter {
	public void Write(WriterAdapter adapter, AreaStack stack,
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		var block = obj as FOBlock;
		if (block == null) return;

		CollectIdsAndIndexKeys(adapter, stack, tstack, block, add_objects);

		using (new MarkedContentScope(adapter, block.GetTag(adapter.rc, "P"), block.z_index, add_objects, xmllang:block.XmlLang)) {
			using (new PushAllocationTransform(tstack, block)) {
				// A block that produces no area of its own draws only its children.
				bool own_area = block.getGeneratesAnyAreasOtherThanChildren();
				if (own_area) {
					adapter.WriteBackground(stack, tstack, block, true, add_objects);
				}
				using (new PushContentTransform(tstack, block)) {
					// The block's formatted lines and child blocks, in order.
					WriterFactory.WriteEnumerable(adapter, stack, tstack,
						block.getFormattedLinesAndBlocksEnumerable(), add_objects, pass_type);
					// Floats are drawn with the block that is their reference area.
					if (block is AReferenceArea) {
						WriterFactory.WriteEnumerable(adapter, stack, tstack,
							block.getFloatsDescendantFromThisRefArea(), add_objects, pass_type);
					}
				}
				if (own_area) {
					adapter.WriteBorders(stack, tstack, block, add_objects);
				}
			}
		}
	}
}
}
