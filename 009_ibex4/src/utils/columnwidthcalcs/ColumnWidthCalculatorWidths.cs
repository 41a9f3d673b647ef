/*
 * Derives column widths from the inline-progression-dimension values on cells, scanning rows of
 * the first body until every column has a width from a colspan-1 cell. Rowspan counters keep each
 * later row's cells in their correct grid slots. A width found only on a spanning cell is divided
 * by its span. The results are added to the table as new table-column elements, and the
 * table-column calculator does the final sizing. With no first row, automatic layout is used
 * instead.
 */
using ibex4.formattingobjects.tables;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.properties.generated;
using ibex4.constants;
using ibex4.logical;
using ibex4.properties;
using ibex4.utils.helpers;

namespace ibex4.utils.columnwidthcalcs;

/// <summary>
/// fragment is -1 while the width is unknown, 1 when it came from a colspan-1 cell, and otherwise
/// the span of the source cell.
/// </summary>
class KnownWidth
{
  public int fragment;
  public int width;
}

class ColumnWidthCalculatorWidths: IColumnWidthCalculator
{
  public int[] calcColumnWidthsImpl(FRenderingContext rc, FOTable table, int availableWidthLessIindents, int colCount)
  {
    FOTableRow row = table.getFirstRowInFirstBody();
    if(row == null)
    {
      ColumnWidthCalculatorAuto columnWidthCalculatorAuto = new ColumnWidthCalculatorAuto();
      return columnWidthCalculatorAuto.calcColumnWidthsImpl(rc, table, availableWidthLessIindents, colCount);
    }

    int colspanRow0Total = 0;
    foreach (FOTableCell cell in row)
    {
      colspanRow0Total += cell.getColspan();
    }
    // Example: first-row cells spanning 2 and 3 raise a colCount of 4 to 5.
    colCount = System.Math.Max(colspanRow0Total,colCount);

    // get the column widths from the first row in the first body element.  FO codes do not have to declare all
    // columns explicitly, so we need two different column counts for the code and final conversion.
    int[] aROWSPAN = new int[colCount];
    KnownWidth[] aKW = new KnownWidth[colCount];

    for (int n = 0; n < colCount; n++)
    {
      aKW[n] = new KnownWidth();
      aROWSPAN[n] = 0;
      aKW[n].width = -1;
      aKW[n].fragment = -1;
    }

    int nROW = 0;
    foreach (FOTableBody body in table)
    {
      foreach (FOTableRow row2 in body)
      {
        FOTableCell[] apCELL = new FOTableCell[colCount];
        int nCELL = 0;

        foreach (FOTableCell cell in row2)
        {
          if (nROW == 0)
          {
            for (int c = 0; c < cell.getColspan(); c++)
            {
              apCELL[nCELL] = cell;
              nCELL++;
            }
          }
          else
          {
            // Skips slots still covered by a rowspan from an earlier row.
            while (nCELL < colCount && aROWSPAN[nCELL] > 0)
            {
              ++nCELL;
            }

            // deal with col spans
            for (int c = 0; c < cell.getColspan(); c++)
            {
              apCELL[nCELL] = cell;
              ++nCELL;
            }
          }
        }

        for (int n1 = 0; n1 < colCount; n1++)
        {
          // A colspan-1 width is final. A spanning cell's width may replace an earlier spanning
          // width but never a colspan-1 one.
          if (aKW[n1].fragment != 1)
          {
            FOTableCell op = apCELL[n1];
            if (op != null)
            {
              if (op.GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION))
              {
                if (!(op.get(Ids.INLINE_PROGRESSION_DIMENSION).getIsAuto(op) ||
                    op.get(Ids.INLINE_PROGRESSION_DIMENSION).get(Ids.OPTIMUM).getIsAuto(op)))
                {
                  int w = ((InlineProgressionDimensionProperty)op.get(Ids.INLINE_PROGRESSION_DIMENSION)).get(Ids.OPTIMUM).getMps(op);
                  int col = op.getColspan();
                  if (col == 1)
                  {
                    aKW[n1].width = w;
                    aKW[n1].fragment = 1;
                  }
                  else if (aKW[n1].fragment != 1)
                  {
                    aKW[n1].width = w;
                    aKW[n1].fragment = col;
                  }
                }
              }
            }
          }
        }

        // Counters drop by one, then restart under each placed cell, so a rowspan-3 cell blocks
        // its columns for the next two rows.
        for (int i = 0; i < colCount; ++i)
          --aROWSPAN[i];
        for (int i = 0; i < colCount; ++i)
        {
          if(apCELL[i] != null)
          {
            aROWSPAN[i] = apCELL[i].getRowspan() - 1;
          }
        }
        // Scanning ends once every column has a colspan-1 width.
        bool bEnough = true;
        for (int n1 = 0; n1 < colCount; n1++)
        {
          if (aKW[n1].fragment != 1 || aKW[n1].width == -1)
          {
            bEnough = false;
            break;
          }
        }

        ++nROW;
        if (bEnough)
        {
          break;
        }
      }
      // Only the first body is examined.
      break;
    }

    # region //re_arrangeColumns:
    int	remaining = table.allocation_ipd;

    for (int n1 = 0; n1 < colCount; n1++)
    {
      // Example: 60000 from a colspan-3 cell becomes 20000.
      if (aKW[n1].fragment > 1)
      {
        aKW[n1].width /= aKW[n1].fragment;
        aKW[n1].fragment = 1;
      }
    }

    int[] aWIDTHS = new int[colCount];
    for (int n1 = 0; n1 < colCount; n1++)
    {
      aWIDTHS[n1] = aKW[n1].width;
    }

    {
      // make some table columns available
      for (int i = 0; i < colCount; ++i)
      {
        FOTableColumn tableColumn = new FOTableColumn(rc);
        tableColumn.setProperty(176, "1");

        string w = System.Convert.ToString(aWIDTHS[i]*0.001f, ByteHelper.NZFormat);

        tableColumn.setProperty(Ids.COLUMN_WIDTH, w+"pt");
        table.addColumn(tableColumn);
      }
    }

    # endregion

    ColumnWidthCalculatorUsingTableColumns wf2 = new ColumnWidthCalculatorUsingTableColumns();
    return wf2.calcColumnWidthsImpl(rc, table, availableWidthLessIindents, colCount);
  }
}
