/*
 * Chooses the column width calculator for a table and may first adjust its table columns. If
 * exactly one table-column lacks column-width and none is proportional, that column is given the
 * table's content width minus the other widths, in points. Fixed layout, or a width on every
 * table-column, selects equal division when there are no columns and the table-column calculator
 * when all columns have widths. Partial widths clear the columns and divide equally. Otherwise, a
 * first row whose cells all set inline-progression-dimension selects the cell-width calculator;
 * anything else uses automatic layout.
 */
using ibex4.properties;
using ibex4.renderer;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logging;
using ibex4.utils.helpers;
using ibex4.constants;

namespace ibex4.utils.columnwidthcalcs;

class ColumnWidthCalculatorFactory
{
  public static IColumnWidthCalculator make(FRenderingContext rc, FOTable table)
  {
    ExtendedList<object> columns = table.getColumns();
    if (!ExtendedList<object>.empty(columns))
    {
      int codedXMMInTableColumn = 0;
      FOTableColumn codedTableColumn = null;
      int definedCodedXMM = 0;
      foreach (FOTableColumn tableColumn in columns)
      {
        if (!tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH))
        {
          codedXMMInTableColumn++;
          codedTableColumn = tableColumn;
        }
        else
        {
          string s = tableColumn.get(Ids.COLUMN_WIDTH).getSpecifiedWithUnits();
          if (s != null && s.StartsWith("proportional"))
          {
            // A count of 2 disables the single-column fill whenever any column is proportional.
            codedXMMInTableColumn = 2;
            break;
          }
          definedCodedXMM += tableColumn.get(Ids.COLUMN_WIDTH).getMps(tableColumn);
        }
      }

      // if there is just one coded XMM, then set it to the unspecified content width less total width of the other xmms.
      if (codedXMMInTableColumn == 1 && codedTableColumn != null)
      {
        // Multiplying by 0.001 and truncating gives whole points, so 150500 becomes 150pt. Nothing
        // is set when the other widths already use all of the content width.
        int autoIPD = table.content_ipd - definedCodedXMM;
        if (autoIPD > 0)
        {
          Property newProperty = rc.getFactory().makeNew(Ids.COLUMN_WIDTH);
          newProperty.setSpecified(rc, IntHelper.stringFromLong((int)(autoIPD * 0.001f)) + "pt");
          codedTableColumn.addProperty(Ids.COLUMN_WIDTH, newProperty);
        }
      }
    }

    string strTableLayout = table.get(Ids.TABLE_LAYOUT).getString(table);
    bool bFixed = false;
    if ("fixed".Equals(strTableLayout))
    {
      bFixed = true;
    }
    else if (columns != null && columns.Count > 0)
    {
      // Since the fill above may have given the lone column a width, that table can now count as
      // all-widths.
      bFixed = true;
      foreach (FOTableColumn tableColumn in columns)
      {
        if (!tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH))
        {
          bFixed = false;
          break;
        }
      }
    }

    if (bFixed)
    {
      // table layout is fiexed, but there are no table columns
      if (ExtendedList<object>.empty(columns))
      {
        return new ColumnWidthCalculatorFixedNoTableColumns();
      }
      // table layout is fixed, and all the table columns have widths
      else
      {
        bool	areAllColumns = true;
        bool	atLeastOneColumn = false;

        foreach (FOTableColumn tableColumn in columns)
        {
          if (tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH))
          {
            atLeastOneColumn = true;
          }
          else
          {
            areAllColumns = false;
          }
        }


        if (areAllColumns)
        {
          return new ColumnWidthCalculatorUsingTableColumns();
        }
        else if (atLeastOneColumn && !areAllColumns)
        {
          Logger.getLogger().info("problem with table from " + table.getXMLLocation() + " some but not all table columns have a width, using automatic layout");
          // Later code then sees the table as having no table columns.
          columns.clear();
          return new ColumnWidthCalculatorFixedNoTableColumns();
        }

        return new ColumnWidthCalculatorFixedNoTableColumns();
      }
    }
    // check for proportional-column-width(1)
    else
    {
      // Proportional widths without fixed layout are only warned about; selection continues.
      if (columns != null && columns.Count > 0)
      {
        foreach (FOTableColumn tableColumn in columns)
        {
          if (tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH))
          {
            string s = tableColumn.get(Ids.COLUMN_WIDTH).getString(tableColumn);
            if (s != null && s.StartsWith("proportional-column-width"))
            {
              Logger.getLogger().warning("error on fo:table-column from " + tableColumn.getXMLLocation() +
                                         " proportional-column-width can only be used if table-layout='fixed'");
            }
          }
        }
      }
    }

    if (table.getRowCountInAllBodies() > 0)
    {
      FOTableRow row = table.getFirstRowInAnyBody();
      bool bWidths = true;
      // Only the first row found is checked, and one cell without the property selects automatic
      // layout.
      foreach (FOTableCell cell in row)
      {
        if (!cell.GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION))
        {
          bWidths = false;
          break;
        }
      }

      if (bWidths)
      {
        // use widths from table
        return new ColumnWidthCalculatorWidths();
      }
    }

    return new ColumnWidthCalculatorAuto();
  }
}
