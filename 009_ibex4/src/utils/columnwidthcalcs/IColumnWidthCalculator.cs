/*
 * Returns table column widths computed from the width left after indents and the column count.
 */
using ibex4.formattingobjects.tables;
using ibex4.renderer;

namespace ibex4.utils.columnwidthcalcs
{
	internal interface IColumnWidthCalculator
	{
		int[] calcColumnWidthsImpl(FRenderingContext rc, FOTable table, int widthLessIndents,
			int colCount);
	}
}
