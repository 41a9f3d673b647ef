using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.utils.borderresolvers;
using System;

namespace ibex4.destinations.pdf.writers;

internal class TableWriter : IDCollector, IPDFWriter
{
    
    /// <summary>
    /// Draws a table fragment: resolves collapsed borders across header, bodies and footer first,
    /// then writes content in three passes so every cell background sits under all content and all
    /// cell borders sit on top.
    /// </summary>
    public void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, object writee, bool add_objects, EPassType pass_type)
    {
        if (writee == null)
        {
            return;
        }
        FRenderingContext rc = adapter.getRC();
        FOTable table = (FOTable)writee;
        FOTableHeader header = null;
        FOTableFooter footer = null;
        if (table.getDoesHeaderApplyToThisFragment())
        {
            header = table.getHeader();
        }
        if (table.getDoesFooterApplyToThisFragment())
        {
            footer = table.getFooter();
        }
        // Adjacency pointers must be rebuilt before any border merge, since the resolvers walk the
        // cells to the right and below.
        if (table.getBordersAreCollapsed())
        {
            if (table.getRTL())
            {
                updateAdjacentCellPointersRTL(table, header, footer);
            }
            else
            {
                updateAdjacentCellPointers(table, header, footer);
            }
            mergeBorderOnHeader(rc, table, header);
            mergeBorderOnFooter(rc, table, footer);
            if (!table.empty())
            {
                /*
                ** line up the pointers of the last row
                ** in each fragment with first row in
                ** next fragment
                */
                FOTableBody lastBody = null;
                int count = 0;
                foreach (FOTableBody tableBody in table)
                {
                    if (lastBody != null)
                    {
                        // True only for the final pair, so the resolver knows the lower body ends
                        // the table fragment.
                        bool lastBodyInTable = count + 1 == table.size();
                        merge_borders_on_two_parts(rc, table, lastBody, tableBody, lastBodyInTable, table.getRTL());
                    }
                    lastBody = tableBody;
                    ++count;
                }
            }
        }

        CollectIdsAndIndexKeys(adapter, stack, tstack, table, add_objects);
        
        // The table's own tag wraps everything below, so grouping tags and cells nest inside it in
        // the structure tree.
        string StructureMapTag = table.GetTag(adapter.rc, "Table");

        using (MarkedContentScope scope = new MarkedContentScope(adapter, StructureMapTag, table.z_index, add_objects, table.XmlLang))
        {
            using (PushAllocationTransform p = new PushAllocationTransform(tstack, table))
            {
                /*
                 * background for the entire table. Table backgrounds should be
                 * rendered before back ground and borders of the table cells, if any
                 */
                adapter.WriteBackground(stack, tstack, table, true, add_objects);
                using (PushContentTransform q = new PushContentTransform(tstack, table))
                {
                    // Write the Table content - cell backgrounds, main writing loop, cell borders
                    EPassType[] passes = { EPassType.TableBackgroundsOnly, EPassType.Normal, EPassType.TableBordersOnly };
                    bool writeGroupingTags = true;
                    bool headerIsArtifact = false;
                    string headerTag = header == null ? "THead" : header.GetTag(adapter.rc, "THead");
                    int headerZIndex = header == null ? table.z_index : header.z_index;
                    string headerLang = header == null ? table.XmlLang : header.XmlLang;
                    // With the setting on, grouping tags are written even for an absent or empty
                    // header; otherwise no header or a header with no rows turns them off for
                    // header, bodies and footer alike.
                    if (adapter.rc.Settings.PDFUA_AlwaysOutputTheadTBodyTFooterEvenIfEmpty)
                    {
                        writeGroupingTags = true;
                    }
                    else if (header == null)
                    {
                        writeGroupingTags = false;
                    }
                    else if (header.getRows() == null || header.getRows().Count < 1)
                    {
                        writeGroupingTags = false;
                    }
                    // A repeated header on a continuation fragment can be marked as an artifact so
                    // assistive technology reads it only once.
                    if (adapter.rc.Settings.PDFUA_MarkNonFirstAppearanceOfTableHeaderAsArtifact && !table.getIsLeadingPart())
                    {
                        headerTag = "Artifact";
                        headerIsArtifact = true;
                    }
                    foreach (EPassType p1 in passes)
                    {
                        // Structure content is only added on the normal pass; the background and
                        // border passes reuse the same scopes without adding objects.
                        bool isNormalPass = p1 == EPassType.Normal;
                        // --- header -----------------------------
                        using (IDisposable headerScope = writeGroupingTags ? new MarkedContentScope(adapter, headerTag, headerZIndex, isNormalPass, headerLang) : null)
                        {
                            if (header != null)
                            {
                                using (headerIsArtifact ? new ArtifactMarkedContentScope(adapter, headerZIndex, isNormalPass) : null)
                                {
                                    if (p1 == EPassType.TableBackgroundsOnly && headerScope is ArtifactMarkedContentScope)
                                    {
                                        adapter.WriteArtifactBeginningToStream(headerZIndex, isNormalPass);
                                    }
                                    // Header cell details are cleared once per fragment, on the
                                    // first pass, before the header is written again.
                                    if (p1 == EPassType.TableBackgroundsOnly && adapter.rc.CreatingPDFUA())
                                    {
                                        rc.ClearTHDetails(header.ObjectNumberInternal);
                                    }
                                    WriterFactory.Write(adapter, stack, tstack, header, add_objects, p1);
                                }
                            }
                        }
                        // ---body ------------------------------
                        if (p1 == passes[0])
                        {
                            int bodyCount = table.size();
                            int bodyIndex = 0;
                            foreach (FOTableBody tableBody in table)
                            {
                                tableBody.bIsFirstBody = bodyIndex == 0;
                                tableBody.bIsLastBody = bodyIndex + 1 == bodyCount;
                                bodyIndex++;
                            }
                        }
                        foreach (FOTableBody tableBody in table)
                        {
                            using (writeGroupingTags ? new MarkedContentScope(adapter, "TBody", tableBody.z_index, isNormalPass, tableBody.XmlLang) : null)
                            {
                                WriterFactory.Write(adapter, stack, tstack, tableBody, add_objects, p1);
                            }
                        }

                        // ---footer ------------
                        if (footer != null)
                        {
                            string footerTag = footer.GetTag(adapter.rc, "TFoot");
                            // The footer is known to be non-null here, so this always takes the
                            // footer's language.
                            string footerLang = footer != null ? footer.XmlLang : table.XmlLang;
                            using (writeGroupingTags ? new MarkedContentScope(adapter, footerTag, footer.z_index, isNormalPass, footerLang) : null)
                            {
                                WriterFactory.Write(adapter, stack, tstack, footer, add_objects, p1);
                            }
                        }
                    }
                }
                /*
                 * Render the borders of the table (borders around the table, around each row,
                 * around group of rows etc.)
                 */
                if (!BorderEval.getIsBackgroundOnly(stack, table))
                {
                    adapter.WriteBorders(stack, tstack, table, add_objects);
                }
            }
        }
    }
    /// <summary>
    /// Merge borders on header and first fragment.
    /// The first cell on the first row of a fragment is used to resolve the top border
    /// of the last row of the header. The first cell on the first row of the first fragment
    /// is used to resolve the top border of the last row of the header just as required
    /// at the bottom of a fragment
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="table"></param>
    /// <param name="header"></param>
    private void mergeBorderOnHeader(FRenderingContext rc, FOTable table, FOTableHeader header)
    {
        if (header == null)
        {
            return;
        }
        if (table == null)
        {
            return;
        }
        if (!table.getBordersAreCollapsed())
        {
            return;
        }
        if (table.empty())
        {
            return;
        }
        FOTableBody firstBody = table.first();
        bool lastFragmentInTable = (table.size() == 1);
        merge_borders_on_two_parts(rc, table, header, firstBody, lastFragmentInTable, table.getRTL());
    }
    /// <summary>
    /// Builds a grid over header, body and footer rows so each cell can point to the cell on its
    /// right and the cells below it, for LTR collapsed borders.
    /// </summary>
    private void updateAdjacentCellPointers(FOTable table, FOTableHeader header, FOTableFooter footer)
    {
        /*
         * Assemble a single list of all rows including those in header and footer
         */
        ExtendedList<object> all_rows = new ExtendedList<object>();
        /*
         * the header, if any, comes first
         */
        addRowsFromFragment(all_rows, header);
        /*
         * then the table body fragments
         */
        foreach (FOTableBody body in table)
        {
            addRowsFromFragment(all_rows, body);
        }
        /*
         * lastly, the footer
         */
        addRowsFromFragment(all_rows, footer);
        /*
         * Count the columns in the longest row; this may not be the same as table.numColumns()
         */
        int max_columns_in_any_row = 0;
        foreach (FOTableRow fo_row in all_rows)
        {
            max_columns_in_any_row = System.Math.Max(max_columns_in_any_row, fo_row.getHighestColumnNumberIncludingColspan());
        }
        // A table whose rows have no columns leaves all pointers unset.
        if (max_columns_in_any_row < 1)
        {
            return;
        }
        /*
         * While looping through the rows, record cells in an array for fast lookup by
         * column number, and find the next cell to the right
         */
        FOTableCell[,] cell_in_current_row_of_column = new FOTableCell[all_rows.size(), max_columns_in_any_row];
        int row_index = 0;
        foreach (object obj in all_rows)
        {
            FOTableRow fo_row = (FOTableRow)obj;
            foreach (FOTableCell fo_cell in fo_row)
            {
                /*
                 * reset state for border drawing
                 */
                fo_cell.top_border_rendered_already = false;
                fo_cell.left_border_rendered_already_across_n_rows = 0;
                int first_col = fo_cell.getColumnNumberLowestZeroBased();
                int last_col = fo_cell.getColumnNumberHighestZeroBased();
                int span = fo_cell.getRowspan();
                for (int rowspanIx = 0; rowspanIx < span; rowspanIx++)
                {
                    for (int colIx = first_col; colIx <= last_col; colIx++)
                    {
                        // A rowspan that reaches past the last row is clipped so the grid index
                        // stays in range.
                        if ((row_index + rowspanIx) < all_rows.size())
                        {
                            cell_in_current_row_of_column[row_index + rowspanIx, colIx] = fo_cell;
                        }
                    }
                }
                fo_cell.initialiseCellsBelow();
            }
            row_index++;
        }
        /*
         * Now we have a bitmap of cells allowing quick lookup. For display purposes in LTR mode,
         * a cell needs to know the one to the right and the one below. Store pointers if not
         * already stored
         */
        ExtendedMap<FOTableCell, ExtendedList<int>> spansColumns = new ExtendedMap<FOTableCell, ExtendedList<int>>();
        for (int row_ix = 0; row_ix < all_rows.size(); row_ix++)
        {
            for (int col_ix = 0; col_ix < max_columns_in_any_row; col_ix++)
            {
                FOTableCell fo_cell_1 = cell_in_current_row_of_column[row_ix, col_ix];
                if (fo_cell_1 != null)
                {
                    /*
                     * does cell have a pointer assigned already?
                     */
                    bool spansAlreadyKnown = false;
                    if (spansColumns.ContainsKey(fo_cell_1))
                    {
                        ExtendedList<int> spanCols = spansColumns.get(fo_cell_1);
                        if (spanCols.contains(col_ix))
                        {
                            spansAlreadyKnown = true;
                        }
                        else
                        {
                            spanCols.push_back(col_ix);
                        }
                    }
                    else
                    {
                        ExtendedList<int> spanCols = new ExtendedList<int>();
                        spanCols.push_back(col_ix);
                        spansColumns.Add(fo_cell_1, spanCols);
                    }
                    if (!spansAlreadyKnown)
                    {
                        int span = fo_cell_1.getRowspan();
                        // Offset is the column within the cell's own span; for example column 3 of
                        // a cell starting at column 2 gives offset 1.
                        int offset = col_ix - fo_cell_1.getColumnNumberLowestZeroBased();
                        // Row below is row_ix + span, which is correct only when row_ix is the
                        // cell's first row; later rows of the span are skipped through
                        // spansColumns.
                        if (row_ix + span < all_rows.size())
                        {
                            /*
                             * set column to right of lower left corner to the corner
                             */
                            fo_cell_1.setCellBelow(offset, cell_in_current_row_of_column[row_ix + span, col_ix]);
                        }
                    }
                    /*
                     * consider cell to the right
                     */
                    if (col_ix == fo_cell_1.getColumnNumberHighestZeroBased())
                    {
                        if (col_ix + 1 < max_columns_in_any_row)
                        {
                            FOTableCell fo_cell_2 = cell_in_current_row_of_column[row_ix, col_ix + 1];
                            if (fo_cell_2 != null)
                            {
                                if (fo_cell_1.getColumnNumberHighestZeroBased() + 1 == fo_cell_2.getColumnNumberLowestZeroBased())
                                {
                                    /*
                                     * cells abut, we need a pointer
                                     */
                                    fo_cell_1.setCellOnRight(fo_cell_2);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null header, body or footer adds no rows.
    /// </summary>
    private void addRowsFromFragment(ExtendedList<object> all_rows, FOTableBody fragment)
    {
        if (fragment == null)
        {
            return;
        }
        foreach (FOTableRow row in fragment)
        {
            all_rows.push_back(row);
        }
    }

    /// <summary>
    /// Merge borders on last fragment and footer. The last cell on the last row of the last fragment is used
    /// to resolve the bottom border of the first row of the footer.
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="table"></param>
    /// <param name="footer"></param>
    private void mergeBorderOnFooter(FRenderingContext rc, FOTable table, FOTableFooter footer)
    {
        if (footer == null)
        {
            return;
        }
        if (table == null)
        {
            return;
        }
        if (!table.getBordersAreCollapsed())
        {
            return;
        }
        if (table.empty())
        {
            return;
        }
        FOTableBody lastBody = table.last();
        bool rtl = table.getRTL();
        /*
         * we lie and say the lower_body (unlike on header/first fragment merging) is the last fragment in order to
         * trigger the on-demand calc of borders
         */
        merge_borders_on_two_parts(rc, table, lastBody, footer, true, rtl);
    }

    /// <summary>
    /// Returns without merging when either part, either list of edge cells or either edge row is
    /// missing.
    /// </summary>
    private void merge_borders_on_two_parts(FRenderingContext rc, FOTable table, FOTableBody upper_body, FOTableBody lower_body, bool lower_is_last_body, bool rtl)
    {
        if (upper_body == null)
        {
            return;
        }
        if (lower_body == null)
        {
            return;
        }
        ExtendedList<FOTableCell> upper_end_cells = upper_body.getCellsEndingInLastRow();
        ExtendedList<FOTableCell> lower_end_cells = lower_body.getCellsStartingInFirstRow();
        if (upper_end_cells == null)
        {
            return;
        }
        if (lower_end_cells == null)
        {
            return;
        }
        FOTableRow last_upper_row = upper_body.getLastRow();
        FOTableRow first_lower_row = lower_body.getFirstRow();
        if (last_upper_row == null)
        {
            return;
        }
        if (first_lower_row == null)
        {
            return;
        }
        if (rtl)
        {
            CollapsedBorderResolverRTL border_resolver = new CollapsedBorderResolverRTL(rc, table, lower_body);
            border_resolver.collapse_merging_two_parts(upper_body, lower_body,
                                                        last_upper_row, first_lower_row, upper_end_cells, lower_end_cells, lower_is_last_body, rtl);
        }
        else
        {
            CollapsedBorderResolverLTR border_resolver = new CollapsedBorderResolverLTR(rc, table, lower_body);
            border_resolver.collapse_merging_two_parts(upper_body, lower_body,
                                                             last_upper_row, first_lower_row, upper_end_cells, lower_end_cells, lower_is_last_body, rtl);
        }
    }

    /// <summary>
    /// Store pointers to adjacent cells for collapsed border resolution in right-to-left tables
    /// </summary>
    /// <param name="table"></param>
    /// <param name="header"></param>
    /// <param name="footer"></param>
    private void updateAdjacentCellPointersRTL(FOTable table, FOTableHeader header, FOTableFooter footer)
    {
        /*
         * Assemble a single list of all rows including those in header and footer
         */
        ExtendedList<object> all_rows = new ExtendedList<object>();
        /*
         * the header, if any, comes first
         */
        addRowsFromFragment(all_rows, header);
        /*
         * then the table body fragments
         */
        foreach (FOTableBody body in table)
        {
            addRowsFromFragment(all_rows, body);
        }
        /*
         * lastly, the footer
         */
        addRowsFromFragment(all_rows, footer);
        /*
         * Count the columns in the longest row; this may not be the same as table.numColumns()
         */
        int max_columns_in_any_row = 0;
        foreach (FOTableRow fo_row in all_rows)
        {
            max_columns_in_any_row = System.Math.Max(max_columns_in_any_row, fo_row.getHighestColumnNumberIncludingColspan());
        }
        if (max_columns_in_any_row < 1)
        {
            return;
        }
        /*
         * While looping through the rows, record cells in an array for fast lookup by
         * column number
         */
        FOTableCell[,] cell_in_current_row_of_column = new FOTableCell[all_rows.size(), max_columns_in_any_row];
        int row_index = 0;
        foreach (object obj in all_rows)
        {
            FOTableRow fo_row = (FOTableRow)obj;
            foreach (FOTableCell fo_cell in fo_row)
            {
                /*
                 * reset state for border drawing
                 */
                fo_cell.top_border_rendered_already = false;
                fo_cell.left_border_rendered_already_across_n_rows = 0;
                int first_col = fo_cell.getColumnNumberLowestZeroBased();
                int last_col = fo_cell.getColumnNumberHighestZeroBased();
                int span = fo_cell.getRowspan();
                for (int rowspanIx = 0; rowspanIx < span; rowspanIx++)
                {
                    for (int colIx = first_col; colIx <= last_col; colIx++)
                    {
                        if ((row_index + rowspanIx) < all_rows.size())
                        {
                            cell_in_current_row_of_column[row_index + rowspanIx, colIx] = fo_cell;
                        }
                    }
                }
                fo_cell.initialiseCellsBelow();
            }
            row_index++;
        }
        /*
        ** Now we have a bitmap of cells allowing quick lookup. For display purposes
        ** in RTL mode, a cell needs to know the one to the left and the one below.
        ** store pointers if not already stored
        */
        ExtendedMap<FOTableCell, ExtendedList<int>> spansColumns = new ExtendedMap<FOTableCell, ExtendedList<int>>();
        for (int row_ix = 0; row_ix < all_rows.size(); row_ix++)
        {
            for (int col_ix = 0; col_ix < max_columns_in_any_row; col_ix++)
            {
                FOTableCell fo_cell_1 = cell_in_current_row_of_column[row_ix, col_ix];
                if (fo_cell_1 != null)
                {
                    /*
                     * does cell have a pointer assigned already?
                     */
                    bool spansAlreadyKnown = false;
                    if (spansColumns.ContainsKey(fo_cell_1))
                    {
                        ExtendedList<int> spanCols = spansColumns.get(fo_cell_1);
                        if (spanCols.contains(col_ix))
                        {
                            spansAlreadyKnown = true;
                        }
                        else
                        {
                            spanCols.push_back(col_ix);
                        }
                    }
                    else
                    {
                        ExtendedList<int> spanCols = new ExtendedList<int>();
                        spanCols.push_back(col_ix);
                        spansColumns.Add(fo_cell_1, spanCols);
                    }
                    if (!spansAlreadyKnown)
                    {
                        int span = fo_cell_1.getRowspan();
                        int offset = col_ix - fo_cell_1.getColumnNumberLowestZeroBased();
                        if (row_ix + span < all_rows.size())
                        {
                            /*
                             * set column to right of lower left corner to the corner
                             */
                            fo_cell_1.setCellBelow(offset, cell_in_current_row_of_column[row_ix + span, col_ix]);
                        }
                    }
                    /*
                     * consider cell to the right
                     */
                    if (col_ix == fo_cell_1.getColumnNumberHighestZeroBased())
                    {
                        if (col_ix + 1 < max_columns_in_any_row)
                        {
                            FOTableCell fo_cell_2 = cell_in_current_row_of_column[row_ix, col_ix + 1];
                            if (fo_cell_2 != null)
                            {
                                if (fo_cell_1.getColumnNumberHighestZeroBased() + 1 == fo_cell_2.getColumnNumberLowestZeroBased())
                                {
                                    /*
                                     * cells abut, we need a pointer
                                     */
                                    fo_cell_1.setCellOnRight(fo_cell_2);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
