/*
 * Works out the collapsed-border model for one table body in left-to-right tables: for every cell
 * edge it picks one winning border from the cell, its row, its column, the body and the table
 * (and, where given, header or footer rows) and writes that border into the cells. The main
 * collapse entry takes up to SUBSET_SIZE rows at a time. setupArrays lays them into a
 * row-by-column grid in which a spanning cell fills every slot it covers, and resolve then walks
 * that grid. For each cell edge, one of the resolve*Border methods gathers candidate sides into a
 * shared list and resolveCell chooses the winner. The two-row collapse overloads reuse the same
 * grid and the bottom-border logic to join the last row of one part to the first row of the next.
 * All resolve methods share the scratch lists and the grid, so each call must finish before
 * another starts.
 */
using ibex4.constants;
using ibex4.renderer;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.collections;
using System;

namespace ibex4.utils.borderresolvers
{
    /// <summary>
    /// Holds per-body grid and candidate state; one instance is built per table body and keeps
    /// state between successive collapse calls on that body.
    /// </summary>
    internal class CollapsedBorderResolverLTR : CollapsedBorderResolver
    {
        /// <summary>
        /// Number of rows placed into the grid and resolved per collapse call.
        /// </summary>
        private const int SUBSET_SIZE = 30;
        private FRenderingContext? _myrc;
        private FOTable? _table;
        private FOTableBody? _body;
        /// <summary>
        /// Column count from the table; it bounds every column loop and decides which cells touch
        /// the table's right edge.
        /// </summary>
        private int _highest_column_number_discovered;
        /// <summary>
        /// Scratch list for resolveCell: candidates sharing the largest width seen so far and,
        /// among those, the highest style.
        /// </summary>
        private ExtendedList<object> _borders_having_same_max_width = new ExtendedList<object>();
        /// <summary>
        /// Candidate sides for the edge being resolved; each resolve*Border method clears it first,
        /// fills it through addSideIfNotNone, and resolveCell reads it.
        /// </summary>
        private ExtendedList<object> _candidates = new ExtendedList<object>();
        /// <summary>
        /// Scratch list for resolveCell holding the tied candidates that have the best style.
        /// </summary>
        private ExtendedList<object> _bordersWithBestStyle = new ExtendedList<object>();
        /// <summary>
        /// Table columns keyed by zero-based column number; looked up per column to add column
        /// borders as candidates.
        /// </summary>
        private ExtendedMap<int, FOTableColumn> _columns = new ExtendedMap<int, FOTableColumn>();
        /// <summary>
        /// Grid of row number to column number to the cell covering that slot; a cell with rowspan
        /// 2 and colspan 3 appears in six slots.
        /// </summary>
        private ExtendedMap<int, ExtendedMap<int, FOTableCell>> _grid = new ExtendedMap<int, ExtendedMap<int, FOTableCell>>();
        /// <summary>
        /// Row objects by row number, used to read row borders and the row below a cell.
        /// </summary>
        private ExtendedMap<int, FOTableRow> _rows_by_row_number_map = new ExtendedMap<int, FOTableRow>();
        /// <summary>
        /// Row number up to which collapse treats rows as done; calls with a smaller row index
        /// return at once.
        /// </summary>
        private int _count_of_rows_already_resolved;
        private ObjectWithAttributes? _table_borders;
        private ObjectWithAttributes? _body_borders;
        private int _total_rows_in_current_body;

        /// <summary>
        /// Tie-break order for candidates equal in width and style: the first source in this list
        /// that has a candidate wins, so a cell border beats a row border, which beats column, body
        /// and table.
        /// </summary>
        private static EBorderCollapsedFrom[] _sourcePrecedence = new EBorderCollapsedFrom[]
        {
            EBorderCollapsedFrom.Cell,
            EBorderCollapsedFrom.Row,
            EBorderCollapsedFrom.Column,
            EBorderCollapsedFrom.Body,
            EBorderCollapsedFrom.Table
        };

        /// <summary>
        /// Builds the column map and row count for one body. Table traits are calculated only when
        /// a table parent is passed; columns sharing a zero-based number overwrite each other, so
        /// the last one wins.
        /// </summary>
        public CollapsedBorderResolverLTR(FRenderingContext rc, ObjectWithAttributes? table_parent, FOTable table, FOTableBody body)
        {
            this._myrc = rc;
            this._table = table;
            this._body = body;
            if (table_parent != null)
            {
                this._table.calcTraits();
            }

            _table_borders = _table;
            _highest_column_number_discovered = _table.getHighestColumnNumberDiscovered();
            _columns.Clear();
            if (_table != null)
            {
                ExtendedList<object> columns = _table.getColumns();
                if (!ExtendedList<object>.empty(columns))
                {
                    foreach (FOTableColumn c in columns)
                    {
                        int numi = c.getCorrectColumnNumberZeroBased();
                        this._columns[numi] = c;
                    }
                }
            }

            _body_borders = _body;
            // Body row count, used later to tell whether a grid row is the body's last row.
            _total_rows_in_current_body = _body.size();
        }

        /// <summary>
        /// Same set-up as the other constructor but never calls calcTraits on the table.
        /// </summary>
        public CollapsedBorderResolverLTR(FRenderingContext rc, FOTable table, FOTableBody body)
        {
            this._myrc = rc;
            this._table = table;
            this._body = body;
            _table_borders = _table;
            _highest_column_number_discovered = _table.getHighestColumnNumberDiscovered();
            _columns.Clear();
            if (_table != null)
            {
                ExtendedList<object> columns = _table.getColumns();
                if (!ExtendedList<object>.empty(columns))
                {
                    foreach (FOTableColumn c in columns)
                    {
                        int numi = c.getCorrectColumnNumberZeroBased();
                        this._columns[numi] = c;
                    }
                }
            }

            _body_borders = _body;
            _total_rows_in_current_body = _body.size();
        }

