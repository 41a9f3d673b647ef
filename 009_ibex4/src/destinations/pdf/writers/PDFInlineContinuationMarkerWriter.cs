using ibex4.interfaces;

using ibex4.constants;
using ibex4.collections;

namespace ibex4.destinations.pdf.writers {
/// <summary>
/// The marker that starts the part of an fo:inline continued on a later line. It only reserves
/// the inline's start padding and retained border on that line, which the inline's words draw, and
/// carries no id (the start marker does), so nothing is written for it.
/// </summary>
internal class PDFInlineContinuationMarkerWriter : IPDFWriter {
	public void Write(WriterAdapter adapter, AreaStack stack,
		TransformationStack tstack, object obj, bool add_objects,
		EPassType pass_type) {
	}
}
}
