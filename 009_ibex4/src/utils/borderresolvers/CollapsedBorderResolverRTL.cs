/*
 * Resolves collapsed table borders for one table body whose column 0 lies on the right edge of the
 * table and whose highest column lies on the left edge. collapse first places cells into _grid,
 * which maps a row number and a column slot to the cell covering that slot; resolve then walks the
 * grid and decides which edges each slot owns. Each resolve*Border method clears and refills the
 * shared m_candidates list with border sides from the cell, row, column, body and table, and from
 * neighbouring rows and cells. resolveCell then picks one winner by width, then style, then source
 * precedence, and writes it onto the cell, and onto the neighbour with half the width. The two-row
 * collapse overloads reuse the same fields to resolve only the edge between a header or upper
 * body's last row and the next part's first row.
 */
using System;

using ibex4.constants;
using ibex4.renderer;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.collections;

namespace ibex4.utils.borderresolvers {
    /// <summary>
    /// Holds per-body state across repeated collapse calls, so one instance should serve one body,
    /// and its calls must not interleave, because every resolver method refills the same candidate
    /// and tie lists.
    /// </summary>
    internal class CollapsedBorderResolverRTL : CollapsedBorderResolver {
        /// <summary>
        /// Number of rows a single collapse call places into the grid and resolves as one batch.
        /// </summary>
        private const int SUBSET_SIZE = 30;
        private FRenderingContext              _myrc;
        private FOTable                        _table;
        /// <summary>
        /// Rows below this index are treated as already handled, and collapse returns at once for
        /// them; it grows by SUBSET_SIZE - 1 after each batch.
        /// </summary>
        private int                            _count_of_rows_already_resolved;
        private ObjectWithAttributes           _table_borders;
        private ObjectWithAttributes           _body_borders;
        private FOTableBody                    _body;
        /// <summary>
        /// Used as the column count: every loop over column slots stops before this value, so slots
        /// at or beyond it are never filled or resolved.
        /// </summary>
        private int                            _highest_column_number_discovered;
        private ExtendedMap<int, ExtendedMap<int, FOTableCell>> _grid2 = new ExtendedMap<int, ExtendedMap<int, FOTableCell>>();
        /// <summary>
        /// Body row count taken at construction, compared against row_num + 1 to detect the body's
        /// last row.
        /// </summary>
        private int                            _total_rows_in_current_body;

        /// <summary>
        /// Scratch list for resolveCell holding the candidates that currently tie at the largest
        /// width and best style.
        /// </summary>
        private ExtendedList<object>           _borders_having_same_max_width = new ExtendedList<object>();
        /// <summary>
        /// Candidate border sides for the edge being resolved, filled by the addSideIfNotNone
        /// methods in insertion order and read by resolveCell.
        /// </summary>
        private ExtendedList<object>           m_candidates = new ExtendedList<object>();
        private ExtendedList<object>           _bordersWithBestStyle = new ExtendedList<object>();
        /// <summary>
        /// Table columns keyed by zero-based column number, so a border can be looked up directly
        /// for a grid slot.
        /// </summary>
        private ExtendedMap<int, FOTableColumn> _columns = new ExtendedMap<int, FOTableColumn>();
        /// <summary>
        /// Row number to a map from column slot to the covering cell; a cell with rowspan or
        /// colspan appears in every slot it covers, which is how neighbours and spans are found.
        /// </summary>
        private ExtendedMap<int, ExtendedMap<int, FOTableCell>> _grid = new ExtendedMap<int, ExtendedMap<int, FOTableCell>>();
        /// <summary>
        /// Row objects keyed by grid row number, filled per batch by setupArrays or replaced by
        /// setupArraysFor2RowsOnly.
        /// </summary>
        private ExtendedMap<int, FOTableRow>   _rows_by_row_number_map = new ExtendedMap<int, FOTableRow>();

        /// <summary>
        /// Stores the context, table and body, recalculates table traits when a parent is given,
        /// and indexes the table's columns by their zero-based number.
        /// </summary>
        public CollapsedBorderResolverRTL(FRenderingContext rc, ObjectWithAttributes table_parent, FOTable table, FOTableBody body) {
            this._myrc = rc;
            this._table = table;
            this._body = body;

            // Traits are recalculated only when a parent is supplied; the other constructor skips
            // this step and relies on traits already computed.
            if (table_parent != null) {
                _table.calcTraits();
            }
            _table_borders = _table;

            _highest_column_number_discovered = _table.getHighestColumnNumberDiscovered();

            _columns.Clear();
            if (_table != null) {
                ExtendedList<object> cols = _table.getColumns();
                if (!ExtendedList<object>.empty(cols)) {
                    // Each column object is cast to FOTableColumn; if two columns report the same
                    // number, the later one overwrites the earlier in the map.
                    foreach (FOTableColumn col in cols) {
                        int colNumber = col.getCorrectColumnNumberZeroBased();
                        _columns[colNumber] = col;
                    }
                }
            }

            _body_borders = _body;
            // Captured once, so rows added to the body after construction do not change last-row
            // detection.
            _total_rows_in_current_body = _body.size();
        }

        /// <summary>
        /// Same setup as the constructor above, except that the table's traits are not recalculated
        /// here.
        /// </summary>
        public CollapsedBorderResolverRTL(FRenderingContext rc, FOTable table, FOTableBody body) {
            this._myrc = rc;
            this._table = table;
            this._body = body;

            _table_borders = _table;

            _highest_column_number_discovered = _table.getHighestColumnNumberDiscovered();

            _columns.Clear();
            if (_table != null) {
                ExtendedList<object> cols = _table.getColumns();
                if (!ExtendedList<object>.empty(cols)) {
                    foreach (FOTableColumn col in cols) {
                        int colNumber = col.getCorrectColumnNumberZeroBased();
                        _columns[colNumber] = col;
                    }
                }
            }

            _body_borders = _body;
            _total_rows_in_current_body = _body.size();
        }

