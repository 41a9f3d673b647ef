namespace ibex4.formattingobjects.tables
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using ibex4.collections;
    using ibex4.config;
    using ibex4.constants;
    using ibex4.destinations.pdf.writers;
    using ibex4.interfaces;
    using ibex4.layout;
    using ibex4.logical;
    using ibex4.properties;
    using ibex4.regions;
    using ibex4.renderer;
    using ibex4.utils;
    using ibex4.utils.columnwidthcalcs;
    using ibex4.utils.helpers;

    // Table rows are no longer primarily block-level, but for the purpose of breaking they remain
    // block-level.

    internal class FOTableRow : BlockLevelNode, System.ICloneable, IHorizontalChildren, IPDFWritable, IVisitable, SupportsPartialSolutions
    {
        public ExtendedList<FOTableCell> m_cells = new ExtendedList<FOTableCell>();
        private ExtendedList<object> _pending_at_creation;
        private int _highest_column_found_so_far;

        public bool formatted;
        public bool bIsFirstRow;
        public bool bIsLastRow;

        private FOTableHeader _applicable_header;
        private FOTableFooter _applicable_footer;
        private bool _is_last_row_in_table = false;

        public FOTableRow(FRenderingContext rc) : base(rc)
        {
        }


        public override object Clone()
        {
            FOTableRow clone = (FOTableRow)base.Clone();
            if (m_cells != null) {
                clone.m_cells = (ExtendedList<FOTableCell>)m_cells.Clone();
                FormattingHelper.setParentOfAllChildrenInCollection(clone, clone.m_cells);
            }

            return clone;
        }

        public void setIsLastRowInTable(bool is_last)
        {
            _is_last_row_in_table = is_last;
        }

        private bool rtl()
        {
            // Only the "rl-tb" writing mode counts as right-to-left here.
            return "rl-tb".Equals(get(Ids.WRITING_MODE).getString(this));
        }

        public void insertInColumnNumberPositionReplacing(FOTableCell cell, bool doing_split)
        {
            cell.setParent(this);
            int colno = cell.getColumnNumberLowestZeroBased();

            for (int i = 0; i < m_cells.size(); i++) {
                // The list stays ordered by lowest column, and a new cell goes before any cell at
                // the same or a higher column.
                if (m_cells.getAt(i).getColumnNumberLowestZeroBased() >= colno) {
                    m_cells.Insert(i, cell);
                    return;
                }
            }

            m_cells.push_back(cell);
        }

        public void insertInColumnNumberPosition(FOTableCell cell, bool doing_split)
        {
            if (cell == null) {
                return;
            }

            cell.setParent(this);
            int colno = cell.getColumnNumberLowestZeroBased();

            // If this is a post-split cell, it will still contain its pending rowspan information from the pre-split cell.
            // This means that when we are added to a row with fewer cells, we end up having a virtual cell        placed before us in the column-assignment loop
            // and the result is we are still assigned a cell number at the position we occupied before the split.
            // Now, in fact if it was found that the row was short we should've previously expanded the row to account
            // for a placeholder cell, or quite possibly we have to remove a placeholder cell.
            // A further twist is that while this fixes the original column no, if this cell has pending span into the following row,
            // there may need to be a placeholder cell inserted.

            if (doing_split) {
                if (_pending_at_creation != null && cell != null) {
                    int cell_colno = cell.getColumnNumberLowestZeroBased();
                    foreach (FOTableCell c in _pending_at_creation) {
                        int c_colno = c.getColumnNumberLowestZeroBased();
                        if (c_colno == cell_colno) {
                            // The loop stops right after the removal, so the list is not iterated
                            // once it has changed.
                            _pending_at_creation.remove(c);
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < m_cells.size(); i++) {
                FOTableCell c = m_cells.getAt(i);
                int c_colno = c.getColumnNumberLowestZeroBased();

                if (c.m_columnNumberCellStartsIn == colno) {
                    m_cells.setAt(i, cell);
                    return;
                }
                if (c_colno >= colno) {
                    m_cells.Insert(i, cell);
                    return;
                }
            }

            m_cells.push_back(cell);
        }

        public void ExpandCellsToRowHeight()
        {
            int height_of_separation = 0;
            if (SeparationHelper.getIsSeparate(this)) {
                height_of_separation = SeparationHelper.getBlockProgressionDimension(this);
            }

            // Height each cell is stretched to: the row's allocated height less the separation gap
            // and the row's own before/after borders and padding. For example, 500 allocated, a 20
            // gap and 30 of borders and padding give 450.
            int rowheight = allocation_block_progression_dimension - height_of_separation
                - getBordersAndPaddingBlockProgressionDimension();

            foreach (FOTableCell c in m_cells) {
                // The small-content expansion is reset before expanding again, so repeated calls
                // don't stack their expansion on top of the last one.
                c.ExpansionOfSmallContentToRowHeight = 0;
                c.ExpandInRowBPDTo(rowheight);
            }
        }

        public ExtendedList<FOTableCell> getCells()
        {
            return m_cells;
        }

        /// <summary>
        /// Adds up the colspans and ignores any gaps left by explicit column numbers.
        /// </summary>
        public int getActualMaxColumnCount()
        {
            if (m_cells == null) {
                return 0;
            }

            int maxColumns = 0;

            foreach (FOTableCell column in m_cells) {
                int colspan = column.getColspan();
                maxColumns += colspan;
            }

            return maxColumns;
        }

        public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
        {
            applyAnyRelativePositioning();
            recalculateOwnBlockProgressionDimension(rc);

            ExpandCellsToRowHeight();

            foreach (FOTableCell cell in m_cells) {
                cell.PerformPostLayoutExpansionAndAlignment(rc);
            }
        }

        // Since we've moved to having all rows in a table body put on a page in the same and only operation,
        // and since the effect of pending rowspan is to add space to the row before and after if the thing
        // comes on or off the page we actually need to track the amount of pending rowspan to ensure that
        // we don't emit fewer rows than the number in a block and don't emit more than can fit on a single
        // page.

        public int getPendingRowspanForCellsWhichHaveKeepTogether(FRenderingContext rc, int mps)
        {
            int pending_span = 0;
            foreach (FOTableCell c in m_cells) {
                int rowspan = c.getRowspan();
                if (rowspan > 1 && c.getKeepTogetherInPageOrColumn(rc, mps)) {
                    // The maximum span is taken, not the sum, because the cells' spans run in
                    // parallel.
                    pending_span = Math.Max(pending_span, rowspan);
                }
            }

            return pending_span;
        }

        public override string getDescriptionForErrorMessages()
        {
            return "row";
        }

        public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            return null;
        }

        public ExtendedList<object> getHorizontalChildren()
        {
            ExtendedList<object> r = new ExtendedList<object>();
            foreach (FOTableCell cell in m_cells) {
                r.push_back(cell);
            }

            return r;
        }

        public int getHighestColumnNumber()
        {
            // Starts from the cell count, so the result is never below the number of cells.
            int columnCount = m_cells.Count;

            foreach (FOTableCell column in m_cells) {
                columnCount = Math.Max(columnCount, column.getColumnNumberHighestZeroBased() + 1);
            }

            return (columnCount);
        }

        public int getHighestColumnNumberIncludingColspan()
        {
            int ret = m_cells.Count;
            foreach (FOTableCell cell in m_cells) {
                ret = Math.Max(ret, cell.getColumnNumberHighestZeroBased() + 1);
            }

            return ret;
        }

        public void expandLastRowToMeetTableHeight(FRenderingContext rc, int expansion)
        {
            allocation_block_progression_dimension += expansion;
            content_block_progression_dimension += expansion;
            ExpandCellsToRowHeight();
        }

        private ExtendedList<FOTableRow> getPrecedingRows(int numToFetch)
        {
            FOTableBody body = getContainingTableBody();
            if (body == null) {
                return null;
            }

            return body.getNPreceedingRows(this, numToFetch);
        }

        // [style that is used regardless of content when there are no running spans]
        // 15.19.1
        // This pretty much means that the row height is the max of all the heights of appearances +
        // borders from other cells in the row.
        // i.e. All the other cells will end up with the same height as this
        //      cell.
        //
        // Also true of body: "4.6 Row-Height of the table-(header|body|footer)"
        private bool setRowHeightFromSpecifiedIfNoNonRowspanCells()
        {
            bool already_calculated = false;

            if (!getHasBeenSplit()) {
                Property block_progression_dimension = null;
                if (GetHasPropertyNotInherited(Ids.BLOCK_PROGRESSION_DIMENSION)) {
                    block_progression_dimension = get(Ids.BLOCK_PROGRESSION_DIMENSION).get(Ids.OPTIMUM);
                }

                if (block_progression_dimension != null && !block_progression_dimension.getIsAuto(this)) {
                    int mps = block_progression_dimension.getMps(this);

                    // Go through the preceding rows looking for spanned cells that cause this to
                    // need to be taller than its own specified height. Make allowance for yet to
                    // be constructed rows and assume that the rowspan is simple.

                    ExtendedList<FOTableCell> cellsEndingOnThisRowOrLater = new ExtendedList<FOTableCell>();

                    // The count only bounds how far back to look, so it takes every earlier row of
                    // any real table.
                    ExtendedList<FOTableRow> rows = getPrecedingRows(999); // Last argument is just a big number, there should be no table this big
                    if (rows != null) {
                        // Offset for the rows listed from the furthest back. A cell in the row n
                        // steps back ends on this row when its rowspan is n + 1, which is when
                        // rowspan + i - 1 equals 0. For example, with three preceding rows, a cell
                        // in the first listed row must span 4 rows to qualify.
                        int i = -rows.size();
                        foreach (FOTableRow row in rows) {
                            foreach (FOTableCell cell in row) {
                                if (cell.getRowspan() + i - 1 == 0) {
                                    cellsEndingOnThisRowOrLater.push_back(cell);
                                }
                            }

                            i++;
                        }
                    }

                    int extent = 0;
                    if (cellsEndingOnThisRowOrLater != null && cellsEndingOnThisRowOrLater.size() > 0) {
                        // foreach cell we are inspecting ...
                        foreach (FOTableCell cell in cellsEndingOnThisRowOrLater) {
                            // The part of a spanning cell that falls in this row is its full
                            // height less the rows above that it also covers. For example, a 300
                            // cell spanning three rows, with 100 and 80 above it, needs 120 here.
                            int hostproposedextent = cell.allocation_block_progression_dimension;
                            ExtendedList<FOTableRow> subrows = getPrecedingRows(cell.getRowspan() - 1);
                            if (subrows != null) {
                                // .. subtract the bpd of all the rows which don't include it
                                foreach (FOTableRow tr in subrows) {
                                    hostproposedextent -= tr.allocation_block_progression_dimension;
                                }
                            }

                            // .. to find its extent as applied to this row.
                            extent = Math.Max(extent, hostproposedextent);
                        }
                    }

                    // The specified height only wins when it exceeds what the spanning cells need.
                    // Otherwise the caller works the height out from content.
                    if (mps > extent) {
                        allocation_block_progression_dimension = mps;
                        already_calculated = true;
                    }
                }
            }

            return already_calculated;
        }

        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            // A row with no inline width has not been positioned yet, and its height is left as it
            // was.
            if (allocation_ipd == 0) {
                return;
            }
            
            bool allCellsRowspanned = true;
            foreach (FOTableCell cell in m_cells) {
                if (cell.getRowspan() < 2) {
                    allCellsRowspanned = false;
                    break;
                }
            }

            // The height is rebuilt from scratch each time, so earlier results and expansions
            // never feed back into it.
            allocation_block_progression_dimension = 0;

            // [style that is used regardless of content when there are no running spans]
            // 15.19.1
            // This pretty much means that the row height is the max of all the heights of appearances +
            // borders from other cells in the row.
            // i.e. All the other cells will end up with the same height as this
            //      cell.
            //
            // Also true of body: "4.6 Row-Height of the table-(header|body|footer)"

            if (allCellsRowspanned && !setRowHeightFromSpecifiedIfNoNonRowspanCells()) {
                // [style that is used when there are cells spanning merged using content]

                // If all the cells are rowspanned, we have to work out the height of
                // this row from the height of the rows it spans. (i.e. the rows which
                // it's also in.)

                // As we don't have a set height, we therefore base the height of the
                // row on (recursively) it's own contents.

                // Note that this happens to give rise to the right results for the
                // end of tables split over a page, but is based on the fact that we
                // pushed all the rows out onto the last page.

                // The rule is that each cell must be the same height as the sum
                // of the heights of its rows.

                // So the 'target height' of a row when using maximal height
                // calculations using rowspans is the height of the largest cell
                // ending in it - the total of the heights of the rows prior to this
                // one the row spans as reported by the preceding rows.

                ExtendedList<FOTableCell> cellsEndingOnThisRowOrLater = new ExtendedList<FOTableCell>();
                // Same ending-row test as in setRowHeightFromSpecifiedIfNoNonRowspanCells: a cell
                // n rows back with rowspan n + 1 ends on this row.
                ExtendedList<FOTableRow> rows = getPrecedingRows(999); // Last argument is just a big number, there should be no table this big
                if (rows != null) {
                    // foreach preceding row ...
                    int i = -rows.size();
                    foreach (FOTableRow row in rows) {
                        // foreach cell this goes into ...
                        foreach (FOTableCell cell in row) {
                            // compute it's span, if it ends on this row, add it to the list of cells
                            if (cell.getRowspan() + i - 1 == 0) {
                                cellsEndingOnThisRowOrLater.push_back(cell);
                            }
                        }

                        i++;
                    }
                }

                if (cellsEndingOnThisRowOrLater != null && cellsEndingOnThisRowOrLater.size() > 0) {
                    int extent = 0;
                    
                    // foreach cell we are inspecting ...
                    foreach (FOTableCell cell in cellsEndingOnThisRowOrLater) {
                        int hostproposedextent = cell.allocation_block_progression_dimension;
                        
                        // Fetches the rows this cell covers above this one, rowspan - 1 of them,
                        // so only their heights are taken off.
                        ExtendedList<FOTableRow> subrows = getPrecedingRows(cell.getRowspan() - 1);
                        if (subrows != null) {
                            // .. subtract the bpd of all the rows which don't include it
                            foreach (FOTableRow tr in subrows) {
                                hostproposedextent -= tr.allocation_block_progression_dimension;
                            }
                        }
                        
                        // .. to find its extent as applied to this row.
                        extent = Math.Max(extent, hostproposedextent);
                    }

                    // The extent is added onto zero, since the height was reset just before.
                    allocation_block_progression_dimension += extent;
                }
            }

            // Still zero means the spanning-cell pass gave nothing (or didn't run). The height
            // then comes from the tallest cell.
            if (allocation_block_progression_dimension == 0) {
                // If we got here, either we are spanning rows and doing it by setting an extra amount, or
                // we have non-spanned cells, in which case we are doing it the normal way.

                foreach (FOTableCell cell in m_cells) {
                    int cell_extent = 0;

                    // The cell that ends on this row or earlier. Note
                    // that this works because you have to be stretching from the
                    // minimum row, and no non-'last-generation' cells have reached
                    // here - i.e. incomplete columns.

                    // For this to work, we always calculate the overflow (i.e. the number
                    // of BPD this cell is using below its subgroup)

                    // Again, note that we distribute the overflow at the first opportunity,
                    // i.e. the first time that we detect the need to have overflow.

                    cell_extent = cell.allocation_block_progression_dimension - cell.ExpansionOfCellForSpanningMultipleRows;

                    // only used for cells without rowspan.
                    if (cell.getRowspan() == 1 | allCellsRowspanned == true) {
                        allocation_block_progression_dimension = Math.Max(allocation_block_progression_dimension, cell_extent);
                    }
                }
            }

            // beware of the different cases as we may be in collapsed border, separate borders
            // where the problems are: applying uncollapsed borders on a last row in a split table
            // etc

            content_block_progression_dimension = allocation_block_progression_dimension;

            // add borders and padding on rows

            bool separated = SeparationHelper.getIsSeparate(this);

            // With separate borders the row adds only padding, because the cells draw their own
            // borders.
            if (separated) {
                allocation_block_progression_dimension += amountOfBlockPDPadding();
            } else {
                allocation_block_progression_dimension += getBordersAndPaddingBlockProgressionDimension();
            }

           // Note that if we are doing an item that *doesn't* end the row group, we want space BELOW the last row,
           // but also ABOVE the on following it. This is correct for the table as a whole, but we're trying to count
           // height on a page, so if we allow a height for a row containing space below, we don't also want space above
           // causing the row group to be page overlength.

           // With separate borders, there is no last row, so please don't glitch there.

           if (m_cells.Count > 0) {
               // One separation gap is counted below each row except the table's last one. That
               // way a page total counts exactly one gap per row, and no extra gap above the next
               // row.
               if (separated && !_is_last_row_in_table) {
                   allocation_block_progression_dimension += SeparationHelper.getBlockProgressionDimension(this);
               }
           }
           
            // A specified block-progression-dimension is applied last, so it can override the
            // computed height.
            setBlockProgressionDimensionIfSpecified(false);
        }

        public void replace(FOTableCell oldCell, FOTableCell newCell)
        {
            if (m_cells != null) {

                for (int i = 0; i < m_cells.size(); i++) {
                    if (oldCell == m_cells[i]) {
                        m_cells.setAt(i, newCell);
                        return; // replace only the first sighting
                    }
                }
            }
        }

        public IPDFWriter getWriter()
        {
            return new TableRowWriter();
        }

        // FO code for rows in tables
        public override bool positionChildElementsImpl(FRenderingContext rc, AreaStack stack, int block_progression_dimension_limit, bool discard_any_overflow, ibex4.layout.Spacing spacing, int current_column_number_zerobased)
        {
            FOTable containing_table = stack.getTable();

            if (containing_table == null) {
                return true;
            }

            // position_cell writes column widths into this array, so it works on a copy and the
            // table's own widths stay unchanged.
            int[] colWidths = containing_table.getColWidths();
            int[] modColWidths = null;
            if (colWidths != null) {
                modColWidths = new int[colWidths.Length];
                Array.Copy(colWidths, 0, modColWidths, 0, colWidths.Length);
            }

            // Ensure that the cells know what they're doing.
            if (m_cells != null && !m_cells.empty()) {
                foreach (FOTableCell c in m_cells) {
                    c.calcTraits();
                }

                FOTableCell cell = m_cells.first();
                int cell_col_start = cell.getColumnNumberLowestZeroBased();
                if (cell_col_start == 0) {
                    cell.setIsFirstCellInRow(true);
                }

                cell = m_cells.last();
                int cell_last_col = cell.getColumnNumberHighestZeroBased();
                if (modColWidths != null && cell_last_col + 1 == modColWidths.Length) {
                    cell.setIsLastCellInRow(true);
                }
            }

            int halfInterCellGap = 0;
            bool is_separate = SeparationHelper.getIsSeparate(this);

            if (is_separate) {
                halfInterCellGap = SeparationHelper.getInlineProgressionDimension(this) / 2;
            }

            int[] cumulativeBPDs = new int[modColWidths.Length];
            if (getRTL()) {
                // We're going to lay this row out right to left. This means work out cumulativeBPDs
                // from the right hand end of the table.
                for (int i = 0; i < cumulativeBPDs.Length && i <= modColWidths.Length; i++) {
                    if (i == 0) {
                        // In right-to-left order, column 0 starts at the right end. For example,
                        // content width 1000 with widths 300 and 200 gives starts of 700 and 500.
                        cumulativeBPDs[i] = content_ipd - modColWidths[i];
                    } else {
                        cumulativeBPDs[i] = cumulativeBPDs[i - 1] - modColWidths[i];
                    }
                }
            } else {
                // Standard LTR ordering.
                for (int i = 1; i < cumulativeBPDs.Length && i <= modColWidths.Length; i++) {
                    // Left-to-right starts are running sums. Widths 300, 200 and 500 give starts
                    // of 0, 300 and 500.
                    cumulativeBPDs[i] = cumulativeBPDs[i - 1] + modColWidths[i - 1];
                }
            }

            foreach (FOTableCell cell in m_cells) {
                cell.ExpansionOfSmallContentToRowHeight = 0;
                int cell_col_start = cell.getColumnNumberLowestZeroBased();
                int cell_col_end = cell.getColumnNumberHighestZeroBased();
                int startX = 0;

                if (!getRTL()) {
                    if (cell_col_start < cumulativeBPDs.Length) {
                        startX = cumulativeBPDs[cell_col_start];
                    }
                } else {
                    // In right-to-left order, a spanning cell's left edge is the start of its
                    // highest column.
                    if (cell_col_end < cumulativeBPDs.Length) {
                        startX = cumulativeBPDs[cell_col_end];
                    }
                }

                int bordersAndPaddingBlockProgressionDimension = getBordersAndPaddingBlockProgressionDimension();

                // 15.16.3 says table width is line-length if not specified.
                position_cell(rc, cell, startX, is_separate, halfInterCellGap, modColWidths, containing_table, stack, block_progression_dimension_limit, discard_any_overflow, spacing);

                cell.GetIndentStart();
                cell.GetIndentEnd();

                int bpdLim = int.MaxValue;
                bool discard_cell_overflow = false;

                if (cell.getRowspan() == 1) {
                    bpdLim = cell.getBlockProgressionDimensionLimit();
                    // A cell may not be given more room than the row's limit. When it asks for
                    // more, the limit less the row's borders and padding is used.
                    if (bpdLim > block_progression_dimension_limit) {
                        bpdLim = block_progression_dimension_limit - bordersAndPaddingBlockProgressionDimension;
                    }

                    // A rowspanned cell is never limited and never discards overflow here, because
                    // its height belongs to several rows.
                    discard_cell_overflow = discard_any_overflow | cell.getDiscardOverflow(rc);
                }

                ibex4.layout.Spacing cell_spacing = spacing.spawnChild(cell);

                cell.positionChildBlocks(rc, stack, bpdLim, discard_cell_overflow, cell_spacing, current_column_number_zerobased);

                // Finalise the spacing based on this cell.
                spacing.absorbSpaceAfterFromLastChild(rc, cell_spacing, cell);

                // remove last cell's RIGHT border from the row if it doesn't go to
                // the very ends of the table. That way it comes from the table.
                // as the html implements it.
                if (m_cells.Count > 0) {
                    FOTableCell last = m_cells.last();

                    if (last != null) {
                        int last_cell_end_bpd = last.allocation_offset_left_edge + last.allocation_ipd;
                        int table_end_bpd = containing_table.content_ipd;
                        // The end border is dropped only when the last cell stops short of the
                        // table's content width and its border came from the table.
                        if (last_cell_end_bpd < table_end_bpd) {
                            if (last.getBorderEndFrom() == EBorderCollapsedFrom.Table) {
                                last.setBorder(EBorderSide.Right, EBorderStyle.None);
                            }
                        }
                    }
                }
            }

            // re-calculate row height after each cell has been laid out as the height of each
            // cell should be known now.
            recalculateOwnBlockProgressionDimension(rc);

            return true;
        }

        private void position_cell(FRenderingContext rc, FOTableCell cell, int cumulative_inline_dimension, bool isSeparate, int halfInterCellGap, int[] colWidthMps, FOTable table, AreaStack stack, int bpd_limit, bool discardOverflow, ibex4.layout.Spacing spacing)
        {
            // In separate mode, each cell after the first moves right by half the gap between
            // cells.
            if (isSeparate && !cell.getIsFirstCellInRow()) {
                cumulative_inline_dimension += halfInterCellGap;
            }

            int startColNo = cell.getColumnNumberLowestZeroBased();
            int endColNo = cell.getColumnNumberHighestZeroBased();
            int width = 0;

            // In separate mode, half the gap comes off at each inner side for every spanned
            // column. For example, two columns of 200 with half-gap 5, for a cell that is neither
            // first nor last, give 400 - 20 = 380.
            for (int i = startColNo; i <= endColNo && i < colWidthMps.Length; i++) {
                width += colWidthMps[i];
                if (isSeparate) {
                    if (!cell.getIsFirstCellInRow()) {
                        width -= halfInterCellGap;
                    }

                    if (!cell.getIsLastCellInRow()) {
                        width -= halfInterCellGap;
                    }
                }
            }

            // seems like width is being ignored by UA so setting it here locally
            Property cell_width = cell.get(Ids.INLINE_PROGRESSION_DIMENSION).get(Ids.OPTIMUM);

            // A specified width on a cell changes how columns work.
            bool respectSpecifiedWidthOnCell = false;

            if (!cell_width.getIsAuto(cell)) {

                if (cell.GetHasPropertyNotInherited(Ids.NUMBER_COLUMNS_SPANNED)) {
                    // A cell with both a width and a column span follows the UA2 setting for which
                    // one decides.
                    respectSpecifiedWidthOnCell = UA2.PreferColumnsSpannedOverWidthOnCells == false;
                } else {
                    respectSpecifiedWidthOnCell = true;
                }
            }

            cell.allocation_ipd = width;
            cell.content_ipd = cell.allocation_ipd - cell.getBordersAndPaddingInlineProgressionDimension();

            if (respectSpecifiedWidthOnCell) {
                // Specified width on a cell changes how columns work
                // i.e. the column will be at least this wide,
                // except in the case where the accumulated
                // width exceeds the one specified?

                int specified_width = cell_width.getMps(cell);

                // Both branches set the specified width, so it always replaces the width from the
                // columns.
                if ((cell.allocation_ipd > specified_width) || (cell.allocation_ipd == 0)) {
                    // if the calculated cell width is larger than the specified width in the cell
                    // properties then use specified length otherwise specified length will take over
                    cell.allocation_ipd = specified_width;
                } else {
                    cell.allocation_ipd = specified_width;
                }

                // Set the width of the column this cell is occupying (assume non
                // multiple-column/row spanning tables)
                if (startColNo >= 0 && startColNo < colWidthMps.Length) {
                    colWidthMps[startColNo] = cell.allocation_ipd;

                    // Force (re)calculation of the rest of the columns after this
                    // column if we are working from the start as we do below)
                    for (int i = startColNo + 1; i < colWidthMps.Length && i < endColNo; i++) {
                        colWidthMps[i] = 0;
                    }
                }

                // If we have now got to the last cell in the row, and others aren't
                // using the same properties to pad out their widths in the table
                // we should just scale out all the columns to fit the table width.
                if (table != null) {
                    // Only run this algorithm if we don't have an ExtendedList of columns i.e. if
                    // we're using the default column layout algorithm.
                    ExtendedList<object> cols = table.getColumns();

                    if (cols == null || cols.Count == 0) {
                        // Counts the columns from endColNo to the end of the row that still need a
                        // width.
                        int numColsRemainingInRow = (colWidthMps.Length - endColNo);

                        if (numColsRemainingInRow > 0) {
                            // i.e. if this was an upper-left cell, we would have 2 empty columns to sort out.
                            int totalColWidthSoFar = 0;
                            for (int i = 0; i < endColNo; i++) {
                                totalColWidthSoFar += colWidthMps[i];
                            }

                            // The width left over is shared evenly among those columns.
                            // numColsRemainingInRow is above zero here, so the division is
                            // defined.
                            int newEmptyColWidth = (content_ipd - totalColWidthSoFar)
                                / numColsRemainingInRow;
                            for (int i = endColNo; i < colWidthMps.Length; i++) {
                                colWidthMps[i] = newEmptyColWidth;
                            }
                        }
                    }
                }
            }

            stack.getReferenceArea();

            // The cell's left offset is the column start already adjusted for the gap.
            cell.allocation_offset_left_edge = cumulative_inline_dimension;

            cell.allocation_offset_top_edge = 0;

            // ok I'm worried about which directions these work in because
            // our coordinate systems are probably different...

            if (!cell.traits_rtl) {
                cell.content_offset_left_edge = cell.getBorderAndPaddingStart();
            } else {
                cell.content_offset_left_edge = cell.getBorderAndPaddingEnd();
            }

            cell.content_offset_top_edge = cell.getBorderAndPaddingBefore();

            cell.content_ipd = cell.allocation_ipd - cell.getBorderAndPaddingInline();

            // 15.19.2
            // The cell with border-start-width=0 in the first column of a table or
            // table part(e.g., table-body), or with zero-width leader font determines
            // the offset of the (border) start edge of the columns in the column
            // ancestor. (stick to border-start-width)

            if (cell.getIsFirstCellInRow()) {
                // The first cell loses the row's start border and padding, or the end ones when
                // the row is right-to-left, so the row's own edge is not counted twice.
                int border_and_padding_start = getBorderAndPaddingStart();
                if (traits_rtl) {
                    border_and_padding_start = getBorderAndPaddingEnd();
                }
                
                cell.allocation_ipd -= border_and_padding_start;
                cell.content_ipd -= border_and_padding_start;
            }

            // 15.19.2
            // The cell with border-end-width=0 in the last column of a table or
            // table part, or with zero-width trailing leader font determines the
            // offset
            // of the (border) end edge of the columns in the column ancestor.

            // similarly for border end
            if (cell.getIsLastCellInRow()) {
                // The last cell likewise loses the row's end border and padding, or the start ones
                // when right-to-left.
                int border_and_padding_end = getBorderAndPaddingEnd();

                if (traits_rtl) {
                    border_and_padding_end = getBorderAndPaddingStart();
                }

                cell.allocation_ipd -= border_and_padding_end;
                cell.content_ipd -= border_and_padding_end;
            }
        }

        // visitation
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (m_cells != null) {
                return m_cells.GetEnumerator();
            }

            return null;
        }

        // visitor pattern
        public override void accept(IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);

            if (!visitor.getFinished() && m_cells != null) {
                m_cells.accept(visitor);
            }

            visitor.pop();
        }


        public bool getAllElementsCanBeSplit(FRenderingContext rc, GetAreaContext context)
        {
            // At the top of a page the row is always splittable, so the content can't be pushed
            // onto the next page forever.
            if (context.getAtTopOfPage()) {
                // 14.3.1 for first-in-column table
                return true;
            }

            foreach (FOTableCell cell in m_cells) {
                // 'top-of-page' variable is irrelevant for
                // non-'first-in-column' table cells (tables and external graphics).
                if (!cell.getCanBeSplit(rc, context)) {
                    return false;
                }
            }

            return true;
        }

        public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
        {
            var adaptor = new SolutionHelperAdaptor_FOTableRow(this);
            var helper = new SolutionHelper();
            return helper.splitForHorizontalLayout(rc, stack, region, best, adaptor, regionUnpositionedBlocks, current_column_number);
        }

        public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
        {
            var adaptor = new SolutionHelperAdaptor_FOTableRow(this);
            var helper = new SolutionHelper();
            helper.createPartialSolutionsForHorizontalLayout(rc, stack, sol, context, adaptor, current_column_number);
        }

        public override bool getHasMoreThanOneBlockHorizontally()
        {
            return true;
        }

        public FOTableRow setApplicableHeader(FOTableHeader header)
        {
            _applicable_header = header;
            return this;
        }

        public FOTableRow setApplicableFooter(FOTableFooter footer)
        {
            _applicable_footer = footer;
            return this;
        }

        public FOTableHeader getApplicableHeader()
        {
            return _applicable_header;
        }

        public int getPrevailingHeaderHeight()
        {
            if (_applicable_header == null) {
                return 0;
            }

            return _applicable_header.allocation_block_progression_dimension;
        }

        public FOTableFooter getApplicableFooter()
        {
            return _applicable_footer;
        }

        public int getPrevailingFooterHeight()
        {
            if (_applicable_footer == null) {
                return 0;
            }

            return _applicable_footer.allocation_block_progression_dimension;
        }

        /// <summary>
        /// Extra height needed if the page breaks after this row: repeated header and footer
        /// heights plus the table's before and after borders, each included only where the table's
        /// settings call for it.
        /// </summary>
        public override int getAdditionalCostIfLastElementOnPage(bool head_is_leading_part)
        {
            int additional_height = 0;
            FOTable table = getContainingTable();

            bool include_length_of_before_border_of_this_part = false;
            bool include_length_of_after_border_of_this_part = false;
            bool include_height_of_header = false;
            bool include_height_of_footer = false;

            bool isCollapse = SeparationHelper.getIsCollapse(table);

            bool containingTableHasVariableHeaders = table is FOTableWithVariableHeaders;

            // Can't just use getHasBeenSplit() because that returns false if header has been split
            bool smallTableWhichHasBeenSplitIntoTwoParts = table.getHasBeenSplit();

            bool thisIsTheLastRowInTable = (table.getLastRowInLastBody() == this);

            // In collapse mode without variable headers, the before border is never counted here.
            if (table.getFirstRowInFirstBody() == this && isCollapse && !containingTableHasVariableHeaders) {
                include_length_of_before_border_of_this_part = false;
            } else if (isCollapse && !containingTableHasVariableHeaders) {
                include_length_of_before_border_of_this_part = false;
            } else if (head_is_leading_part) {
                include_length_of_before_border_of_this_part = true;
            } else if (table.getRetainBeforeBorderOnSplit()) {
                include_length_of_before_border_of_this_part = true;
            }

            if (thisIsTheLastRowInTable) {
                include_length_of_after_border_of_this_part = true;
            }
             else if (!smallTableWhichHasBeenSplitIntoTwoParts && isCollapse && table.GetRetainAfterBorderOnSplit()) {
                include_length_of_after_border_of_this_part = true;
            } else if (table.GetRetainAfterBorderOnSplit()) {
                include_length_of_after_border_of_this_part = true;
            }

            if (head_is_leading_part) {
                include_height_of_header = true;
            } else if (!table.getOmitHeaderOnBreak()) {
                include_height_of_header = true;
            }

            if (thisIsTheLastRowInTable) {
                include_height_of_footer = true;
            }
             else if (!table.getOmitFooterOnBreak()) {
                include_height_of_footer = true;
            }

            if (include_height_of_header) {
                FOTableHeader header = table.getHeaderWhichAppliesToThisRow(this);

                if (header != null) {
                    // A non-empty header in collapse mode takes the place of the before border, so
                    // the border is not counted twice.
                    if (SeparationHelper.getIsCollapse(table) && !header.empty()
                        && !containingTableHasVariableHeaders) {
                        include_length_of_before_border_of_this_part = false;
                    }

                    additional_height += header.allocation_block_progression_dimension;
                }
            }

            if (include_height_of_footer) {
                FOTableFooter footer = table.getFooterWhichAppliesToThisRow(this);

                if (footer != null) {
                    // A non-empty footer in collapse mode likewise takes the place of the after
                    // border.
                    if (SeparationHelper.getIsCollapse(table) && !footer.empty()
                        && !containingTableHasVariableHeaders) {
                        include_length_of_after_border_of_this_part = false;
                    }

                    additional_height += footer.allocation_block_progression_dimension;
                }
            }

            if (include_length_of_after_border_of_this_part) {
                // Replace the heights of the collapsed one with the uncollapsed heights
                additional_height += table.getHeightOfBottomBorderUncollapsed();
            }

            if (include_length_of_before_border_of_this_part) {
                additional_height += table.getHeightOfTopBorderUncollapsed();
            }

            return additional_height;
        }

        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            AutoData out_data = new AutoData();

            // If it has a specified width, this applies.
            if (checkForSpecifiedWidths(out_data)) {
                return out_data;
            }

            ExtendedMap<int, AutoData> dataForColumns = new ExtendedMap<int, AutoData>();

            // Loop through the cells we have - these have the colspan
            // we need to use to separate the results out.
            foreach (BlockOrInlineLevelNode b in m_cells) {
                if (b is FOTableCell) {
                    FOTableCell cell = (FOTableCell)b;
                    AutoData ad = b.getCalculateAutoDataImpl(rc, depth);

                    // we need to add the borders and padding here - so it counts into the column width calc.
                    int borders_and_padding = getBorderAndPaddingInline();
                    // The row's inline borders and padding are added to each cell's longest word,
                    // so the columns leave room for them.
                    ad.longest_word_mps += borders_and_padding;

                    if (ad != null) {
                        // colspan is always at least 1
                        int colspan = cell.getColspan();

                        // See how many columns this covers, then distribute the values
                        // over each column for sensible results when deciding how big
                        // these columns should be in total.
                        ColumnWidthCalculatorAuto.divideAutoDataByColspan(ad, colspan);

                        // To keep things backwards compatible (!?!), we insert data in a map
                        // for each column used by the cell.
                        for (int i = cell.getColumnNumberLowestZeroBased(); i <= cell.getColumnNumberHighestZeroBased(); i++) {
                            AutoData inserted_data = (AutoData)dataForColumns.getObject(i);
                            if (inserted_data == null) {
                                inserted_data = new AutoData();
                                dataForColumns.setObject(i, inserted_data);
                            }

                            inserted_data.all_words_mps = Math.Max(inserted_data.all_words_mps, ad.all_words_mps);
                            inserted_data.longest_word_mps = Math.Max(inserted_data.longest_word_mps, ad.longest_word_mps);
                            inserted_data.maximum_width_specified = Math.Max(inserted_data.maximum_width_specified, ad.maximum_width_specified);
                            inserted_data.minimum_width_specified = Math.Max(inserted_data.minimum_width_specified, ad.minimum_width_specified);
                        }
                    }
                }
            }

            // Now pull everything back out from the map and calculate the total.
            AutoData out_data_single = new AutoData();
            // The row's auto data is the sum of the per-column maxima.
            foreach (KeyValuePair<int, AutoData> a in dataForColumns) {
                AutoData ad = a.Value;

                // Modify the out data with the things from this column.
                out_data_single.all_words_mps += ad.all_words_mps;
                out_data_single.longest_word_mps += ad.longest_word_mps;
                out_data_single.maximum_width_specified += ad.maximum_width_specified;
                out_data_single.minimum_width_specified += ad.minimum_width_specified;
            }

            return out_data_single;
        }

        public int getHeightWithFullHeightCells(FRenderingContext rc, int available)
        {
            int h = allocation_block_progression_dimension;
            if (m_cells != null) {
                foreach (FOTableCell cell in m_cells) {
                    // Keep-together cells that span rows need their full height on one page. The
                    // row's height for the break then becomes the tallest such cell.
                    if (cell.getRowspan() > 1 && cell.getKeepTogetherInPageOrColumn(rc, available)) {
                        h = Math.Max(h, cell.allocation_block_progression_dimension);
                    }
                }
            }

            return h;
        }

        protected override bool getApplyTableHeightAlgorithms()
        {
            return true;
        }

        public override bool getHeightPropertyAppliesToThisElement()
        {
            return true;
        }

        // block-only
        public override bool empty()
        {
            // A row with no cell list, or an empty one, counts as empty.
            return m_cells == null || m_cells.empty();
        }

        public void ResizeCellsFinishingInThisRow(FRenderingContext rc, AreaStack stack, FOTableBody InBody, int LastRowIndex, ExtendedList<FOTableCell> Finishers)
        {
            // The row is given the body as its parent first, so the lookups below go through the
            // right body.
            if (getParent() != InBody) {
                setParent(InBody);
            }

            // The body is reparented before this guard, so that holds even when nothing else runs.
            if (Finishers == null || Finishers.empty() || InBody == null || InBody.empty()) {
                return;
            }

            // Rotated rows and rows starting below the region's bottom are left as they are.
            if (getCumulativeRotationDegreesFromRegion() != 0) {
                return;
            }

            FORegion Ancestor = getContainingRegion();
            if (Ancestor == null) {
                return;
            }

            int AncestorHeight = Ancestor.allocation_block_progression_dimension;
            if (getCumulativeOffsetFromRegionV(null) > AncestorHeight) {
                return;
            }

            ExtendedList<FOTableCell> Changed = new ExtendedList<FOTableCell>();
            foreach (FOTableCell c in Finishers) {
                if (!c.getHasHeightProperty()) {
                    int Span = c.getRowspan();
                    int CurrentRow = LastRowIndex;
                    int AvailableHeight = 0;
                    FOTableRow cRow = null;
                    ObjectWithAttributes Parent = c.getParent();

                    if (Parent is FOTableRow) {
                        cRow = (FOTableRow)Parent;
                    }

                    // Walks back from the last row through at most rowspan rows and adds up their
                    // heights. It stops at the row where the cell starts.
                    for (int i = 0; (i < Span) && ((CurrentRow >= 0) && (CurrentRow < InBody.size())); CurrentRow--, i++) {
                        FOTableRow RowWhichMightClip = InBody.getAt(CurrentRow);
                        AvailableHeight += RowWhichMightClip.allocation_block_progression_dimension;

                        if (cRow == RowWhichMightClip) {
                            break; // Found start of this cell
                        }
                    }

                    // Subtract any unaccommodated expansion that is
                    // in there from the BPD of the cell.
                    int ExpansionOfCellForSpanningMultipleRows = c.ExpansionOfCellForSpanningMultipleRows
                        + c.ExpansionOfSmallContentToRowHeight;

                    // Get the actual BPD of the cell without the
                    // expansion added.
                    c.recalculateOwnBlockProgressionDimension(rc);
                    // Natural height of the cell without earlier expansion. For example, a 400
                    // cell carrying 50 of expansion is 350 tall on its own.
                    int HeightOfCell = c.allocation_block_progression_dimension - ExpansionOfCellForSpanningMultipleRows;

                    // 15.19.7.1.1 says that the extra space is to be distributed evenly (i.e. exactly what happens
                    // with a single row cell, as bigger cells push smaller ones out, and all the
                    // target row is the same height, the space is distributed evenly), without considering
                    // whether someone was clipping anyway, etc.

                    if (HeightOfCell > AvailableHeight) {
                        // backout previous algorithms

                        int Difference = HeightOfCell - AvailableHeight;
                        // The row grows by the shortfall, and cells already adjusted grow with it,
                        // so all columns stay level.
                        allocation_block_progression_dimension += Difference;
                        content_block_progression_dimension += Difference;

                        foreach (FOTableCell x in Changed) {
                            x.allocation_block_progression_dimension = x.allocation_block_progression_dimension + Difference;
                            x.content_block_progression_dimension = x.content_block_progression_dimension + Difference;
                        }

                        // We might have already expanded some rows. Need to adjust what we were doing to
                        // make that work i.e. remove that from the current calculations. After that we now know we need
                        // to expand others so we must remember to come back for those we've adjusted modotonically (as we
                        // adjust some we are listing those that have changed, to avoid double adjustment.

                        Changed.push_back(c);

                        // Set the height for cells we are expanding again so it is consistent for all columns.
                        ExpandCellsToRowHeight();
                    } else {
                        // Need less space? Interesting concept. This is the "Ferris Bueller's Day off" ("thats 0.7 of an idiot")
                        // algorithm.

                        int Difference = HeightOfCell - AvailableHeight;
                        // When the rows give more room than the cell needs, the surplus is stored
                        // as spanning expansion. The cell's height goes back to its unexpanded
                        // value and then grows by that surplus.
                        if (Difference < 0) {
                            // Note that we reset it here, as unlike in the clipping case, shrink back
                            // doesn't count towards the object sizes.
                            c.ExpansionOfCellForSpanningMultipleRows = Math.Abs(Difference);

                            c.allocation_block_progression_dimension -= ExpansionOfCellForSpanningMultipleRows; // The BPD they had before we changed them.
                            c.content_block_progression_dimension -= ExpansionOfCellForSpanningMultipleRows;

                            c.allocation_block_progression_dimension -= Difference; // BPD minus the possibility of needing to expand the row
                            c.content_block_progression_dimension -= Difference;

                            // Make sure we expand afterwards that it must shrink too.
                            Changed.push_back(c);
                        }
                    }
                }
            }
        }

        private void FixupCellBorder(FOTableCell InCell)
        {
            // As we are reducing the height of the cell, we need to
            // take a bottom borders out of the picture and just have
            // the cell go a half uncollapsed-border down in addition.
            _ = InCell.getHeightOfBottomBorderUncollapsed() / 2;

            if (InCell.Borders != null) {
                // Only the first border entry is reset here. FixupCellBorderAndRecalcHeight goes
                // through the whole chain.
                InCell.Borders.width_bottom = InCell.Borders.width_bottom_uncollapsed;
            }

            recalculateOwnBlockProgressionDimension(InCell.getRC());
        }

        private void FixupCellBorderAndRecalcHeight(FOTableCell InCell)
        {
            _ = InCell.getHeightOfBottomBorderUncollapsed() / 2;

            // Every linked border entry gets its uncollapsed bottom width, so all layers agree.
            for (FBorders Border = InCell.Borders; Border != null; Border = Border.next) {
                Border.width_bottom = Border.width_bottom_uncollapsed;
            }

            // The cell is recalculated before the row, because the row's height is built from its
            // cells.
            InCell.recalculateOwnBlockProgressionDimension(InCell.getRC());
            recalculateOwnBlockProgressionDimension(InCell.getRC());
        }

        public void ResizeCellCollapsedBordersFinishingInLastRow(FRenderingContext rc, FOTableBody InBody, ExtendedList<FOTableCell> Finishers)
        {
            if (getParent() != InBody) {
                setParent(InBody);
            }

            if (Finishers == null || Finishers.empty() || InBody == null || InBody.empty()) {
                return;
            }

            if (getCumulativeRotationDegreesFromRegion() != 0) {
                return;
            }

            FORegion Ancestor = getContainingRegion();
            if (Ancestor == null) {
                return;
            }

            int AncestorHeight = Ancestor.allocation_block_progression_dimension;

            if (getCumulativeOffsetFromRegionV(null) > AncestorHeight) {
                return;
            }

            Property p = InBody.get(Ids.BORDER_COLLAPSE);
            // Only collapsed bodies are changed, because there the cell's bottom border is shared
            // with the next row.
            if (p != null && p.getSpecifiedEquals("collapse")) {
                foreach (FOTableCell c in Finishers) {
                    // At the time we call this, the cell (and its appearance)
                    // remember that as its collapsed, the cell and appearance are the same object.
                    if (c.GetRetainAfterBorderOnSplit()) {
                        int HeightOfBorderOnBodyA = c.getHeightOfBottomBorder();
                        int HeightOfBorderOnBodyB = c.getHeightOfBottomBorderUncollapsed();

                        // A cell is recomputed only when its collapsed and uncollapsed bottom
                        // borders differ in height.
                        if (HeightOfBorderOnBodyA != HeightOfBorderOnBodyB) {
                            FixupCellBorderAndRecalcHeight(c);
                        }
                    }
                }
            }
        }

        // IAreaLayoutChildren
        public FOTableCell getAt(int index)
        {
            // Negative indexes are not checked here and are passed on to the list.
            if (m_cells == null || m_cells.size() <= index) {
                throw new IndexOutOfRangeException();
            }

            return m_cells.getAt(index);
        }

        public void setAt(int index, ObjectWithAttributes newie)
        {
            if (m_cells == null || m_cells.size() <= index) {
                throw new IndexOutOfRangeException();
            }

            m_cells.setAt(index, (FOTableCell)newie);
        }

        public bool Contains(FOTableCell cell)
        {
            if (m_cells == null) {
                return false;
            }

            return m_cells.contains(cell);
        }

        public override void InitialiseHead(ObjectWithAttributes source)
        {
            // The source must be an FOTableRow, or the cast throws.
            FOTableRow s = (FOTableRow)source;
            bIsFirstRow = s.bIsFirstRow;
            bIsLastRow = s.bIsLastRow;

            // A header or footer already set on this row is kept when the source has none.
            if (s._applicable_header != null) {
                _applicable_header = s._applicable_header;
            }

            if (s._applicable_footer != null) {
                _applicable_footer = s._applicable_footer;
            }

            _is_last_row_in_table = s._is_last_row_in_table;
            formatted = s.formatted;
            base.InitialiseHead(source);
        }

        public override bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child)
        {
            return getCompletelyLoaded();
        }

        public int getCellCount()
        {
            return m_cells.size();
        }

        public void addSettingColumnNumber(FOTableCell cell)
        {
            if (cell == null) {
                return;
            }

            m_cells.push_back(cell);

            if (cell.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER)) {
                int no = cell.get(Ids.COLUMN_NUMBER).getInteger(cell);
                cell.setColumnNumberZeroBased(no - 1);
                // The next free column follows the end of this span. For example, column-number 3
                // with a span of 2 takes zero-based columns 2 and 3, and the next cell starts at
                // 4.
                _highest_column_found_so_far = Math.Max(_highest_column_found_so_far, (no - 1) + cell.getColspan());
            } else {
                // A cell without a column-number goes straight after the highest column used so
                // far.
                cell.setColumnNumberZeroBased(_highest_column_found_so_far);
                _highest_column_found_so_far += cell.getColspan();
            }
        }


        private void assignCellsToColumnsLTR(FOTable table)
        {
            if (empty()) {
                return;
            }

            int number_columns_minus_one = 0;

            foreach (FOTableCell cell in m_cells) {

                if (cell.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER)) {
                    int requested_column = cell.get(Ids.COLUMN_NUMBER).getInteger(cell);
                    cell.setColumnNumberZeroBased(requested_column - 1);

                    // An explicit column-number resets the running position to just past its span,
                    // even if that moves it backwards.
                    number_columns_minus_one = requested_column - 1 + cell.getColspan();
                } else {
                    ExtendedMap<int, int> updated_columns;

                    // Note that updated_columns are mutable, and given the rebalancing of tables, we may want to not count
                    // previous column usage by rowspan.
                    updated_columns = new ExtendedMap<int, int>();

                    // Columns still held by rowspanning cells from rows above are skipped.
                    while (getPendingRowspansContainsColumn(updated_columns, number_columns_minus_one)) {
                        number_columns_minus_one++;
                    }

                    cell.setColumnNumberZeroBased(number_columns_minus_one);
                    number_columns_minus_one += cell.getColspan();
                }
            }
        }

        public void setPendingRowspansAtCreationTime(PendingRowspanList copy)
        {
            if (_pending_at_creation == null) {
                _pending_at_creation = new ExtendedList<object>();
            }

            if (!PendingRowspanList.empty(copy)) {
                foreach (PendingRowspan c in copy) {
                    // Only the cells are kept from the pending rowspans, to be checked later for
                    // the columns they occupy.
                    _pending_at_creation.push_back(c.cell);
                }
            }
        }

        private void assignCellsToColumnsRTL(FOTable table)
        {
            if (empty()) {
                return;
            }

            _highest_column_found_so_far = Math.Max(_highest_column_found_so_far, table.getHighestColumnNumberDiscovered());

            int last_col_used_plus_one = _highest_column_found_so_far - 1;

            foreach (FOTableCell cell in m_cells) {
                if (cell.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER)) {
                    int requested_column = cell.get(Ids.COLUMN_NUMBER).getInteger(cell);
                    // Mirrors the requested column from the right. For example, with 5 known
                    // columns, column-number 1 and a span of 1 give zero-based column 4.
                    int set_column = _highest_column_found_so_far - requested_column - (cell.getColspan() - 1);

                    cell.setColumnNumberZeroBased(set_column);
                    last_col_used_plus_one = set_column - 1;
                } else {

                    ExtendedMap<int, int> updated_columns;

                    // The loop body is empty. The condition alone moves the position left past
                    // columns held by pending rowspans.
                    for (updated_columns = new ExtendedMap<int, int>(); getPendingRowspansContainsColumn(updated_columns, last_col_used_plus_one); last_col_used_plus_one--) {

                        // Null statement because we're trying to ensure the effect of the while loop
                        // chucks out the pending rowspans and handles any column that is now free.
                    }

                    // We need to build the column out right to left from the largest known column
                    // index. Thus if we know there's a column number 3, we set last_col_used_plus_one = 3 and we wind
                    // it LEFT for any non-available columns.
                    // We need to loop within this since the part before set the number of columns before and colspan on
                    // the same cell makes no sense here.

                    int set_column = last_col_used_plus_one - (cell.getColspan() - 1);
                    cell.setColumnNumberZeroBased(set_column);
                    last_col_used_plus_one = set_column - 1;
                }
            }

            // Obey the rules.
            m_cells.Sort(new CellByStartColumnComparer());
        }

        private bool getPendingRowspansContainsColumn(ExtendedMap<int, int> updated_columns, int next_col)
        {
            if (ExtendedList<object>.empty(_pending_at_creation) || updated_columns == null) {
                return false;
            }

            // The map of occupied columns is filled on the first call with an empty map. Later
            // calls with the same map reuse it.
            if (updated_columns == null || updated_columns.empty()) {
                foreach (FOTableCell cell in _pending_at_creation) {
                    for (int i = cell.getColumnNumberLowestZeroBased(); i <= cell.getColumnNumberHighestZeroBased(); i++) {
                        updated_columns.Add(i, i);
                    }
                }
            }

            if (updated_columns.ContainsKey(next_col)) {
                return true;
            }

            return false;
        }

        // This is exposed so that tables can reassign cells.
        public void recalculateHighestColumnNumberDiscovered(FOTable table)
        {
            assignCellsToColumns(table);

            // The table's highest column is updated after assignment, and colspan is included.
            table.updateHighestColumnNumberDiscovered(getHighestColumnNumberIncludingColspan());
        }

        // The FO formal object model is based on the column-number and the number-columns-spanned
        // properties. In order to render a table, we have to pick the column number of all cells
        // which do not explicitly specify it. We do this on the basis of the number of spanned
        // columns indicated.

        // References:
        // 6.7.19 - Both properties referenced here.

        public void assignCellsToColumns(FOTable table)
        {
            m_assigned_cells_to_columns = true;

            // A row that has been split keeps the columns it was given before the split.
            if (getHasBeenSplit()) {
                return;
            }

            assignCellsToColumnsLTR(table);
        }
        
        bool m_assigned_cells_to_columns = false;

        public bool has_any_rowspanned_cells()
        {
            foreach (FOTableCell cell in m_cells) {
                if (cell.getRowspan() > 1) {
                    return true;
                }
            }

            return false;
        }

        public bool allCellsHaveFixedWidthColspanEqualsOne()
        {
            // Every cell needs a non-auto width and a span of one. An empty row returns true.
            foreach (FOTableCell cell in this) {
                if (cell.GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION)) {
                    if (cell.get(Ids.INLINE_PROGRESSION_DIMENSION).get(Ids.OPTIMUM).getIsAuto(cell)) {
                        return false;
                    }
                    if (cell.getColspan() > 1) {
                        return false;
                    }
                } else {
                    return false;
                }
            }

            return true;
        }
    }
}
