using ibex4.interfaces;

using ibex4.constants;
using ibex4.collections;
using ibex4.formattingobjects.inline;

namespace ibex4.destinations.pdf.writers {
/// <summary>
/// The start marker of an fo:inline draws nothing itself (the inline's words carry its border and
/// background); it carries the inline's id and index key, which are collected here so links and
/// index entries can point at the start of the inline.
/// </summary>
internal class InlineStartMarkerWriter : IDCollector, IPDFWriter {
	public void Write(WriterAdapter adapter, AreaStack stack,
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
		var marker = obj as InlineStartMarker;
		if (marker == null) return;

		CollectIdsAndIndexKeys(adapter, stack, tstack, marker, add_objects);
	}
}
}
