/*
 * Picks the border creator for a source: table cells get BorderCreator_Cells_ClippedLines, all
 * other sources BorderCreator_ClippedLines, each given the same arguments.
 */
namespace ibex4.utils.creators;

using ibex4.formattingobjects.tables;

internal abstract class BorderCreatorFactory {
	public static BorderCreator Create (ibex4.renderer.FRenderingContext rc, ibex4.logical.ObjectWithAttributes source, FSegmentListWrapper block) {
		if (source is ibex4.formattingobjects.tables.FOTableCell) {
			return new BorderCreator_Cells_ClippedLines(rc, source, block);
		}
		return new BorderCreator_ClippedLines(rc, source, block);
	}
}
