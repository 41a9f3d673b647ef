using ibex4.interfaces;
using ibex4.destinations.pdf.primitives;

using ibex4.constants;
using ibex4.renderer;
using ibex4.collections;
using ibex4.regions;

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
internal class SpanReferenceAreaWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// Writes a span reference area inside its allocation and content transforms. Only the _All and
	/// _None kinds write children; any other kind writes nothing.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
	EPassType pass_type) {
		var sref_area = obj as FSpanReferenceArea;
		using (new PushAllocationTransform(tstack, sref_area)) {
			using (new PushContentTransform(tstack, sref_area)) {
				if (sref_area is FSpanReferenceArea_All) {
					// A Div tag is opened only when creating PDF/UA and the setting is on.
					// Otherwise tagkeeper is null and the using block just writes the children.
					using (var tagkeeper = adapter.rc.CreatingPDFUA() && adapter.rc.Settings.PDFUA_PutSpanReferenceAreasInDivElements ? new MarkedContentScope(adapter, "Div", sref_area.z_index, add_objects, xmllang:sref_area.XmlLang):null) {
						// When enabled, this is supposed to help JAWS on
						// PDF/UA tests, but only seems to hurt in acrobat 
						// reader.
						if (tagkeeper is MarkedContentScope) {
							var mcs = tagkeeper as MarkedContentScope;
							if (mcs!=null&&mcs.Child!=null) {
								var reg = stack.getRegion();
								if (reg!=null) {
									// Layout attributes on the Div record the region's column
									// count.
									var Attributes = new PDFDictionary();
									Attributes.addEntry(Names.COLUMNCOUNT,
										new PrimitiveInteger(reg.getColumnCount()));
									Attributes.addEntry(Names.O, Names.LAYOUT);
									Attributes.setNumberIfZero(adapter.rc);
									mcs.Child.Attributes = Attributes;
								}
							}
						}
						WriterFactory.WriteEnumerable(adapter, stack, tstack, sref_area, add_objects, pass_type);
						return;
					}
				}
				if (sref_area is FSpanReferenceArea_None) {
					var NoCol = sref_area as FSpanReferenceArea_None;
					// RTL columns are reversed before writing, so the children are emitted in
					// right-to-left order.
					if (sref_area.getRTL()) {
						NoCol.reverseColumnsforRTL(adapter.getRC(), stack.getRegion());
					}

					// Unlike the _All branch, this checks only the setting and not CreatingPDFUA.
					using (var tagkeeper = adapter.rc.Settings.PDFUA_PutSpanReferenceAreasInDivElements ? new MarkedContentScope(adapter, "Div", sref_area.z_index, add_objects, xmllang:sref_area.XmlLang):null) {
						WriterFactory.WriteEnumerable(adapter, stack, tstack, sref_area, add_objects, pass_type);
						return;
					}
				}
				return;
			}
		}
	}
}
}
