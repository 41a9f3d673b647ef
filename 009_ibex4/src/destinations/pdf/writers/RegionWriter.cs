using ibex4.interfaces;
using ibex4.destinations.pdf.primitives;

using ibex4.constants;
using ibex4.renderer;
using ibex4.collections;
using ibex4.formattingobjects;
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
internal class RegionWriter : IDCollector, IPDFWriter {
	/// <summary>
	/// Region writing order: ids, background, clipped content (before-floats, main, footnotes),
	/// then borders outside the clip as an artifact.
	/// </summary>
	public void Write(WriterAdapter adapter, AreaStack stack, 
		TransformationStack tstack, object obj, bool add_objects,
	EPassType pass_type) {
		if (!(obj is FORegion)) return;
		FORegion region = obj as FORegion;
		CollectIdsAndIndexKeys(adapter, stack, tstack, region, add_objects);
		using (new PushAllocationTransform(tstack, region)) {
			adapter.WriteBackground(stack, tstack, region, true, add_objects);
			using (new PushContentTransform(tstack, region)) {
				ClippingHelper.startClipping(adapter, tstack, region, add_objects);
				if (region is FORegionBody) {
					WriterFactory.Write(adapter, stack, tstack, ((FORegionBody)region).getBeforeFloatReferenceArea(), add_objects, pass_type);
				}
				if (region is FORegionBody) {
					WriterFactory.Write(adapter, stack, tstack, region.getMainReferenceArea(), add_objects, pass_type);
				} else {
					using (ArtifactMarkedContentScope ams = new ArtifactMarkedContentScope(adapter, region.z_index, add_objects)) {
						adapter.WriteArtifactBeginningToStream(region.z_index, add_objects);
						WriterFactory.Write(adapter, stack, tstack, region.getMainReferenceArea(), add_objects, pass_type);
					}
				}
				if (region is FORegionBody) {
					// The footnote area is written only if some block in it is something other
					// than the footnote separator. A separator with no footnotes would otherwise
					// print alone.
					var footnotesRefArea = region.getFootnoteReferenceArea();
					if (footnotesRefArea != null) {
						bool hasFootnotes = false;
						var SRAs = footnotesRefArea.getSRAs();
						if (SRAs!=null) {
							foreach (var SRAO in SRAs) {
								// These break checks stop the outer loops once a real footnote is
								// found.
								if (hasFootnotes) break;
								if (SRAO is FSpanReferenceArea) {
									var SRA = (FSpanReferenceArea)SRAO;
									if (SRA!=null) {
										foreach (NormalFlowReferenceArea NFRA in SRA) {
											if (hasFootnotes) break;
											if (NFRA!=null) {
												foreach (BlockLevelNode BLN in NFRA) {
													if (BLN.xsl_class.ToString()!=
														RegionNames.XSL_FOOTNOTE_SEPARATOR) {
														hasFootnotes|=true;
														break;
													}
												}
											}
										}
									}
								}
							}
						}

						if (hasFootnotes)
							WriterFactory.Write(adapter, stack, tstack, footnotesRefArea, add_objects, pass_type);
					}
				}
				ClippingHelper.stopClipping(adapter, tstack, region, add_objects);
			}
			using (ArtifactMarkedContentScope ams = new ArtifactMarkedContentScope(adapter, region.z_index, add_objects)) {
				adapter.WriteBorders(stack, tstack, region, add_objects);
				return;
			}
		}
	}
}
}