        /// <summary>
        /// Entry point per body row: when row_index starts a new batch, it fills the grid for up to
        /// SUBSET_SIZE rows and resolves every edge of the cells in those rows, then marks the
        /// table as collapsed.
        /// </summary>
        public override void collapse(ExtendedList<FOTableRow> rows, int row_index,
                                       FOTableHeader header, FOTableFooter footer,
                                       bool is_first_body, bool is_last_body) {
            FOTableRow row = rows.getAt(row_index);

            // A row inside a batch already resolved has nothing left to do, since resolve handled
            // every row up to endLimit in one pass.
            if (row_index < _count_of_rows_already_resolved) {
                return;
            }

            setupArrays(rows, row_index);
            resolve(rows, row_index, header, footer, is_first_body, is_last_body);

            // Worked example: after the first call at row 0 the count becomes 29, so calls for
            // rows 1 to 28 return early and the call for row 29 starts the next batch.
            _count_of_rows_already_resolved += SUBSET_SIZE - 1;
            _table.setBordersCollapsedToCells(true);
        }

        /// <summary>
        /// Adds an empty column map for every row key from the grid's current size up to
        /// new_max_rows - 1, never removing rows; with size 3 and new_max_rows 5 it adds keys 3 and
        /// 4, which assumes row keys run contiguously from 0.
        /// </summary>
        private void expand_grid(int new_max_rows, int max_cols) {
            if (_grid.size() < new_max_rows) {
                for (int r = _grid.size(); r < new_max_rows; r++) {
                    _grid[r] = new ExtendedMap<int, FOTableCell>();
                }
            }
        }