        /// <summary>
        /// Resolves one batch of rows starting at row_index, unless that index falls below the
        /// already-resolved mark. Trace: with 50 body rows, row_index 0 fills and resolves rows 0
        /// to 29 and moves the mark to 29, so calls for rows 1 to 28 return early; row_index 29
        /// then resolves rows 29 to 49, so both batches visit row 29. Finally it flags the table as
        /// having collapsed borders.
        /// </summary>
        public override void collapse(ExtendedList<FOTableRow> rows, int row_index, FOTableHeader? header, FOTableFooter? footer, bool is_first_body, bool is_last_body )
        {
            FOTableRow row = rows.getAt(row_index); // lazily get, and if it does not exist, it gets extended

            if ( row_index < _count_of_rows_already_resolved )
            {
                return;
            }
            // The grid must be filled before resolve, because resolve reads neighbouring slots
            // (above, left, right, below) to decide which edges a cell owns.
            setupArrays(rows, row_index);
            resolve(rows, row_index, header, footer, is_first_body, is_last_body);
            _count_of_rows_already_resolved += SUBSET_SIZE - 1;
            _table.setBordersCollapsedToCells(true);
        }

        /// <summary>
        /// Appends empty column maps until the grid holds new_max_rows rows; it never shrinks the
        /// grid or overwrites existing rows.
        /// </summary>
        private void expand_grid(int new_max_rows, int max_cols)
        {
            if (_grid.size() < new_max_rows)
            {
                for (int index3 = _grid.size(); index3 < new_max_rows; index3++)
                {
                    _grid[index3] = new ExtendedMap<int, FOTableCell>();
                }
            }
        }

