/*
 * Computes automatic table column widths from content. calcColumnWidthsImpl has calculateData fill
 * one AutoData per column, first from table-column widths and then from a limited number of header
 * and body rows through consider. Each column then starts at its longest word, its specified
 * minimum or a configured floor, whichever is largest. Columns whose full text is wider grow
 * toward that text width, and leftover space is shared equally. When the columns overflow, the
 * widest ones are shrunk instead. When the data is empty or the result cannot be made to fit, the
 * shared abort flag switches every column to an equal share.
 */
using System.Text;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.renderer;

using ibex4.utils.helpers;

namespace ibex4.utils.columnwidthcalcs;

class ColumnWidthCalculatorAuto: IColumnWidthCalculator
{

  /// <summary>
  /// Reset at the start of each calcColumnWidthsImpl call. Once set, every column gets an equal
  /// share.
  /// </summary>
  private bool	m_abort_auto_format_use_proportional = false;
  /// <summary>
  /// Rebuilt by calculateData on each calculation. It must exist before getValuesFromTableColumns
  /// or consider write into it.
  /// </summary>
  private AutoData[] m_data;


  /// <summary>
  /// Copies non-auto column-width values into both the specified minimum and the specified maximum
  /// of their column. A column without column-number takes the number after the previous one, so an
  /// explicit 3 followed by an unnumbered column gives 3 and then 4. An out-of-range number is
  /// logged and treated as 1.
  /// </summary>
  private void getValuesFromTableColumns(ExtendedList<object> columns,int col_count, FOTable table)
  {
    int next_column_number_one_based = 1;
    foreach(FOTableColumn tableColumn in columns)
    {
      int column_number_one_based = next_column_number_one_based;
      if(tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER))
      {
        column_number_one_based = tableColumn.get(Ids.COLUMN_NUMBER).getInteger(tableColumn);
      }
      if(column_number_one_based < 1 || column_number_one_based > col_count)
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("table-column").Append(" element has invalid ")
          .Append(Ids.names[200])
          .Append(" attribute '").Append(column_number_one_based).Append("'");
        Logger.getLogger().warning(sb.ToString());
        column_number_one_based = 1;
      }

      int column_index_zero_based = column_number_one_based-1;