        /// <summary>
        /// Calculates traits for the batch's rows and cells, records each row by number, and writes
        /// each cell into every grid slot it spans, growing the grid when a rowspan reaches past
        /// the batch.
        /// </summary>
        private void setupArrays(ExtendedList<FOTableRow> rows, int row_index) {
            _body.setBordersCollapsedToCells(true);

            int max_cols = _highest_column_number_discovered;
            // Batch end, capped by the body size; with 29 rows already resolved and a 100-row body
            // this gives 59, with 0 resolved and a 12-row body it gives 12.
            int max_rows = Math.Min(_count_of_rows_already_resolved + SUBSET_SIZE, _body.size());

            // save the references to rows
            for (int r = row_index, c = 0; r < rows.size() && c < SUBSET_SIZE; r++, c++) {
                // Rows are keyed from the resolved count rather than from r, so the batch's rows
                // land on consecutive grid row numbers.
                FOTableRow row = rows.getAt(r);
                _rows_by_row_number_map.setObject(_count_of_rows_already_resolved + c, row);
                row.calcTraits();
            }

            expand_grid(max_rows, max_cols);

            // Rows missing from the row map are skipped, so their slots stay empty unless a
            // spanning cell from an earlier row fills them.
            for (int y = row_index; y < max_rows; y++) {
                FOTableRow row = (FOTableRow)_rows_by_row_number_map.getObject(y);
                if (row != null) {
                    foreach (FOTableCell cell in row) {
                        cell.calcTraits();
                        int x1 = cell.getColumnNumberLowestZeroBased();
                        int x2 = cell.getColumnNumberHighestZeroBased();
                        int y2 = cell.getRowspan();
                        // Last grid row the cell covers; a cell in row 3 with rowspan 2 covers
                        // rows 3 and 4.
                        int rowToInset = y + y2 - 1;

                        // A rowspan reaching past the batch end grows the grid and the local limit
                        // so the lower slots can still hold the cell.
                        if (rowToInset >= max_rows) {
                            expand_grid(rowToInset + 1, max_cols);
                            max_rows = rowToInset + 1;
                        }

                        // The first and last covered rows stored on the cell are later used by
                        // resolve to decide where its top, bottom and right edges are resolved.
                        cell.setRowNumberOfFirstRow(y);
                        cell.setRowNumberOfLastRow(y + cell.getRowspan() - 1);

                        for (int y1 = y; y1 <= rowToInset && y1 < max_rows; y1++) {
                            for (int x = x1; x <= x2 && x < max_cols; x++) {
                                // The same cell object goes into each covered slot; resolve and
                                // the neighbour lookups rely on that identity to recognise spans.
                                getGridCellsForRow(y1, true).setObject(x, cell);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for negative rows and for rows never added by expand_grid whatever the
        /// insert flag is; insert only creates a map when the key exists with a null value.
        /// </summary>
        private ExtendedMap<int, FOTableCell> getGridCellsForRow(int row_covered, bool insert) {
            if (row_covered < 0) {
                return null;
            }
            if (!_grid.ContainsKey(row_covered)) {
                return null;
            }
            ExtendedMap<int, FOTableCell> data = _grid[row_covered];
            if (data == null) {
                if (!insert) return null;
                data = new ExtendedMap<int, FOTableCell>();
                _grid[row_covered] = data;
            }
            return data;
        }

        /// <summary>
        /// For every cell slot in the batch, it works out which of the four edges that slot owns,
        /// so each shared edge is resolved once, and calls the matching resolver.
        /// </summary>
        private void resolve(ExtendedList<FOTableRow> rows, int row_index,
                              FOTableHeader header, FOTableFooter footer,
                              bool is_first_body, bool is_last_body) {
            int max_cols = _highest_column_number_discovered;

            // Matches the batch end used in setupArrays before any rowspan growth, so rows added
            // only for spans are filled in the grid but not walked here.
            int endLimit = Math.Min(_count_of_rows_already_resolved + SUBSET_SIZE, _body.size());

            for (int row_num = row_index; row_num < endLimit; row_num++) {
                ExtendedMap<int, FOTableCell> cell_map_for_row = getGridCellsForRow(row_num, false);

                // True when the table has not been split, is its trailing part, or keeps its after
                // border on a split; only then may the table's bottom border join the candidates.
                bool table_border_is_repeated =
                    _table.GetRetainAfterBorderOnSplit() || _table.getIsTrailingPart() ||
                    !_table.getHasBeenSplit();

                FOTableRow row = (FOTableRow)_rows_by_row_number_map.getObject(row_num);
                // Compared with the row count taken at construction, so only the body's real last
                // row brings in the body, table and column bottom borders.
                bool is_last_row_in_body = (row_num + 1 == _total_rows_in_current_body);

                row.setBordersCollapsedToCells(true);

                ObjectWithAttributes row_borders = row;

                for (int col_num = 0; col_num < max_cols; col_num++) {
                    FOTableCell cell = (FOTableCell)cell_map_for_row.getObject(col_num);
                    if (cell != null) {
                        ObjectWithAttributes cell_borders = cell;
                        bool is_first_row = false;
                        bool is_first_cell = false;
                        // Only grid row 0 counts as the table's first row for the table top border
                        // check in resolveTopBorder.
                        if (row_num == 0) {
                            is_first_cell = true;
                            is_first_row = true;
                        } else {
                            // Otherwise the top edge is resolved here only when the slot above is
                            // empty; when a cell sits above, that edge was already resolved as its
                            // bottom together with this cell, and for a rowspan cell the slot
                            // above is the cell itself.
                            ExtendedMap<int, FOTableCell> above_row_cells = getGridCellsForRow(row_num - 1, false);
                            if (cell_map_for_row == null) {
                                is_first_cell = true;
                            } else if (above_row_cells.getObject(col_num) == null) {
                                is_first_cell = true;
                            }
                        }

                        if (is_first_cell) {
                            resolveTopBorder(cell, is_first_body, is_first_row, row_borders,
                                            cell_borders, header, col_num);
                        }

                        // The bottom edge is resolved on the last row a cell covers, which for
                        // rowspan 1 is the current row.
                        bool is_last_cell = false;
                        if (cell.getRowspan() == 1) {
                            is_last_cell = true;
                        } else if (row_num == cell.getRowNumberOfLastRow()) {
                            is_last_cell = true;
                        }

                        if (is_last_cell) {
                            resolveBottomBorder(cell, is_last_row_in_body, is_last_body,
                                               row_num, col_num, row_borders, cell_borders,
                                               footer, endLimit, table_border_is_repeated);
                        }

                        // The right edge is resolved once, on the cell's first row, when its slot
                        // is column 0 or the slot to its right is empty; otherwise the neighbour
                        // at col_num - 1 resolves it as its left edge.
                        bool is_first_cell_of_row = false;
                        if (row_num == cell.getRowNumberOfFirstRow()) {
                            if (col_num == 0) {
                                is_first_cell_of_row = true;
                            } else if (cell_map_for_row.getObject(col_num - 1) == null) {
                                is_first_cell_of_row = true;
                            }
                        }

                        if (is_first_cell_of_row) {
                            resolveRightBorder(cell, row_num, col_num, row_borders,
                                              cell_borders, endLimit, max_cols,
                                              row, cell_map_for_row);
                        }

                        // The left edge is resolved at the cell's highest column slot, once for
                        // each row the cell covers.
                        if (cell.getColumnNumberHighestZeroBased() == col_num) {
                            resolveLeft(cell, row_num, col_num, row_borders,
                                       cell_borders, endLimit, max_cols, cell_map_for_row);
                        }
                    }
                } // for col_num
            } // for row_num
        }

        /// <summary>
        /// Wraps the cell's own border on the requested side as a Cell-sourced candidate; any side
        /// outside the four falls back to Left.
        /// </summary>
        private SideRTL getCellBorderForRotatedCell(EBorderSide required,
                                                      ObjectWithAttributes cell_borders) {
            switch (required) {
                case EBorderSide.Top:
                    return new SideRTL(cell_borders, EBorderSide.Top, EBorderCollapsedFrom.Cell);
                case EBorderSide.Bottom:
                    return new SideRTL(cell_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Cell);
                case EBorderSide.Left:
                    return new SideRTL(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);
                case EBorderSide.Right:
                    return new SideRTL(cell_borders, EBorderSide.Right, EBorderCollapsedFrom.Cell);
                default:
                    return new SideRTL(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);
            }
        }

        /// <summary>
        /// Top and bottom candidates carry a column offset into a spanning cell, so each column
        /// slot can have its own segment; left and right sides ignore the offset.
        /// </summary>
        private SideRTL getCellBorderForRotatedCell(EBorderSide required,
                                                      ObjectWithAttributes cell_borders,
                                                      int column_offset) {
            switch (required) {
                case EBorderSide.Top:
                    return new SideRTL(cell_borders, EBorderSide.Top, EBorderCollapsedFrom.Cell, column_offset);
                case EBorderSide.Bottom:
                    return new SideRTL(cell_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Cell, column_offset);
                case EBorderSide.Left:
                    return new SideRTL(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);
                case EBorderSide.Right:
                    return new SideRTL(cell_borders, EBorderSide.Right, EBorderCollapsedFrom.Cell);
                default:
                    return new SideRTL(cell_borders, EBorderSide.Left, EBorderCollapsedFrom.Cell);
            }
        }

        /// <summary>
        /// Collects top-edge candidates in this order: body top, table top under split and header
        /// rules, column top, header bottom, row top and cell top. It then resolves them onto this
        /// cell alone, since no adjacent cell is passed.
        /// </summary>
        private void resolveTopBorder(FOTableCell cell, bool is_first_body, bool is_first_row,
                                       ObjectWithAttributes row_borders,
                                       ObjectWithAttributes cell_borders,
                                       ObjectWithAttributes header_borders,
                                       int colNum) {
            m_candidates.clear();

            // The body's top border is a candidate on every top edge this method resolves, not
            // only on the body's first row.
            addSideIfNotNone_TopOrBottom(new SideRTL(_body_borders, EBorderSide.Top, EBorderCollapsedFrom.Body));

            if (is_first_body) {
                // The table's top border competes only when the table has zero top padding, since
                // padding separates it from the cells.
                if (_table_borders.padding_top == 0) {
                    bool use_border = true;
                    // A continuation part of a split table, which neither leads nor retains its
                    // before border, drops the table top border.
                    if (_table.getHasBeenSplit() && !_table.getIsLeadingPart() && !_table.getRetainBeforeBorderOnSplit())
                        use_border = false;
                    // When the table has a header for border collapse, that header's edge carries
                    // the table top, so ordinary bodies do not add it.
                    if (!(_body is FOTableHeader) && _table.getHeaderForBorderCollapse() != null)
                        use_border = false;
                    if (_body is FOTableFooter) use_border = false;

                    // Table top is further limited to grid row 0; columns still contribute their
                    // top border for any first-body top edge.
                    if (use_border && is_first_row) {
                        addSideIfNotNone_TopOrBottom(new SideRTL(_table_borders, EBorderSide.Top, EBorderCollapsedFrom.Table));
                    }
                }

                if (_columns != null) {
                    FOTableColumn column = (FOTableColumn)_columns.getObject(colNum);
                    if (column != null) {
                        addSideIfNotNone_TopOrBottom(new SideRTL(column, EBorderSide.Top, EBorderCollapsedFrom.Column));
                    }
                }
            }

            // The header's bottom border competes with this cell's top, tagged with the Row source
            // for tie-breaking.
            if (header_borders != null) {
                addSideIfNotNone_TopOrBottom(new SideRTL(header_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Row));
            }

            if (row_borders.padding_top == 0) {
                addSideIfNotNone_TopOrBottom(new SideRTL(row_borders, EBorderSide.Top, EBorderCollapsedFrom.Row));
            }

            addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Top, cell_borders));

            // Column number is passed so the winner is stored at the right offset inside a
            // spanning cell.
            resolveCell(cell, EBorderSide.Top, null, colNum);
        }

        /// <summary>
        /// Resolves the bottom edge of every column slot of every cell in one row, as the last row
        /// of the last body, then recalculates each cell's block-progression dimension because the
        /// border width can change it. A max_rows of 0 means no row below is consulted.
        /// </summary>
        public void resolveAfterBorderOnly(FOTableRow row, FOTableFooter footer,
                                            bool table_border_is_repeated, bool rtl) {
            if (row.empty()) {
                return;
            }

            foreach (FOTableCell cell in row) {
                for (int colNum = cell.getColumnNumberLowestZeroBased();
                     colNum <= cell.getColumnNumberHighestZeroBased(); colNum++) {
                    resolveBottomBorder(cell, true, true, 0, colNum, row, cell,
                                       footer, 0, table_border_is_repeated);
                    cell.recalculateOwnBlockProgressionDimension(_myrc);
                }
            }
        }

        /// <summary>
        /// Resolves the top edge of every column slot of every cell in one row, as the first row of
        /// the first body, and recalculates each cell's block-progression dimension afterwards.
        /// </summary>
        public void resolveBeforeBorderOnly(FOTableRow row, FOTableHeader header,
                                             bool table_border_is_repeated, bool rtl) {
            if (row.empty()) {
                return;
            }

            foreach (FOTableCell cell in row) {
                for (int colNum = cell.getColumnNumberLowestZeroBased();
                     colNum <= cell.getColumnNumberHighestZeroBased(); colNum++) {
                    resolveTopBorder(cell, true, true, row, cell, header, colNum);
                    cell.recalculateOwnBlockProgressionDimension(_myrc);
                }
            }
        }

        /// <summary>
        /// Collects bottom-edge candidates from body, table and column on the body's last row, then
        /// from the row, the cell, the row below and the cell below. It resolves them onto this
        /// cell and, when there is a different cell below, onto that cell's top with half the width
        /// each.
        /// </summary>
        private void resolveBottomBorder(FOTableCell cell, bool is_last_row_in_body, bool is_last_body,
                                          int row_num, int col_num,
                                          ObjectWithAttributes row_borders,
                                          ObjectWithAttributes cell_borders,
                                          ObjectWithAttributes footer_borders,
                                          int max_rows, bool table_border_is_repeated) {
            m_candidates.clear();

            if (is_last_row_in_body) {
                addSideIfNotNone_TopOrBottom(new SideRTL(_body_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Body));

                if (is_last_body) {
                    // Table bottom competes only when it may be repeated, the table has zero
                    // bottom padding, there is no footer or this body is the footer, and the body
                    // is not a header.
                    if (table_border_is_repeated && _table_borders.padding_bottom == 0) {
                        if (footer_borders == null || _body is FOTableFooter) {
                            if (!(_body is FOTableHeader)) {
                                addSideIfNotNone_TopOrBottom(new SideRTL(_table_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Table));
                            }
                        }
                    }
                }

                if (_columns != null && _columns.size() > 0) {
                    FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                    if (column != null) {
                        addSideIfNotNone_TopOrBottom(new SideRTL(column, EBorderSide.Bottom, EBorderCollapsedFrom.Column));
                    }
                }
            }

            if (row_borders.padding_bottom == 0) {
                addSideIfNotNone_TopOrBottom(new SideRTL(row_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Row));
            }

            // A split cell's bottom border is used unless this is the leading part and the cell
            // does not retain its after border.
            if (!cell.getHasBeenSplit()) {
                addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if (!cell.getIsLeadingPart()) {
                addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if (cell.GetRetainAfterBorderOnSplit()) {
                addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            }

            FOTableCell cell_below_me = null;
            // Rows at or past max_rows are not consulted, so a batch's last row is resolved
            // without the following row or cell.
            if (row_num + 1 < max_rows) {
                FOTableRow rowbelow = (FOTableRow)_rows_by_row_number_map.getObject(row_num + 1);
                if (rowbelow != null) {
                    addSideIfNotNone_TopOrBottom(new SideRTL(rowbelow, EBorderSide.Top, EBorderCollapsedFrom.Row));

                    ExtendedMap<int, FOTableCell> belowmap = getGridCellsForRow(row_num + 1, false);
                    if (belowmap != null) {
                        cell_below_me = (FOTableCell)belowmap.getObject(col_num);
                        if (cell_below_me != null) {
                            // Offset of this column inside the cell below; with col_num 4 and a
                            // cell below starting at column 2 the segment index is 2.
                            int belowbase = col_num - cell_below_me.getColumnNumberLowestZeroBased();
                            addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Top, cell_below_me, belowbase));
                        }
                    }
                }
            }

            resolveCell(cell, EBorderSide.Bottom, cell_below_me, col_num);
        }

        /// <summary>
        /// Same bottom-edge resolution as resolveBottomBorder, with the upper body's bottom and the
        /// lower body's top added first as Body-sourced candidates.
        /// </summary>
        private void resolve_bottom_border_merging_two_parts(FOTableBody upper_body, FOTableBody lower_body,
                                                               FOTableCell cell, bool is_last_row_in_body,
                                                               bool is_last_body,
                                                               int row_num, int col_num,
                                                               ObjectWithAttributes row_borders,
                                                               ObjectWithAttributes cell_borders,
                                                               ObjectWithAttributes footer_borders,
                                                               int max_rows, bool table_border_is_repeated,
                                                               bool rtl) {
            m_candidates.clear();

            if (upper_body != null) {
                addSideIfNotNone_TopOrBottom(new SideRTL(upper_body, EBorderSide.Bottom, EBorderCollapsedFrom.Body));
            }

            if (lower_body != null) {
                addSideIfNotNone_TopOrBottom(new SideRTL(lower_body, EBorderSide.Top, EBorderCollapsedFrom.Body));
            }

            if (is_last_row_in_body) {
                addSideIfNotNone_TopOrBottom(new SideRTL(_body_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Body));

                if (is_last_body) {
                    if (table_border_is_repeated && _table_borders.padding_bottom == 0) {
                        if (footer_borders == null || _body is FOTableFooter) {
                            if (!(_body is FOTableHeader)) {
                                addSideIfNotNone_TopOrBottom(new SideRTL(_table_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Table));
                            }
                        }
                    }
                }

                if (_columns != null && _columns.size() > 0) {
                    FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                    if (column != null) {
                        addSideIfNotNone_TopOrBottom(new SideRTL(column, EBorderSide.Bottom, EBorderCollapsedFrom.Column));
                    }
                }
            }

            if (row_borders.padding_bottom == 0) {
                addSideIfNotNone_TopOrBottom(new SideRTL(row_borders, EBorderSide.Bottom, EBorderCollapsedFrom.Row));
            }

            if (!cell.getHasBeenSplit()) {
                addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if (!cell.getIsLeadingPart()) {
                // Both add methods push the same way, so this branch adds the bottom border just
                // like the other two.
                addSideIfNotNone_LeftOrRight(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            } else if (cell.GetRetainAfterBorderOnSplit()) {
                addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Bottom, cell_borders));
            }

            FOTableCell cell_below_me = null;
            if (row_num + 1 < max_rows) {
                FOTableRow rowbelow = (FOTableRow)_rows_by_row_number_map.getObject(row_num + 1);
                if (rowbelow != null) {
                    addSideIfNotNone_TopOrBottom(new SideRTL(rowbelow, EBorderSide.Top, EBorderCollapsedFrom.Row));

                    ExtendedMap<int, FOTableCell> belowmap = getGridCellsForRow(row_num + 1, false);
                    if (belowmap != null) {
                        cell_below_me = (FOTableCell)belowmap.getObject(col_num);
                        if (cell_below_me != null) {
                            int belowbase = col_num - cell_below_me.getColumnNumberLowestZeroBased();
                            addSideIfNotNone_TopOrBottom(getCellBorderForRotatedCell(EBorderSide.Top, cell_below_me, belowbase));
                        }
                    }
                }
            }

            resolveCell(cell, EBorderSide.Bottom, cell_below_me, col_num);
        }

        /// <summary>
        /// Skips null sides and sides whose style is none, so resolveCell only sees real borders;
        /// insertion order decides ties within one source.
        /// </summary>
        private void addSideIfNotNone_TopOrBottom(SideRTL side) {
            if (side == null || side.getIsNone()) {
                return;
            }
            m_candidates.push_back(side);
        }

        private void addSideIfNotNone_LeftOrRight(SideRTL side) {
            if (side == null || side.getIsNone()) {
                return;
            }
            m_candidates.push_back(side);
        }

        /// <summary>
        /// When a neighbour shares the edge, the width is halved with integer division, so 5
        /// becomes 2, and the same style and colour are written to both cells on opposite sides.
        /// </summary>
        private void setBorderOnTwoAdjacentCells(FOTableCell main_cell, FOTableCell adjacent_cell,
                                                  SideRTL detail, EBorderSide side,
                                                  int width, int col_num) {
            if (adjacent_cell != null) {
                width = width / 2;
            }

            // Offset of this column slot from the cell's first column, used to place the segment
            // in a spanning cell.
            int offset = col_num - main_cell.getColumnNumberLowestZeroBased();
            setBorderOnOneCell(main_cell, detail, side, width, offset);

            if (adjacent_cell != null) {
                switch (side) {
                    case EBorderSide.Top: {
                        int altoffset = col_num - adjacent_cell.getColumnNumberLowestZeroBased();
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Bottom, width, altoffset);
                        break;
                    }
                    case EBorderSide.Left: {
                        int altoffset = 0;
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Right, width, altoffset);
                        break;
                    }
                    case EBorderSide.Right: {
                        // The callers here pass no adjacent cell when resolving the Right side, so
                        // this case is not reached from this class.
                        int altoffset = adjacent_cell.getColumnNumberHighestZeroBased();
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Left, width, altoffset);
                        break;
                    }
                    case EBorderSide.Bottom: {
                        int altoffset = col_num - adjacent_cell.getColumnNumberLowestZeroBased();
                        setBorderOnOneCell(adjacent_cell, detail, EBorderSide.Top, width, altoffset);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the winning side's style and colour onto the given side of one cell with the
        /// width and column offset chosen by the caller.
        /// </summary>
        private void setBorderOnOneCell(FOTableCell cell, SideRTL detail, EBorderSide side,
                                         int width, int offset) {
            switch (side) {
                case EBorderSide.Top:
                    cell.setBorder(EBorderSide.Top, detail.style, width, detail.color, offset, true);
                    break;
                case EBorderSide.Left:
                    cell.setBorder(EBorderSide.Left, detail.style, width, detail.color, offset, true);
                    break;
                case EBorderSide.Right:
                    cell.setBorder(EBorderSide.Right, detail.style, width, detail.color, offset, true);
                    break;
                case EBorderSide.Bottom:
                    cell.setBorder(EBorderSide.Bottom, detail.style, width, detail.color, offset, true);
                    break;
            }
        }

        /// <summary>
        /// Final tie-break order among candidates with equal width and style: cell first, then row,
        /// column, body and table.
        /// </summary>
        private static EBorderCollapsedFrom[] _sourcePrecedence = new EBorderCollapsedFrom[] {
            EBorderCollapsedFrom.Cell,
            EBorderCollapsedFrom.Row,
            EBorderCollapsedFrom.Column,
            EBorderCollapsedFrom.Body,
            EBorderCollapsedFrom.Table
        };

        /// <summary>
        /// Picks the winning candidate: a hidden border wins at once with width 0; otherwise the
        /// widest wins, and at equal width the higher style value wins. Remaining ties go to the
        /// first source in _sourcePrecedence, and an empty candidate list writes a default side
        /// with width 0.
        /// </summary>
        private void resolveCell(FOTableCell cell, EBorderSide side, FOTableCell adjacent_cell, int col_num) {
            // A spanning cell can be its own neighbour across an inner slot edge; dropping it
            // keeps the width from being halved and written twice.
            if (cell == adjacent_cell) {
                adjacent_cell = null;
            }

            int max_width = -1;
            _borders_having_same_max_width.clear();
            EBorderStyle current_style = EBorderStyle.None;

            foreach (SideRTL candidate in m_candidates) {
                if (!candidate.getIsNone()) {
                    if (candidate.getIsHidden()) {
                        setBorderOnTwoAdjacentCells(cell, adjacent_cell, candidate, side, 0, col_num);
                        return;
                    }

                    // Worked example: widths 2, then 3 with style s1, then 3 with style s2 greater
                    // than s1 leave only the last candidate, and its full width is written.
                    if (_borders_having_same_max_width.Count == 0 || candidate.width_uncollapsed > max_width) {
                        max_width = candidate.width_uncollapsed;
                        _borders_having_same_max_width.clear();
                        _borders_having_same_max_width.push_back(candidate);
                        current_style = candidate.style;
                    } else if (candidate.width_uncollapsed == max_width) {
                        if (candidate.style > current_style) {
                            _borders_having_same_max_width.clear();
                            _borders_having_same_max_width.push_back(candidate);
                            current_style = candidate.style;
                        } else if (candidate.style == current_style) {
                            _borders_having_same_max_width.push_back(candidate);
                        }
                    }
                }
            }

            // No candidates means no border on this edge, and the default side is written to clear
            // it on both cells.
            if (_borders_having_same_max_width.Count == 0) {
                SideRTL none = new SideRTL();
                setBorderOnTwoAdjacentCells(cell, adjacent_cell, none, side, 0, col_num);
                return;
            }

            if (_borders_having_same_max_width.Count == 1) {
                SideRTL detail = (SideRTL)_borders_having_same_max_width[0];
                setBorderOnTwoAdjacentCells(cell, adjacent_cell, detail, side, detail.width_uncollapsed, col_num);
                return;
            }

            // Entries reach the tie list only with the current best style, so this filter keeps
            // all of them.
            _bordersWithBestStyle.clear();
            foreach (SideRTL detail in _borders_having_same_max_width) {
                if (detail.style == current_style) {
                    _bordersWithBestStyle.push_back(detail);
                }
            }

            if (_bordersWithBestStyle.Count == 0) {
                return;
            }

            if (_bordersWithBestStyle.Count == 1) {
                SideRTL detail = (SideRTL)_bordersWithBestStyle[0];
                setBorderOnTwoAdjacentCells(cell, adjacent_cell, detail, side, detail.width_uncollapsed, col_num);
                return;
            }

            // Within the first source present in the precedence list, the earliest added candidate
            // wins; when no candidate's source is listed, nothing is written.
            bool found = false;
            foreach (EBorderCollapsedFrom source in _sourcePrecedence) {
                foreach (SideRTL detail in _borders_having_same_max_width) {
                    if (detail.from == source) {
                        setBorderOnTwoAdjacentCells(cell, adjacent_cell, detail, side,
                                                   detail.width_uncollapsed, col_num);
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }
        }

        /// <summary>
        /// Replaces the row map with two rows at keys 0 and 1 and places the upper cells in grid
        /// row 0 and the lower cells in grid row 1 across their columns, ignoring rowspan. It
        /// returns the column count, which is the larger highest column including colspan of the
        /// two rows.
        /// </summary>
        private int setupArraysFor2RowsOnly(FOTableRow header_last, FOTableRow body_first,
                                             ExtendedList<FOTableCell> upper_cells,
                                             ExtendedList<FOTableCell> lower_cells) {
            int max_cols = Math.Max(header_last.getHighestColumnNumberIncludingColspan(),
                                     body_first.getHighestColumnNumberIncludingColspan());

            // Zero or fewer columns means there is nothing to resolve; the caller checks the same
            // value and returns.
            if (max_cols < 1) {
                return max_cols;
            }

            int max_rows = 2;

            _rows_by_row_number_map = new ExtendedMap<int, FOTableRow>();
            _rows_by_row_number_map.setObject(0, header_last);
            _rows_by_row_number_map.setObject(1, body_first);

            expand_grid(max_rows, max_cols);

            foreach (FOTableCell cell in upper_cells) {
                int x1 = cell.getColumnNumberLowestZeroBased();
                int x2 = cell.getColumnNumberHighestZeroBased();
                int y1 = 0;
                for (int x = x1; x <= x2 && x < max_cols; x++) {
                    ExtendedMap<int, FOTableCell> row_map = getGridCellsForRow(y1, true);
                    if (row_map != null) {
                        row_map.setObject(x, cell);
                    }
                }
            }

            foreach (FOTableCell cell in lower_cells) {
                int x1 = cell.getColumnNumberLowestZeroBased();
                int x2 = cell.getColumnNumberHighestZeroBased();
                int y2 = cell.getRowspan();
                int y1 = 1;
                for (int x = x1; x <= x2 && x < max_cols; x++) {
                    ExtendedMap<int, FOTableCell> row_map = getGridCellsForRow(y1, true);
                    row_map.setObject(x, cell);
                }
            }

            return max_cols;
        }

        /// <summary>
        /// Resolves only the edge between two rows: each slot of row 0 goes through
        /// resolveBottomBorder with max_rows 2, so row 1 and its cells compete. Because the row is
        /// not treated as the body's last, body, table and column bottom borders are left out, and
        /// no footer is passed.
        /// </summary>
        public void collapse(FOTableRow header_last, FOTableRow body_first,
                              ExtendedList<FOTableCell> upper_cells,
                              ExtendedList<FOTableCell> lower_cells,
                              bool lower_is_last_body, bool rtl) {
            int max_cols = setupArraysFor2RowsOnly(header_last, body_first, upper_cells, lower_cells);

            if (max_cols < 1) {
                return;
            }

            int row_num = 0;
            ExtendedMap<int, FOTableCell> cell_map_for_row = getGridCellsForRow(row_num, false);
            ObjectWithAttributes row_borders = (ObjectWithAttributes)_rows_by_row_number_map.getObject(row_num);

            for (int col_num = 0; col_num < max_cols; col_num++) {
                FOTableCell cell = (FOTableCell)cell_map_for_row.getObject(col_num);
                if (cell != null) {
                    ObjectWithAttributes cell_borders = cell;
                    bool is_last_row_in_body = false;
                    resolveBottomBorder(cell, is_last_row_in_body, lower_is_last_body,
                                       row_num, col_num, row_borders, cell_borders,
                                       null, 2, false);
                }
            }
        }

        /// <summary>
        /// Same two-row resolution as the collapse overload above, but the upper body's bottom and
        /// the lower body's top borders also compete on the shared edge.
        /// </summary>
        public void collapse_merging_two_parts(FOTableBody upper_body, FOTableBody lower_body,
                                                FOTableRow upper_body_last_row,
                                                FOTableRow lower_body_first_row,
                                                ExtendedList<FOTableCell> upper_cells,
                                                ExtendedList<FOTableCell> lower_cells,
                                                bool lower_is_last_body, bool rtl) {
            int max_cols = setupArraysFor2RowsOnly(upper_body_last_row, lower_body_first_row, upper_cells, lower_cells);

            if (max_cols < 1) {
                return;
            }

            int row_num = 0;
            ExtendedMap<int, FOTableCell> cell_map_for_row = getGridCellsForRow(row_num, false);
            ObjectWithAttributes row_borders = (ObjectWithAttributes)_rows_by_row_number_map.getObject(row_num);

            for (int col_num = 0; col_num < max_cols; col_num++) {
                FOTableCell cell = (FOTableCell)cell_map_for_row.getObject(col_num);
                if (cell != null) {
                    ObjectWithAttributes cell_borders = cell;
                    bool is_last_row_in_body = false;
                    resolve_bottom_border_merging_two_parts(upper_body, lower_body, cell, is_last_row_in_body,
                                                           lower_is_last_body, row_num, col_num,
                                                           row_borders, cell_borders,
                                                           null, 2, false, rtl);
                }
            }
        }

        /// <summary>
        /// Resolves a cell's left edge. When the cell reaches the highest column, the edge is the
        /// table's outer side, so body, table and row left borders compete. The column's and cell's
        /// left borders always compete, and a different cell in the next slot offers its right
        /// border and receives half the winning width.
        /// </summary>
        public void resolveLeft(FOTableCell cell, int row_num, int col_num,
                                 ObjectWithAttributes row_borders,
                                 ObjectWithAttributes cell_borders,
                                 int max_rows, int max_cols,
                                 ExtendedMap<int, FOTableCell> cell_map_for_row) {
            m_candidates.clear();

            // With max_cols 4, a cell spanning columns 2 to 3 gives 3 + 1 == 4 and so lies on the
            // table's outer left edge.
            if (cell.getColumnNumberHighestZeroBased() + 1 == max_cols) {
                addSideIfNotNone_LeftOrRight(new SideRTL(_body_borders, EBorderSide.Left, EBorderCollapsedFrom.Body));

                if (_table_borders.padding_left == 0) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(_table_borders, EBorderSide.Left, EBorderCollapsedFrom.Table));
                }

                if (row_borders.padding_left == 0) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(row_borders, EBorderSide.Left, EBorderCollapsedFrom.Row));
                }
            }

            if (_columns != null && !_columns.empty()) {
                FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                if (column != null) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(column, EBorderSide.Left, EBorderCollapsedFrom.Column));
                }
            }

            addSideIfNotNone_LeftOrRight(getCellBorderForRotatedCell(EBorderSide.Left, cell_borders));

            FOTableCell cell_to_right = null;
            // The slot at col_num + 1 is only checked inside the column count; a cell that spans
            // into it is its own neighbour and is ignored.
            if (col_num + 1 < max_cols) {
                cell_to_right = (FOTableCell)cell_map_for_row.getObject(col_num + 1);
                if (cell == cell_to_right) {
                    cell_to_right = null;
                }
                if (cell_to_right != null) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(cell_to_right, EBorderSide.Right, EBorderCollapsedFrom.Cell));
                }
            }

