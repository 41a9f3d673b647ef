/*
 * Divides the available width equally among the columns, dropping the remainder; zero columns give
 * an empty array.
 */
using ibex4.constants;
using ibex4.formattingobjects.tables;
using ibex4.renderer;

namespace ibex4.utils.columnwidthcalcs;

class ColumnWidthCalculatorFixedNoTableColumns: IColumnWidthCalculator
{
  public int[] calcColumnWidthsImpl(FRenderingContext rc, FOTable table, int widthLessIndents, int colCount)
  {
    int[] retVal = new int[colCount];

    if (colCount > 0)
    {
      // Example: 100001 over 4 columns gives 25000 each.
      int v = widthLessIndents / colCount;

      for (int colNum = 0; colNum < colCount; ++colNum)
      {
        retVal[colNum] = v;
      }
    }
    return retVal;
  }
}
