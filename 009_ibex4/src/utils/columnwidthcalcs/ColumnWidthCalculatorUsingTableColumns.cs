using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logging;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.properties;
using ibex4.utils.helpers;
using ibex4.constants;
using System.Text;

namespace ibex4.utils.columnwidthcalcs;

/// <summary>
/// Gives fixed-width columns their stated widths and shares what is left among the proportional
/// columns by their weights.
/// </summary>
class ColumnWidthCalculatorUsingTableColumns: IColumnWidthCalculator
{

  public int[] calcColumnWidthsImpl(FRenderingContext rc, FOTable table, int widthLessIndents, int colCount)
  {
    RegexWrapper	r3 = rc.getRegexWrapperFactory().make("proportional-column-width\\((.*)\\)");

    int remainder = widthLessIndents;

    // populate an array of column widths
    ExtendedList<object> tableColumns = table.getColumns();
    ExtendedList<object> fixedWidths = new ExtendedList<object>();
    ExtendedList<object> proportionalWidths = new ExtendedList<object>();
    int[] columnWidths = new int[colCount];

    // data that can be used for proportional column sizing
    int total_widths_mps = 0;
    // Columns without a number follow on from the previous one, starting at 1.
    int total_number_columns = 1;
    #region fill the fixed and proportional columns lists and the total_widths_mps
    foreach (FOTableColumn tableColumn in tableColumns)
    {
      Property property = tableColumn.get(Ids.COLUMN_WIDTH);
      string	raw_value = property.getString(tableColumn);

      // get the column number
      int next_column_number_one_based = total_number_columns;
      if (tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER))
      {
        next_column_number_one_based = tableColumn.get(Ids.COLUMN_NUMBER).getInteger(tableColumn);
      }
      if(raw_value == null)
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("table-column").Append(" element has no ")
          .Append(Ids.names[Ids.COLUMN_WIDTH]).Append(" attribute");
        Logger.getLogger().warning(sb.ToString());
        // A column without a width is logged, placed at column 1 and given a default width of 3cm.
        next_column_number_one_based = 1;
        raw_value = "3cm";
      }
      // check if the table column element has a column number and if so if it's valid
      if (next_column_number_one_based < 1 || next_column_number_one_based > colCount)
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("table-column").Append(" element has invalid ")
          .Append(Ids.names[200])
          .Append(" attribute '").Append(next_column_number_one_based).Append("'");
        Logger.getLogger().warning(sb.ToString());
        next_column_number_one_based = 1;
      }
      int column_index = next_column_number_one_based - 1;
      tableColumn.setCorrectColumnNumberZeroBased(column_index);

      // determine if a width attribute is a fixed width or a proportional width
      if (r3.getIsMatch(raw_value))
      {
        proportionalWidths.push_back(tableColumn);
      }
      else
      {
        int one_width_mps = property.getMps(tableColumn);

        total_widths_mps += one_width_mps;

        // store the fixed width in columnWidths and also keep a list of all fixed width columns
        columnWidths[column_index] = one_width_mps;
        fixedWidths.push_back(tableColumn);
      }

      total_number_columns = (next_column_number_one_based+1);
    }
    #endregion

    // treat columns without a fixed width as proportional columns
    for(int i = 0;i < columnWidths.Length;i++)
    {
      // Any column still at zero width becomes proportional, using its table-column element or a
      // new one with a weight of 1.
      if (columnWidths[i] <= 0)
      {
        bool found_table_column = false;
        int	correct_column_number_zero_based = i;	// columns are zero indexed

        foreach (FOTableColumn tableColumn in tableColumns)
        {
          if (tableColumn.getCorrectColumnNumberZeroBased() == correct_column_number_zero_based)
          {
            if (!proportionalWidths.Contains(tableColumn))
              proportionalWidths.push_back(tableColumn);
            found_table_column = true;
            break;
          }
        }
        if (!found_table_column)
        {
          // create a dummy table column
          FOTableColumn	dummy_table_column = new FOTableColumn(rc);
          dummy_table_column.setCorrectColumnNumberZeroBased(correct_column_number_zero_based);
          proportionalWidths.push_back(dummy_table_column);
          // proportional with of 1, so that it gets things with no value
          Property	dummy_table_column_with_property = rc.getFactory().makeNew(Ids.COLUMN_WIDTH);
          dummy_table_column_with_property.setSpecified(rc,"proportional-column-width(1)");
          dummy_table_column.addProperty(Ids.COLUMN_WIDTH,dummy_table_column_with_property);
        }
      }
    }

    // if the total of all the fixed widths is greater than the table width, issue a warning
    if (total_widths_mps > remainder)
    {
      if(!table.getHaveWarnedAboutColumnWidths())
      {
        table.setHaveWarnedAboutColumnWidths(true);
        if (rc.Settings.WarnIfColumnsWiderThanTable)
        {
          // 3.528e-05 converts millipoints to centimetres.
          Logger.getLogger().warning(table.getXMLLocation() + " fo:table element has fixed width fo:table-column attributes equalling '" +
            System.Math.Round(total_widths_mps*3.528e-05f,4) + "cm', available space is only '" + System.Math.Round(remainder*3.528e-05f,4) + "cm'");
        }
      }
    }

    // check the unlikely scenario that there is no space left for the proportional columns
    int remaining_width = remainder - total_widths_mps;
    // A negative remaining width leaves no space for the proportional columns.
    if (remaining_width < 0)
    {
      if(proportionalWidths.Count > 0)
      {
        Logger.getLogger().warning("table element has fixed width table-column attributes equalling '" + total_widths_mps +
          "', available space is only '" + remainder + "' and proportional width columns have no available space");
      }
      remaining_width = 0;
    }

    // assign widths to the proportional width columns
    if (proportionalWidths.Count > 0)
    {
      // get the total proportions
      float	total_proportions = 0;
      foreach (FOTableColumn tableColumn in proportionalWidths)
      {
        string	raw_value = tableColumn.get(Ids.COLUMN_WIDTH).getString(tableColumn);

        try
        {
          float	value = System.Convert.ToSingle(r3.execute(raw_value).value(0, 1),ByteHelper.NZFormat);
          tableColumn.setProportion(value);
          total_proportions += value;
        }
        catch(System.Exception)
        {
          // A column whose weight cannot be read keeps its earlier proportion but does not count
          // towards the total.
          Logger.getLogger().severe("Failed to extract column proportion from '"+raw_value+"'");
        }
      }

      // set the column width to (width attribute/total width attribute)*available width
      if (total_proportions > 0)
      {
        foreach (FOTableColumn tableColumn in proportionalWidths)
        {
          float	ratio = tableColumn.getProportion() / total_proportions;
          if(tableColumn.getCorrectColumnNumberZeroBased() < columnWidths.Length)
          {
            // The result is truncated, so the widths can add up to slightly less than the
            // remaining width.
            columnWidths[tableColumn.getCorrectColumnNumberZeroBased()] = (int)(ratio * remaining_width);
          }
        }
      }
    }
    return columnWidths;
  }
}