        /// <summary>
        /// Places the cells of the current batch into the grid. First it maps up to SUBSET_SIZE
        /// rows by row number and calculates their traits; then, for each row from row_index, it
        /// writes every cell into each slot of its row and column span, growing the grid when a
        /// rowspan reaches past the batch.
        /// </summary>
        private void setupArrays(ExtendedList<FOTableRow> rows, int row_index)
        {
            _body.setBordersCollapsedToCells(true);

            int max_cols = _highest_column_number_discovered;
            // Batch end, capped at the body size; for example, mark 29 with 40 rows gives min(59,
            // 40) = 40.
            int max_rows = Math.Min(_count_of_rows_already_resolved + SUBSET_SIZE, _body.size());

            for ( int i = row_index, j=0; i<rows.size() && j<SUBSET_SIZE; i++, j++)
            {
                FOTableRow row = rows.getAt(i);
                // Rows are keyed from the already-resolved mark, so the first row of this batch
                // gets key _count_of_rows_already_resolved.
                _rows_by_row_number_map.setObject(_count_of_rows_already_resolved + j, row);
                row.calcTraits();
            }

            expand_grid((max_rows), max_cols);
      
            // it is used the row_index of the last resolution; the previous subset (of SUBSET_SIZE) is not resolved
            for (int i = max_rows, j=row_index; j < i; j++)
            {
                FOTableRow row = _rows_by_row_number_map.get(j);
                if (row != null)
                {

                    foreach (FOTableCell cell in row)
                    { // traverse row cells
                        cell.calcTraits();
                        int lowest_col_num = cell.getColumnNumberLowestZeroBased();
                        int highest_col_num = cell.getColumnNumberHighestZeroBased();
                        int spans_x_rows = cell.getRowspan();
                        // Last row covered by the cell; a cell on row 28 with rowspan 4 gives 31.
                        int max_row_number = j + spans_x_rows - 1;

                        // A rowspan past the batch end grows the grid and the batch: in the
                        // example above, with max_rows 30, the grid grows to 32 rows and max_rows
                        // becomes 32, so the spanned rows still get the cell.
                        if (max_row_number >= max_rows)
                        {
                            expand_grid((max_row_number + 1), max_cols);
                            max_rows = max_row_number + 1;
                        }
                        // Stores the first and last covered rows on the cell; resolve uses them to
                        // decide on which rows the bottom and left edges are resolved.
                        cell.setRowNumberOfFirstRow(j);
                        cell.setRowNumberOfLastRow((j + cell.getRowspan() - 1));

                        for (int row_covered = j; row_covered <= max_row_number && row_covered < max_rows; row_covered++)
                        {
                            // Columns at or past the table's highest discovered column are not
                            // placed in the grid.
                            for (int ic = lowest_col_num; ic <= highest_col_num && ic < max_cols; ic++)
                            {
                                ExtendedMap<int, FOTableCell> cells2 = getGridCellsForRow(row_covered, true);
                                cells2[ic] = cell;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns the column map for a grid row. A negative row gives null; a missing row gives
        /// null unless insert is true, in which case an empty map is created and stored.
        /// </summary>
        private ExtendedMap<int, FOTableCell>? getGridCellsForRow(int row_covered, bool insert)
        {
            if ( row_covered < 0 )
            {
                return null;
            }

            ExtendedMap<int, FOTableCell> result = _grid.get(row_covered);
            if ( result == null )
            {
                if ( !insert )
                {
                    return null;
                }

                result = new ExtendedMap<int, FOTableCell>();
                _grid.setObject(row_covered, result);
                
            }

            return result;
        }

        /// <summary>
        /// Walks each grid row of the batch and each column slot, and decides which edges of the
        /// covering cell to resolve there: the top only where the cell starts, the bottom only on
        /// its last row, the left only at its first slot on its first row, and the right only at
        /// its highest column. This way each edge of a spanning cell is handled once per grid slot
        /// along that edge.
        /// </summary>
        private void resolve(ExtendedList<FOTableRow> rows, int row_index, FOTableHeader? header, FOTableFooter? footer, bool is_first_body, bool is_last_body )
        {
            int max_cols = _highest_column_number_discovered;

            int max_rows = Math.Min(_count_of_rows_already_resolved + SUBSET_SIZE, _body.size());
            for ( int j = row_index; j < max_rows; ++j )
            {
                ExtendedMap<int, FOTableCell> cells = getGridCellsForRow(j, false);
                // determines if there will be borders for this table after a table split
                bool table_border_is_retained = _table.GetRetainAfterBorderOnSplit() || _table.getIsTrailingPart() || !_table.getHasBeenSplit();
                FOTableRow row = (FOTableRow)_rows_by_row_number_map.getObject(j);
                bool rtl = row.getRTL(); // needed to set borders-from-columns on cells 
                // True only for the body's final row; it lets body, table and column bottom
                // borders compete.
                bool is_last_row_of_body = (j+1 == _total_rows_in_current_body);

                // Row borders are compared against the cell's borders below, so the row is marked
                // as collapsed too.
                row.setBordersCollapsedToCells(true); // used t determine if the table has collapsed borders
                ObjectWithAttributes row_borders = row;

                for ( int i = 0; i < max_cols; ++i )
                {
                    // Slots with no cell are skipped, so no edge is resolved for them.
                    FOTableCell cell = (FOTableCell)cells.getObject(i);
                    if ( cell != null )
                    {
                        ObjectWithAttributes cell_borders = cell;
                        bool cell_is_on_first_row = false; // cell is at the upper border for the body, or 
                        bool cell_starts_on_this_row = false; // only needed to decide whether to call 'resolveLeft()'
                        // On grid row 0 every cell counts as starting here and as lying on the
                        // body's first row, which lets table and column top borders compete.
                        if ( j == 0 )
                        {
                            cell_starts_on_this_row = true;
                            cell_is_on_first_row = true;
                        } else
                        {
                            ExtendedMap<int, FOTableCell> cells_prev_row = getGridCellsForRow(j - 1, false);
                            if ( cells == null )
                            {
                                cell_starts_on_this_row = true;
                            } else if ( cells_prev_row.getObject(i ) == null )
                            {
                                cell_starts_on_this_row = true;
                            }
                        }

                        if ( cell_starts_on_this_row )
                        {
                            resolveTopBorder(cell, is_first_body, cell_is_on_first_row, row_borders, cell_borders, header, i, rtl);
                        }

                        bool cell_ends_on_this_row = false; // only needed to decide whether to call 'resolveBottomBorder()'
                        // A cell with rowspan 1 always ends on its own row; otherwise the last row
                        // stored by setupArrays decides.
                        if ( cell.getRowspan() == 1 )
                        {
                            cell_ends_on_this_row = true;
                        } else
                        {
                            if ( j == cell.getRowNumberOfLastRow() )
                            {
                                cell_ends_on_this_row = true;
                            }
                        }

                        if ( cell_ends_on_this_row )
                        {
                            resolveBottomBorder(cell, is_last_row_of_body, is_last_body, j, i, row_borders, cell_borders, footer, max_rows, table_border_is_retained, rtl);
                        }

                        bool cell_starts_at_this_column = false;
                        // The left edge is resolved once, on the cell's first row, either at
                        // column 0 or where the slot to the left is empty.
                        if ( j == cell.getRowNumberOfFirstRow() )
                        { // first row spanned
                            if ( i == 0 )
                            { // first column
                                cell_starts_at_this_column = true;
                            } else if ( cells.getObject(i - 1) == null )
                            { // colspanned
                                cell_starts_at_this_column = true;
                            }
                        }

                        if ( cell_starts_at_this_column )
                        {
                            resolveLeft(cell, j, i, row_borders, cell_borders, max_rows, rtl);
                        }

                        // Only the slot at the cell's highest column resolves its right edge, so a
                        // cell spanning columns 2 to 4 does this at column 4.
                        if ( cell.getColumnNumberHighestZeroBased() == i )
                        {
                            resolveRightBorder(cell, j, i, row_borders, cell_borders, max_rows, max_cols, row, cells, rtl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the cell's border on the requested side as a cell-sourced candidate; any other
        /// side value falls back to Left.
        /// </summary>
        private SideLTR getCellBorderForRotatedCell(EBorderSide required, ObjectWithAttributes cell_borders)
        {
            switch ( required )
            {
                case EBorderSide.Top:
                    return new SideLTR(cell_borders, EBorderSide.Top, EBorderCollapsedFrom.Cell);
                case EBorderSide.Bottom:
                    return new SideLTR(cell_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Cell);

                case EBorderSide.Left:
                    return new SideLTR(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);

                case EBorderSide.Right:
                    return new SideLTR(cell_borders, EBorderSide.Right, EBorderCollapsedFrom.Cell);
                default:
                    return new SideLTR(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);
            }
        }

        /// <summary>
        /// Same as the two-argument form, but top and bottom sides also carry the column offset
        /// inside the cell, so a spanning cell can have a different border on each column it
        /// covers; left and right ignore the offset.
        /// </summary>
        private SideLTR getCellBorderForRotatedCell(EBorderSide required, ObjectWithAttributes cell_borders, int column_offset)
        {
            switch ( required )
            {
                case EBorderSide.Top:
                    return new SideLTR(cell_borders, EBorderSide.Top, EBorderCollapsedFrom.Cell, column_offset);
                case EBorderSide.Bottom:
                    return new SideLTR(cell_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Cell, column_offset);

                case EBorderSide.Left:
                    return new SideLTR(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);

                case EBorderSide.Right:
                    return new SideLTR(cell_borders, EBorderSide.Right, EBorderCollapsedFrom.Cell);
                default:
                    return new SideLTR(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);
            }
        }
        /// <summary>
        /// Collects top-edge candidates, in this order: body top, table top (first body only),
        /// column top (first body only), header bottom, row top, then cell top. resolveCell then
        /// picks one with no adjacent cell, so the winner's full width goes to this cell.
        /// </summary>
        private void resolveTopBorder(FOTableCell cell, bool is_first_body, bool is_first_row, ObjectWithAttributes? row_borders, ObjectWithAttributes? cell_borders, ObjectWithAttributes? header_borders, int colNum, bool rtl)
        {

            _candidates.clear();
            addSideIfNotNone(new SideLTR(_body_borders, EBorderSide.Top, EBorderCollapsedFrom.Body));

            if ( is_first_body )
            {
                // The table top competes only when the table has no top padding, the body is not a
                // footer, there is no separate header (unless this body is the header), the part
                // is not a trailing split part that drops its before border, and the cell lies on
                // the first row.
                if ( _table_borders.padding_top == 0 )
                {
                    bool borderFromTableCanBeApplied = true;
                    if ( _table.getHasBeenSplit() && !_table.getIsLeadingPart() && !_table.getRetainBeforeBorderOnSplit() )
                    {
                        borderFromTableCanBeApplied = false;
                    }

                    if ( !(_body is FOTableHeader) && _table.getHeaderForBorderCollapse() != null )
                    {
                        borderFromTableCanBeApplied = false;
                    }

                    if ( _body is FOTableFooter )
                    {
                        borderFromTableCanBeApplied = false;
                    }

                    if ( borderFromTableCanBeApplied && is_first_row )
                    {
                        addSideIfNotNone(
                            new SideLTR(_table_borders, EBorderSide.Top, EBorderCollapsedFrom.Table));
                    }

                }

                if ( _columns != null )
                {
                    FOTableColumn column = (FOTableColumn)_columns.getObject(colNum);
                    if ( column != null )
                    {
                        addSideIfNotNone(new SideLTR(column, EBorderSide.Top, EBorderCollapsedFrom.Column));
                    }
                }
            }

            if ( header_borders != null )
            {
                addSideIfNotNone(new SideLTR(header_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Row));
            }

            // The row top counts only when the row has no top padding.
            if ( row_borders.padding_top == 0 )
            {
                addSideIfNotNone(new SideLTR(row_borders, EBorderSide.Top, EBorderCollapsedFrom.Row));
            }

            addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Top, cell_borders));

            resolveCell(cell, EBorderSide.Top, null, colNum, rtl);

        }

        /// <summary>
        /// Resolves only the bottom edges of one row's cells, treating the row as the last row of
        /// the last body. Row number 0 with max_rows 0 stops any lookup of a row below, so each
        /// winner goes to the cell at full width. Each column a cell spans is done separately, then
        /// the cell's block-progression size is recalculated because border widths changed.
        /// </summary>
        public void resolveAfterBorderOnly(FOTableRow row, FOTableFooter? footer, bool table_border_is_repeated, bool rtl)
        {
            if ( row.empty() )
            {
                return;
            }

            foreach ( FOTableCell cell in row )
            {
                for ( int colNum = cell.getColumnNumberLowestZeroBased();
                colNum <= cell.getColumnNumberHighestZeroBased();
                colNum++ )
                {
                    resolveBottomBorder(cell, true, true, 0, colNum, row, cell, footer, 0, table_border_is_repeated, rtl);
                    cell.recalculateOwnBlockProgressionDimension(_myrc);
                }
            }
        }

        /// <summary>
        /// Resolves only the top edges of one row's cells, as the first row of the first body,
        /// column by column, and recalculates each cell's block-progression size afterwards.
        /// table_border_is_repeated is not passed on.
        /// </summary>
        public void resolveBeforeBorderOnly(FOTableRow row, FOTableHeader? header, bool table_border_is_repeated, bool rtl)
        {
            if ( row.empty() )
            {
                return;
            }

            foreach ( FOTableCell cell in row )
            {
                for ( int colNum = cell.getColumnNumberLowestZeroBased();
                colNum <= cell.getColumnNumberHighestZeroBased();
                colNum++ )
                {
                    resolveTopBorder(cell, true, true, row, cell, header, colNum, rtl);
                    cell.recalculateOwnBlockProgressionDimension(_myrc);
                }
            }

        }

        /// <summary>
        /// Collects bottom-edge candidates: body, table and column bottoms on the body's last row
        /// only; then row bottom, cell bottom, and the top of the row below and of the cell below
        /// when the next row lies inside max_rows. Passing the cell below to resolveCell splits the
        /// winning width between the two cells.
        /// </summary>
        private void resolveBottomBorder(FOTableCell cell, bool is_last_row_in_body, bool is_last_body, int row_num, int col_num, 
            ObjectWithAttributes? row_borders, ObjectWithAttributes? cell_borders, ObjectWithAttributes? footer_borders, 
            int max_rows, bool table_border_is_repeated, bool rtl )
        {
            _candidates.clear();

            if ( is_last_row_in_body )
            {
                addSideIfNotNone(new SideLTR(_body_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Body));
                if ( is_last_body )
                {
                    // The table bottom competes only when it is retained for this part, the table
                    // has no bottom padding, there is no footer or this body is the footer, and
                    // the body is not a header.
                    if ( table_border_is_repeated )
                    {
                        if ( _table_borders.padding_bottom == 0 )
                        {
                            if ( footer_borders == null || _body is FOTableFooter )
                            {
                                if ( !(_body is FOTableHeader) )
                                {
                                    addSideIfNotNone(
                                        new SideLTR(_table_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Table));
                                }
                            }
                        }
                    }
                }

                if ( _columns != null && _columns.size() > 0 )
                {
                    FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                    if ( column != null )
                    {
                        addSideIfNotNone(new SideLTR(column, EBorderSide.Bottom, EBorderCollapsedFrom.Column));
                    }
                }
            }

            if ( row_borders.padding_bottom == 0 )
            {
                addSideIfNotNone(new SideLTR(row_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Row));
            }

            // The cell's own bottom counts unless the cell was split and this is its leading part
            // that does not keep its after border.
            if ( cell.getHasBeenSplit() == false )
            {
                addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if ( !cell.getIsLeadingPart() )
            {
                addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if ( cell.GetRetainAfterBorderOnSplit() )
            {
                addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            }

            FOTableCell adjacent_cell_below = null;
            if ( row_num + 1 < max_rows )
            {
                FOTableRow row_below = (FOTableRow)_rows_by_row_number_map.getObject((row_num + 1));
                if ( row_below != null )
                {
                    addSideIfNotNone(new SideLTR(row_below, EBorderSide.Top, EBorderCollapsedFrom.Row));
                    ExtendedMap<int, FOTableCell> cells = getGridCellsForRow(row_num + 1, false);
                    if ( cells != null )
                    {
                        adjacent_cell_below = (FOTableCell)cells.getObject(col_num);
                        if ( adjacent_cell_below != null )
                        {
                            // Column position inside the cell below; for a cell below spanning
                            // columns 2 to 4 and col_num 3 this is 1.
                            int offset_in_px_between = col_num - adjacent_cell_below.getColumnNumberLowestZeroBased();
                            addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Top, adjacent_cell_below, offset_in_px_between));
                        }
                    }
                }
            }

            resolveCell(cell, EBorderSide.Bottom, adjacent_cell_below, col_num, rtl);

        }

        /// <summary>
        /// Same candidate gathering as resolveBottomBorder, but it first adds the upper body's
        /// bottom border and the lower body's top border, so the borders of both bodies compete for
        /// the edge where the two parts meet.
        /// </summary>
        private void resolve_bottom_border_merging_two_parts(FOTableBody upper_body, FOTableBody lower_body, FOTableCell cell, bool is_last_row_in_body, bool is_last_body, int row_num, int col_num, ObjectWithAttributes? row_borders, ObjectWithAttributes? cell_borders, ObjectWithAttributes? footer_borders, int max_rows, bool table_border_is_repeated, bool rtl )
        {
            _candidates.clear();

            if ( upper_body != null )
            {
                addSideIfNotNone(new SideLTR(upper_body, EBorderSide.Bottom, EBorderCollapsedFrom.Body));
            }

            if ( lower_body != null )
            {
                addSideIfNotNone(new SideLTR(lower_body, EBorderSide.Top, EBorderCollapsedFrom.Body));
            }

            if ( is_last_row_in_body )
            {
                addSideIfNotNone(new SideLTR(_body_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Body));
                if ( is_last_body )
                {
                    if ( table_border_is_repeated )
                    {
                        if ( _table_borders.padding_bottom == 0 )
                        {
                            if ( footer_borders == null || _body is FOTableFooter )
                            {
                                if ( !(_body is FOTableHeader) )
                                {
                                    addSideIfNotNone(
                                        new SideLTR(_table_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Table));
                                }
                            }
                        }
                    }
                }

                if ( _columns != null && _columns.size() > 0 )
                {
                    FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                    if ( column != null )
                    {
                        addSideIfNotNone(new SideLTR(column, EBorderSide.Bottom, EBorderCollapsedFrom.Column));
                    }
                }
            }

            if ( row_borders.padding_bottom == 0 )
            {
                addSideIfNotNone(new SideLTR(row_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Row));
            }

            if ( cell.getHasBeenSplit() == false )
            {
                addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if ( !cell.getIsLeadingPart() )
            {
                addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if ( cell.GetRetainAfterBorderOnSplit() )
            {
                addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            }

            FOTableCell adjacent_cell_below = null;
            if ( row_num + 1 < max_rows )
            {
                FOTableRow row_below = (FOTableRow)_rows_by_row_number_map.getObject((row_num + 1));
                if ( row_below != null )
                {
                    addSideIfNotNone(new SideLTR(row_below, EBorderSide.Top, EBorderCollapsedFrom.Row));
                    ExtendedMap<int, FOTableCell> cells = getGridCellsForRow(row_num + 1, false);
                    if ( cells != null )
                    {
                        adjacent_cell_below = (FOTableCell)cells.getObject(col_num);
                        if ( adjacent_cell_below != null )
                        {
                            int offset_in_px_between = col_num - adjacent_cell_below.getColumnNumberLowestZeroBased();
                            addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Top, adjacent_cell_below, offset_in_px_between));
                        }
                    }
                }
            }

            resolveCell(cell, EBorderSide.Bottom, adjacent_cell_below, col_num, rtl);

        }

        /// <summary>
        /// Resolves the left edge. The table's left border and the body's left border apply only
        /// at column 0.
        /// </summary>
        public void resolveLeft(FOTableCell cell, int row_num, int col_num, ObjectWithAttributes? row_borders, ObjectWithAttributes? cell_borders, int max_rows, bool rtl )
        {
            // Body left and table left (the latter only without left table padding) apply at
            // column 0; row left counts only without left row padding. resolveCell gets no
            // adjacent cell, so the winner is written to this cell only.
            _candidates.clear();

            if ( col_num == 0 )
            {
                addSideIfNotNone(new SideLTR(_body_borders, EBorderSide.Left, EBorderCollapsedFrom.Body));
            }

            if ( col_num == 0 && _table_borders.padding_left == 0 )
            {
                addSideIfNotNone(new SideLTR(_table_borders, EBorderSide.Left, EBorderCollapsedFrom.Table));
            }

            if ( row_borders.padding_left == 0 )
            {
                addSideIfNotNone(new SideLTR(row_borders, EBorderSide.Left, EBorderCollapsedFrom.Row));
            }

            if ( !ExtendedMap<int, FOTableColumn>.empty(_columns) )
            {
                FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                if ( column != null )
                {
                    addSideIfNotNone(new SideLTR(column, EBorderSide.Left, EBorderCollapsedFrom.Column));
                }
            }

            addSideIfNotNone(getCellBorderForRotatedCell(EBorderSide.Left, cell_borders));

            resolveCell(cell, EBorderSide.Left, null, col_num, rtl);
        }

        /// <summary>
        /// Drops missing sides and sides whose style is none, so an empty list later means no
        /// border. Hidden sides are still added so that they can override everything in
        /// resolveCell.
        /// </summary>
        private void addSideIfNotNone(SideLTR? side)
        {
            if ( side == null || side.getIsNone() )
            {
                return;
            }

            _candidates.push_back(side);
        }

        /// <summary>
        /// Collects right-edge candidates: this column's right and the next column's left; body and
        /// table right plus row right only when the cell reaches the last column; the cell's right;
        /// and the left border of the different cell in the next slot. With a neighbour,
        /// resolveCell halves the winning width between the two cells.
        /// </summary>
        public void resolveRightBorder(FOTableCell cell, int row_num, int col_num, ObjectWithAttributes? row_borders, ObjectWithAttributes? cell_borders, int max_rows, int max_cols, FOTableRow? row, ExtendedMap<int, FOTableCell>? cell_map_for_row, bool rtl )
        {
            _candidates.clear();

            if ( !ExtendedMap<int, FOTableColumn>.empty(_columns) )
            {
                FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                if ( column != null )
                {
                    addSideIfNotNone(new SideLTR(column, EBorderSide.Right, EBorderCollapsedFrom.Column));
                }

                column = (FOTableColumn)_columns.getObject(col_num + 1);
                if ( column != null )
                {
                    addSideIfNotNone(new SideLTR(column, EBorderSide.Left, EBorderCollapsedFrom.Column));
                }
            }

            if ( cell.getColumnNumberHighestZeroBased() + 1 == max_cols )
            {
                addSideIfNotNone(new SideLTR(_body_borders, EBorderSide.Right, EBorderCollapsedFrom.Body));
                if ( _table_borders.padding_right == 0 )
                {
                    addSideIfNotNone(new SideLTR(_table_borders, EBorderSide.Right, EBorderCollapsedFrom.Table));
                }

                if ( row_borders.padding_right == 0 )
                {
                    addSideIfNotNone(new SideLTR(row_borders, EBorderSide.Right, EBorderCollapsedFrom.Row));
                }
            }

            addSideIfNotNone(new SideLTR(cell_borders, EBorderSide.Right, EBorderCollapsedFrom.Cell));

            FOTableCell adjacent_cell_right = null;
            if ( (col_num + 1) < max_cols )
            {
                adjacent_cell_right = (FOTableCell)cell_map_for_row.getObject(col_num + 1);
                // A cell spanning into the next slot is not its own neighbour, so no shared edge
                // exists there.
                if ( cell == adjacent_cell_right )
                {
                    adjacent_cell_right = null;
                }
            }

            if ( adjacent_cell_right != null)
            {
                addSideIfNotNone(new SideLTR(adjacent_cell_right, EBorderSide.Left, EBorderCollapsedFrom.Cell));
            }

            resolveCell(cell, EBorderSide.Right, adjacent_cell_right, col_num, rtl);
        }

        /// <summary>
        /// Writes the winning border. With an adjacent cell each side gets width / 2 using integer
        /// division (width 3 gives 1 each, width 1 gives 0 each); without one the main cell gets
        /// the whole width. The adjacent cell gets the opposite side.
        /// </summary>
        private void setBorderOnTwoAdjacentCells(FOTableCell main_cell, FOTableCell? adjacent_cell, SideLTR detail, EBorderSide side, int width, int col_num, bool rtl)
        {
            int only_half = width;
            if ( adjacent_cell != null )
            {
                only_half = width / 2;
            }

            // Column position within the main cell; col_num 5 in a cell starting at column 3 gives
            // offset 2.
            int offset_in_px_between = col_num - main_cell.getColumnNumberLowestZeroBased();

            setBorderOnOneCell(main_cell, detail, side, only_half, offset_in_px_between, rtl);

            if ( adjacent_cell != null )
            {
                int offset_in_px_between_ = 0;
                switch ( side )
                {
                    case EBorderSide.Right:
                        offset_in_px_between_ = 0;
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Left, only_half, offset_in_px_between_,
                            rtl);
                        break;
                    case EBorderSide.Left:
                        // For a left edge the neighbour is given its highest column number as
                        // offset, while for a right edge it gets 0.
                        offset_in_px_between_ = adjacent_cell.getColumnNumberHighestZeroBased();
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Right, only_half, offset_in_px_between_,
                            rtl);
                        break;
                    case EBorderSide.Top:
                        offset_in_px_between_ = col_num - adjacent_cell.getColumnNumberLowestZeroBased();
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Bottom, only_half, offset_in_px_between_,
                            rtl);
                        break;
                    case EBorderSide.Bottom:
                        offset_in_px_between_ = col_num - adjacent_cell.getColumnNumberLowestZeroBased();
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Top, only_half, offset_in_px_between_,
                            rtl);
                        break;
                }

            }
        }

        /// <summary>
        /// Writes style, colour, width and offset of the chosen side onto one side of one cell;
        /// other side values do nothing.
        /// </summary>
        private void setBorderOnOneCell(FOTableCell cell, SideLTR detail, EBorderSide side, int width, int offset, bool rtl)
        {
            switch ( side )
            {
                case EBorderSide.Top:
                    cell.setBorder(EBorderSide.Top, detail.style, width, detail.color, offset, rtl);
                    break;
                case EBorderSide.Left:
                    cell.setBorder(EBorderSide.Left, detail.style, width, detail.color, offset, rtl);
                    break;
                case EBorderSide.Right:
                    cell.setBorder(EBorderSide.Right, detail.style, width, detail.color, offset, rtl);
                    break;
                case EBorderSide.Bottom:
                    cell.setBorder(EBorderSide.Bottom, detail.style, width, detail.color, offset, rtl);
                    break;
            }
        }

        /// <summary>
        /// Picks the winning candidate for one edge. The first hidden candidate in list order ends
        /// the search and sets width 0. Otherwise the greatest width wins; equal widths go to the
        /// higher style enum value; any remaining tie goes to the first source in
        /// _sourcePrecedence. Example: cell solid width 2 against row solid width 2 is a tie, and
        /// the cell wins. With no candidates, a default side is written with width 0.
        /// </summary>
        private void resolveCell(FOTableCell cell, EBorderSide side, FOTableCell? adjacent_cell, int col_num, bool rtl)
        {
            if ( cell == adjacent_cell )
            {
                adjacent_cell = null;
            }

            // Starting at -1 with an empty list makes the first candidate always become the
            // leader.
            int best_width = -1;
            _borders_having_same_max_width.clear();
            EBorderStyle best_style = EBorderStyle.None;

            foreach ( SideLTR candidate in _candidates )
            {
                if ( !candidate.getIsNone() )
                {
                    if ( candidate.getIsHidden() )
                    {
                        setBorderOnTwoAdjacentCells(cell, adjacent_cell, candidate, side, 0, col_num, rtl);
                        return;
                    }
                    if ( _borders_having_same_max_width.Count == 0 || candidate.width_uncollapsed > best_width )
                    {
                        best_width = candidate.width_uncollapsed;
                        _borders_having_same_max_width.clear();
                        _borders_having_same_max_width.push_back(candidate);
                        best_style = candidate.style;
                    } else if ( candidate.width_uncollapsed == best_width )
                    {
                        // A higher style among equal widths replaces the tied set, so the set only
                        // ever holds candidates of the current best style.
                        if ( candidate.style > best_style )
                        {
                            _borders_having_same_max_width.clear();
                            _borders_having_same_max_width.push_back(candidate);
                            best_style = candidate.style;
                        } else if ( candidate.style == best_style )
                        {
                            _borders_having_same_max_width.push_back(candidate);
                        }
                    }
                }
            }

            if ( _borders_having_same_max_width.Count == 0 )
            {
                SideLTR detail = new SideLTR();
                // With no candidates, a default side at width 0 still writes to the cell, which
                // overwrites any earlier border on that side.
                setBorderOnTwoAdjacentCells(cell, adjacent_cell, detail, side, 0, col_num, rtl);
                return;
            }

            if ( _borders_having_same_max_width.Count == 1 )
            {
                SideLTR detail = (SideLTR)_borders_having_same_max_width[0];
                setBorderOnTwoAdjacentCells(cell, adjacent_cell, detail, side, detail.width_uncollapsed, col_num, rtl);
                return;
            }
            // More candidates found
            _bordersWithBestStyle.clear();
            foreach ( SideLTR candidate in _borders_having_same_max_width )
            {
                if ( candidate.style == best_style )
                {
                    _bordersWithBestStyle.push_back(candidate);
                }
            }

            if ( _bordersWithBestStyle.Count == 0 )
            {
                return; // no winner
            }

            if ( _bordersWithBestStyle.Count == 1 ) // one winner
            {
                SideLTR detail = (SideLTR)_bordersWithBestStyle[0];
                setBorderOnTwoAdjacentCells(cell, adjacent_cell, detail, side, detail.width_uncollapsed, col_num, rtl);
                return;
            }

            // more than one candidate have the same max width and same style

            bool got_winner = false;
            // Every tied candidate has both the best width and the best style here, so only the
            // source decides; the first match in precedence order is written and the search stops.
            foreach ( EBorderCollapsedFrom type in _sourcePrecedence )
            {
                foreach ( SideLTR candidate in _borders_having_same_max_width )
                {
                    if ( candidate.from == type )
                    {
                        setBorderOnTwoAdjacentCells(cell, adjacent_cell, candidate, side, candidate.width_uncollapsed, col_num, rtl);
                        got_winner = true;
                        break;
                    }
                }

                if ( got_winner )
                {
                    break;
                }
            }
        }

        // The upper row is the header; 
        // the lower row is the next regular (body) row
        private int setupArraysFor2RowsOnly(FOTableRow header_last, FOTableRow body_first, ExtendedList<FOTableCell> upper_cells, ExtendedList<FOTableCell> lower_cells)
        {
            // Columns are the larger highest column, colspan included, of the two rows; below 1
            // there is nothing to place.
            int max_cols = Math.Max(header_last.getHighestColumnNumberIncludingColspan(), body_first.getHighestColumnNumberIncludingColspan());
            if ( max_cols < 1 )
            {
                return max_cols; // nothing to do
            }

            const int max_rows = 2;
            // Grid row 0 becomes the upper row and grid row 1 the lower row, replacing the row map
            // from any earlier batch.
            _rows_by_row_number_map = new ExtendedMap<int, FOTableRow>();
            _rows_by_row_number_map.setObject(0, header_last);
            _rows_by_row_number_map.setObject(1, body_first);

            expand_grid(max_rows, max_cols);

            foreach ( FOTableCell cell in upper_cells )
            {
                int col_num_first = cell.getColumnNumberLowestZeroBased();
                int col_num_last = cell.getColumnNumberHighestZeroBased();
                int row_num_first = 0; // the cell may span two rows, but since the minimum amount of rows is 2, we have
                                       // always to start at 0 here
                for ( int colNum = col_num_first; colNum <= col_num_last && colNum < max_cols; colNum++ )
                {
                    ExtendedMap<int, FOTableCell> cells2 = getGridCellsForRow(row_num_first, true);
                    if ( cells2 != null )
                    {
                        cells2.setObject(colNum, cell);
                    }
                }
            }

            foreach( FOTableCell cell in lower_cells)
            { // traverse row cells, and cells colspanning into this row
                int col_num_first = cell.getColumnNumberLowestZeroBased();
                int col_num_last = cell.getColumnNumberHighestZeroBased();
                int spans_x_rows = cell.getRowspan();
                int row_num_first = 1; // the cell may span two rows, but we already used all the rows for the slots
                                         // so we have to start at 1 here
                for ( int colNum = col_num_first; colNum <= col_num_last && colNum < max_cols; colNum++ )
                {
                    // Lower cells are written only into grid row 1, whatever their rowspan, and
                    // columns past max_cols are skipped.
                    ExtendedMap<int, FOTableCell> cells2 = getGridCellsForRow(row_num_first, true);
                    cells2.setObject(colNum, cell);
                }
            }

            return max_cols;
        }

        /// <summary>
        /// Joins a header's last row to the first body row: it fills a two-row grid and resolves
        /// the bottom edge of each upper cell against the row and cell below. Passing false as the
        /// last-row flag keeps body, table and column bottoms out, and max_rows 2 makes row 1 the
        /// row below.
        /// </summary>
        public void collapse(FOTableRow header_last, FOTableRow body_first, ExtendedList<FOTableCell> upper_cells, ExtendedList<FOTableCell> lower_cells, bool lower_is_last_body, bool rtl)
        {
            int max_cols = setupArraysFor2RowsOnly( header_last, body_first,  upper_cells, lower_cells);
            if ( max_cols < 1 )
            {
                return; // nothing to do
            }

            int j = 0;
            ExtendedMap<int, FOTableCell> cells = getGridCellsForRow(j, false);
            ObjectWithAttributes row_borders = _rows_by_row_number_map.get(j);

            for ( int i = 0; i < max_cols; ++i )
            {

                // Columns with no upper cell are skipped; the key check avoids reading a missing
                // slot.
                if ( cells.ContainsKey(i) )
                {
                    FOTableCell cell = cells[i];
                    if ( cell != null )
                    {
                        ObjectWithAttributes cell_borders = cell;
                        bool table_border_is_retained = false;

                        resolveBottomBorder(cell, table_border_is_retained, lower_is_last_body, 
                            j, i, row_borders, cell_borders, null, 2, false, rtl);
                    }
                }
            }
        }

        // at least one of the parts of the split table has a header or footer, or bot
        public void collapse_merging_two_parts(FOTableBody upper_body, FOTableBody lower_body, FOTableRow upper_body_last_row,
            FOTableRow lower_body_first_row, ExtendedList<FOTableCell> upper_cells, ExtendedList<FOTableCell> lower_cells, bool lower_is_last_body, bool rtl)
        {
            int max_cols = setupArraysFor2RowsOnly(upper_body_last_row, lower_body_first_row, upper_cells, lower_cells);
            if ( max_cols < 1 )
            {
                return; // nothing to do
            }

            int j = 0;
            ExtendedMap<int, FOTableCell> cells = getGridCellsForRow(j, false);
            FOTableRow row = (FOTableRow)_rows_by_row_number_map.getObject(j);
            ObjectWithAttributes row_borders = row;

            for ( int i = 0; i < max_cols; ++i )
            {
                FOTableCell cell = (FOTableCell)cells.getObject(i);
                if ( cell != null )
                {
                    ObjectWithAttributes cell_borders = cell;
                    bool table_border_is_retained = false;

                    resolve_bottom_border_merging_two_parts(upper_body, lower_body, cell, table_border_is_retained, lower_is_last_body, 
                    j, i, row_borders, cell_borders, null, 2, false, rtl);
                }
            }
        }
    }
}