            resolveCell(cell, EBorderSide.Left, cell_to_right, col_num);
        }

        /// <summary>
        /// Resolves a cell's right edge from the column's right border, the left border of the
        /// column at col_num - 1 and the cell's own right border. At column 0, the outer edge, it
        /// also uses body, table and row right borders. The result is written to this cell only.
        /// </summary>
        public void resolveRightBorder(FOTableCell cell, int row_num, int col_num,
                                        ObjectWithAttributes row_borders,
                                        ObjectWithAttributes cell_borders,
                                        int max_rows, int max_cols,
                                        FOTableRow row,
                                        ExtendedMap<int, FOTableCell> cell_map_for_row) {
            m_candidates.clear();

            if (_columns != null && !_columns.empty()) {
                FOTableColumn column = (FOTableColumn)_columns.getObject(col_num);
                if (column != null) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(column, EBorderSide.Right, EBorderCollapsedFrom.Column));
                }

                // The previous column's left border is also a candidate here.
                column = (FOTableColumn)_columns.getObject(col_num - 1);
                // Checked for null, so when no column is stored under that number the candidate is
                // skipped.
                if (column != null) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(column, EBorderSide.Left, EBorderCollapsedFrom.Column));
                }
            }

            // Column 0 is the table's outer right edge, so only cells starting there compete with
            // the body, table and row right borders.
            if (cell.getColumnNumberLowestZeroBased() == 0) {
                addSideIfNotNone_LeftOrRight(new SideRTL(_body_borders, EBorderSide.Right, EBorderCollapsedFrom.Body));

                // The table's right border competes only without right padding; the row's is
                // checked the same way just below.
                if (_table_borders.padding_right == 0) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(_table_borders, EBorderSide.Right, EBorderCollapsedFrom.Table));
                }

                if (row_borders.padding_right == 0) {
                    addSideIfNotNone_LeftOrRight(new SideRTL(row_borders, EBorderSide.Right, EBorderCollapsedFrom.Row));
                }
            }

            addSideIfNotNone_LeftOrRight(new SideRTL(cell_borders, EBorderSide.Right, EBorderCollapsedFrom.Cell));

            // No adjacent cell is passed, so the width is not halved and the neighbour at col_num
            // - 1 is not written here.
            resolveCell(cell, EBorderSide.Right, null, col_num);
        }
    }
}