      if(tableColumn.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH))
      {
        Property property = tableColumn.get(Ids.COLUMN_WIDTH);

        if(property != null)
          if(!property.getIsAuto(tableColumn))
          {
            if(column_index_zero_based >= 0 && column_index_zero_based < m_data.Length)
            {
              m_data[column_index_zero_based].maximum_width_specified = property.getMps(table);
              m_data[column_index_zero_based].minimum_width_specified = m_data[column_index_zero_based].maximum_width_specified;
            }
          }
      }
      next_column_number_one_based = column_number_one_based + 1;
    }
  }

  /// <summary>
  /// Resets the per-column data, with maximum_width set to the available width. It then reads table
  /// columns, header rows (only when that setting is positive) and body rows. Body rows count
  /// against one budget across all bodies: with a limit of 10 and a first body of 6 rows, the
  /// second body may add only 4.
  /// </summary>
  private void calculateData(FRenderingContext rc, FOTable table, int widthLessIndents, int col_count)
  {
    m_data = new AutoData[col_count];
    for (int i = 0; i < col_count; ++i)
    {
      m_data[i] = new AutoData();
      m_data[i].maximum_width = widthLessIndents;
    }

    ExtendedList<object> table_columns = table.getColumns();
    if(!ExtendedList<object>.empty(table_columns))
    {
      getValuesFromTableColumns(table_columns,col_count,table);
    }

    if(rc.Settings.AutoLayoutHeaderRowsToConsider > 0)
    {
      FOTableHeader header = table.getHeader();
      if(header != null)
        consider(rc,header,rc.Settings.AutoLayoutHeaderRowsToConsider);
    }

    if(m_abort_auto_format_use_proportional)
    {
      return;
    }

    int total = 0;
    foreach(FOTableBody body in table)
    {
      body.calcTraits();
      total += consider(rc,body,rc.Settings.AutoLayoutBodyRowsToConsider-total);
      if(total >= rc.Settings.AutoLayoutBodyRowsToConsider)
      {
        return;
      }

      if(m_abort_auto_format_use_proportional)
      {
        return;
      }
    }
  }

  public int[] calcColumnWidthsImpl(FRenderingContext rc, FOTable table,int available_width_less_indents, int colCount)
  {
    m_abort_auto_format_use_proportional = false;
    int[] column_widths_array = new int[colCount];
    int sum_of_minimum_widths = 0;
    int sum_of_all_words = 0;

    if(!m_abort_auto_format_use_proportional)
    {
      this.calculateData(rc, table, available_width_less_indents, colCount);
      for(int column_index = 0; column_index < colCount; ++column_index)
      {
        int minimum_width = 0;
        minimum_width = System.Math.Max(minimum_width, m_data[column_index].minimum_width_specified);
        minimum_width = System.Math.Max(minimum_width, m_data[column_index].longest_word_mps);
        // The configured minimum is in points and is converted here, so no column starts below it
        // or below its longest word.
        column_widths_array[column_index] = System.Math.Max(minimum_width, rc.Settings.AutoLayoutMinWidthPts * FOPropertyLength.FACTOR_FROM_PT_TO_MILLIPOINT);

        // Only specified minimums are summed here; the real minimums replace them in the expand
        // pass below.
        sum_of_minimum_widths += m_data[column_index].minimum_width_specified;
        sum_of_all_words += m_data[column_index].all_words_mps;
      }
    }

    // deal with an empty table
    if (m_data == null || m_data.Length == 0)
    {
      m_abort_auto_format_use_proportional = true;
    }

    // determine if there is any width or colspan information
    bool have_got_complete_information = false;
    // Looks for a fully loaded row whose cells all have fixed widths and colspan 1. A row that is
    // not loaded ends the scan of that body. If such a row is found, expansion below is skipped
    // and the starting widths are returned.
    if (!m_abort_auto_format_use_proportional && sum_of_minimum_widths < available_width_less_indents && table.getRowCountInAllBodies() > 0)
    {
      foreach(FOTableBody tb in table)
      {
        if (have_got_complete_information)
          break;
        foreach(FOTableRow row in tb)
        {
          if (have_got_complete_information)
            break;
          if (row != null)
          {
            // if we have a row, but the row is somehow not loaded
            if (!row.getCompletelyLoaded())
            {
              break;
            }
            have_got_complete_information = row.allCellsHaveFixedWidthColspanEqualsOne();
            if (have_got_complete_information)
              break;
          }
        }
      }
    }

    if (!m_abort_auto_format_use_proportional && sum_of_minimum_widths < available_width_less_indents && !have_got_complete_information)
    {
      int distribution;
      sum_of_minimum_widths = 0;

      # region //(4.59.2)
      // Marks the columns whose full text exceeds their starting width. The sum is rebuilt from
      // the actual starting widths.
      for (int i = 0; i < m_data.Length; ++i)
	    {
        if (m_data[i].all_words_mps > column_widths_array[i])
        {
          sum_of_minimum_widths += column_widths_array[i];
          m_data[i].expand = true;
        }
        else
        {
          sum_of_minimum_widths += column_widths_array[i];
          m_data[i].expand = false;
        }
      }
      # endregion

      // local variable used below
      int wasted_width = System.Math.Max(0, available_width_less_indents - sum_of_minimum_widths);

      # region //(4.59.3)
      for (int i = 0; i < colCount; ++i)
      {
        if (m_data[i].expand)
        {
          // Spare space is shared in proportion to each column's full text width and capped at
          // that width. Example: with 100000 spare and 400000 total text, a column with 100000 of
          // text starting at 20000 gets 25000 more, giving 45000.
          float distribution_factor = (float)m_data[i].all_words_mps / sum_of_all_words;
          int corrected_width = (int)(wasted_width * distribution_factor) + column_widths_array[i];
          if (corrected_width > m_data[i].all_words_mps)
          {
            corrected_width = m_data[i].all_words_mps;
          }
          column_widths_array[i] = corrected_width;
        }
      }
      # endregion

      # region share out the what remains space left
      // subtract the column widths
      int remaining_unused_ipd = available_width_less_indents;
      // Integer division drops any remainder: 10 spare over 3 columns adds 3 to each.
      for (int col = 0; col < column_widths_array.Length; ++col)
      {
        remaining_unused_ipd -= column_widths_array[col];
      }

      // there is unused space, share it equally amongst the columns
      if (remaining_unused_ipd > 0 && column_widths_array.Length != 0)
      {
        remaining_unused_ipd = remaining_unused_ipd / column_widths_array.Length;
        for (int col = 0; col < column_widths_array.Length; ++col)
        {
          column_widths_array[col] += remaining_unused_ipd;
        }
      }
      # endregion
      # region //ibex-3.18.2 // gradually reduce the widest column until it fits on the page
      else if (remaining_unused_ipd < 0)
      {
        // Each attempt recomputes the total and trims every column wider than the percentage
        // threshold by a quarter of its width until the overflow is used up. If no column exceeds
        // the threshold, the threshold drops by one point. Falling below 2 percent, or using up
        // 100 attempts, gives up and forces equal widths.
        float	max_pct_table_block_ipd_a_column_can_use = rc.Settings.AutoLayoutOnOverflowReduceIfWiderThanPct;
        int max_attempts = 100;
        bool overflow_removed = false;

        for(int attempt = 0;attempt < max_attempts; ++attempt)
        {
          // recalculate the overflow
          int total_width = 0;
          for (int i = 0; i < column_widths_array.Length; ++i)
          {
            total_width += column_widths_array[i];
          }

          int available_overflow = total_width - available_width_less_indents;
          if (available_overflow <= 0)
          {
            overflow_removed = true;
            break;
          }

          ExtendedList<int> to_reduce_list = new ExtendedList<int>();
          for (int i = 0; i < column_widths_array.Length; ++i)
          {
            if ((float)column_widths_array[i] / total_width * 100 > max_pct_table_block_ipd_a_column_can_use)
            {
              to_reduce_list.push_back(i);
            }
          }

          if (to_reduce_list.empty())
          {
            max_pct_table_block_ipd_a_column_can_use -= 1;
            if (max_pct_table_block_ipd_a_column_can_use < 2)
              break;
            continue;
          }

          // spread the available overflow amongst the columns
          foreach(int idx in to_reduce_list)
          {
            // Example: a 200000 column with 30000 overflow left loses 30000, not 50000, and the
            // loop stops.
            int this_column_overflow = (int)(column_widths_array[idx] * 0.25f);
            if(this_column_overflow > available_overflow)
              this_column_overflow = available_overflow;
            column_widths_array[idx] -= this_column_overflow;
            available_overflow -= this_column_overflow;
            if(available_overflow <= 0)
              break;
          }

        }
        // if we were unable to reduce the overflow then use proportional columns
        if (!overflow_removed)
          m_abort_auto_format_use_proportional = true;

        # region // abort if we have very narrow columns
        // Any column narrower than the table font size times the multiplier forces equal widths,
        // even if the overflow was removed.
        distribution = table.get(Ids.FONT_SIZE).getMps(table);
        distribution *= rc.Settings.AutoFormatMinWidthMultipler;
        for (int i = 0; i < column_widths_array.Length; ++i)
        {
          if (column_widths_array[i] < distribution)
          {
            m_abort_auto_format_use_proportional = true;
          }
        }
        # endregion
      }
      # endregion
    }

    if (m_abort_auto_format_use_proportional)
    {
      int width = available_width_less_indents;
      if (colCount == 0)
        width = 0;
      else
        width = width / colCount;
      for (int col = 0; col < colCount; ++col)
        column_widths_array[col] = width;
    }
    return column_widths_array;
  }

  /// <summary>
  /// Spreads a spanning cell's values evenly over its columns using integer division. Example: a
  /// colspan 3 cell with a 90000 longest word gives 30000 per column. A colspan of 1 or less leaves
  /// the values unchanged.
  /// </summary>
  public static void divideAutoDataByColspan(AutoData cell_data,int colspan)
  {
    if(colspan > 1)
    {
      cell_data.all_words_mps /= colspan;
      cell_data.longest_word_mps /= colspan;
      cell_data.maximum_width_specified /= colspan;
      cell_data.minimum_width_specified /= colspan;
    }
  }

  /// <summary>
  /// Merges at most maxRowsToConsider rows of one body into m_data, keeping the largest value per
  /// field and column, and returns the number of rows used. It stops after a row whose cells are
  /// all fixed width with colspan 1. A limit of zero or less reads no cells.
  /// </summary>
  private int consider(FRenderingContext rc,FOTableBody body,int maxRowsToConsider)
  {
    int rows = 0;
    foreach (FOTableRow row in body)
    {
      row.calcTraits();
      if(rows >= maxRowsToConsider)
        break;
      ++rows;

      // get all the cells in the row
      foreach (FOTableCell cell in row)
      {
        int ccln = cell.getColumnNumberLowestZeroBased();
        int colspan = cell.getColspan();
        if(ccln >= 0 && ccln < m_data.Length)
        {
          // get the width and longest word for the column
          AutoData cell_data = cell.getCalculateAutoData(rc,0);
          int	inline_bpsum = cell.getBorderAndPaddingInline();
          // Border and padding are added before dividing by colspan.
          cell_data.longest_word_mps += inline_bpsum;

          colspan = System.Math.Max(1,colspan);
          divideAutoDataByColspan(cell_data,colspan);

          // consider each of the spanned columns
          for (int column = ccln; column < m_data.Length && column < ccln+colspan; ++column)
          {
            m_data[column].maximum_width_specified = System.Math.Max(m_data[column].maximum_width_specified,cell_data.maximum_width_specified);
            m_data[column].minimum_width_specified = System.Math.Max(m_data[column].minimum_width_specified,cell_data.minimum_width_specified);
            m_data[column].all_words_mps = System.Math.Max(m_data[column].all_words_mps,cell_data.all_words_mps);
            m_data[column].longest_word_mps = System.Math.Max(m_data[column].longest_word_mps,cell_data.longest_word_mps);
          }
        }
      }

      if(row.allCellsHaveFixedWidthColspanEqualsOne())
        break;
    }
    return rows;
  }
}
