/*
 * Keeps the ordered rows of one table part and drives how they are laid out, measured and split
 * across pages. While the source is read, UpdateRowspansAfterReadingAllCellsInRow counts down
 * cells that span several rows. During positioning, each row is placed under the previous one, and
 * a map of multi-row cells with their remaining row counts picks the row where each such cell ends
 * so it can be resized there. Positioning may stop early once rows run far past the region,
 * leaving later rows unformatted. When the body is split, SplitCell moves or divides multi-row
 * cells from the leading body into the first row of this trailing body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.writers;
using ibex4.formatters;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.layout;
using ibex4.logical;
using ibex4.reading.ps;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.borderresolvers;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;
using ibex4.xml;

namespace ibex4.formattingobjects.tables;



/// <summary>
/// Represents part of a table containing rows.
/// </summary>
internal class FOTableBody : BlockLevelNode, IAnObjectWithBorders, ICloneable, SupportsPartialSolutions, IPDFWritable, IVisitable
{
    /// <summary>
    /// Returned by GetWhichRowIsThis when the row is not in this body. The two public flags below
    /// are not assigned in this class; positioning works out its own local values of the same names
    /// from the table.
    /// </summary>
    public const int NO_SUCH_ROW = -1;
    public bool bIsFirstBody;
    public bool bIsLastBody;

    /// <summary>
    /// Null until the first cell spanning more than one row is seen. Each entry holds a cell and
    /// how many more rows it still has to cover.
    /// </summary>
    PendingRowspanList m_pending_rowspans;

    /// <summary>Holds a collection of the rows in this body</summary>
    private ExtendedList<FOTableRow> m_rows = new ExtendedList<FOTableRow>();

    /// <summary>
    /// Rows are added later through addRow, so a new body starts with an empty row list.
    /// </summary>
    public FOTableBody(FRenderingContext rc) : base(rc)
    {
    }

    /// <summary>
    /// method to return row collection for debugging
    /// </summary>
    public ExtendedList<FOTableRow> getRows()
    {
        // Hands out the live list itself, so changes made by the caller change this body.
        return m_rows;
    }


    /// <summary>
    /// Returns the zero-based position of InRow, compared by reference rather than by value. For
    /// example, the third row gives 2. A row not held by this body gives NO_SUCH_ROW.
    /// </summary>
    public int GetWhichRowIsThis(FOTableRow InRow)
    {
        if (m_rows == null)
        {
            return NO_SUCH_ROW;
        }
        int index = 0;
        foreach (FOTableRow row in m_rows)
        {
            if (row == InRow)
            {
                return index;
            }
            index++;
        }
        return NO_SUCH_ROW;
    }


    /// <summary>
    /// Copies the pending rowspan list and the row list onto the clone and points every copied
    /// row's parent at the clone. Without that, the rows would still report the original body as
    /// their parent. A null row list is replaced by an empty list, so the clone always has one.
    /// </summary>
    public override Object Clone()
    {
        FOTableBody clone = (FOTableBody)(base.Clone());

        if (m_pending_rowspans != null)
        {
            clone.m_pending_rowspans = (PendingRowspanList)(m_pending_rowspans.Clone());
        }

        if (m_rows != null)
        {
            clone.m_rows = (ExtendedList<FOTableRow>)m_rows.Clone();
            FormattingHelper.setParentOfAllChildrenInCollection(clone, clone.m_rows);
        }
        else
        {
            clone.m_rows = new ExtendedList<FOTableRow>();
        }

        return clone;
    }


    /// <summary>
    /// Decides whether positioning may give up on the remaining rows because they are far below the
    /// region. It never stops when overflow logging is on, when the body is rotated relative to the
    /// region, or inside a LimitedRegion. With variable headers, only the row's top edge is
    /// compared against region height times the configured multiplier. Otherwise the row's bottom
    /// is compared against five region heights. For example, with a region height of 1000 and a row
    /// top at 4900, a 200-high row makes 5100 &gt; 5000, so it stops.
    /// </summary>
    private bool getCanStopBecauseOffPage(FRenderingContext rc, FORegion region, AreaStack stack, FOTable table, FOTableRow row, int minFormattingDepth, int row_cumulative_degrees_from_region, int body_cumulative_offset_from_regionV)
    {

        if (rc.Settings.LogOverflow)
        {
            return false;
        }

        if (row_cumulative_degrees_from_region != 0)
        {
            return false;
        }
        if (region as LimitedRegion != null)
        {
            //is a sidebar column
            return false;
        }
        // Offset of the body from the region plus the row's offset within the body gives the row's
        // top edge measured from the region.
        int total_row_and_preceeding_height = body_cumulative_offset_from_regionV + row.allocation_offset_top_edge;
        if (region != null)
        {
            if (table as FOTableWithVariableHeaders != null)
            {
                int multiplier = rc.Settings.VariableTableReadAheadMultiplier;
                if (total_row_and_preceeding_height > region.allocation_block_progression_dimension * multiplier)
                {
                    return true;
                }
            }
            else
            {
                int multiplier = 5;
                if (total_row_and_preceeding_height + row.allocation_block_progression_dimension > (region.allocation_block_progression_dimension * multiplier))
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// A null row is ignored. An added row is reparented to this body so later lookups through the
    /// parent find it.
    /// </summary>
    public void addRow(FOTableRow row)
    {
        if (row != null)
        {
            m_rows.push_back(row);
            row.setParent(this);
        }
    }

    /// <summary>
    /// Called once per row read from the source. It first hands the new row the pending list as it
    /// stands. It then decrements every pending count, drops entries that reach zero, and only
    /// after that records the last row's own multi-row cells. Because of this order, new entries
    /// are not decremented in the same call. For example, a cell with rowspan 3 enters with 2
    /// pending, drops to 1 on the next call, and is removed on the call after that.
    /// </summary>
    public void UpdateRowspansAfterReadingAllCellsInRow(FOTableRow new_row)
    {
        if (m_pending_rowspans != null)
        {
            new_row.setPendingRowspansAtCreationTime(m_pending_rowspans);
        }
        if (m_rows.size() > 0)
        {
            FOTableRow last_row = m_rows.last();
            if (!PendingRowspanList.empty(m_pending_rowspans))
            {
                int index = 0;
                // The index moves forward only when nothing was removed, because remove_at shifts
                // the next entry into the current slot.
                while (index < m_pending_rowspans.Count)
                {
                    PendingRowspan pending = m_pending_rowspans[index];
                    pending.rows_pending = pending.rows_pending - 1;
                    if (pending.rows_pending <= 0)
                    {
                        m_pending_rowspans.remove_at(index);
                    }
                    else
                    {
                        index++;
                    }
                }
            }
            foreach (FOTableCell cell in last_row)
            {
                int rowspan = cell.getRowspan();
                if (rowspan > 1)
                {
                    PendingRowspan pending = new PendingRowspan();
                    pending.cell = cell;
                    pending.rows_pending = rowspan - 1;
                    if (m_pending_rowspans == null)
                    {
                        m_pending_rowspans = new PendingRowspanList();
                    }
                    m_pending_rowspans.push_back(pending);
                }
            }
        }
    }

    /// <summary>
    /// Asks each row to recompute its own height, for use after a split has changed the rows'
    /// contents.
    /// </summary>
    public void PostSplitReCalcRowHeight(FRenderingContext rc)
    {
        foreach (FOTableRow row in this)
        {
            row.recalculateOwnBlockProgressionDimension(rc);
        }
    }


    /// <summary>
    /// see public methods:  single_run_of_layout, single_run_of_position
    /// </summary>
    /// <param name="spacing">If spaces are encountered while positioning, they are added here</param>
    /// <returns>positioning was abandoned</returns>
    public override bool positionChildElementsImpl(FRenderingContext rc, AreaStack stack, int bpd_limit, bool discardOverflow, Spacing spacing, int current_column_number_zerobased)
    {
        // Reports false when positioning was abandoned early because rows ran far past the region,
        // and true otherwise. Cells spanning several rows are tracked in this map from cell to
        // rows still to go, so each one is resized in the row where it ends.
        bool complete_positioning = true;
        FORegion region = stack.getRegion();
        ExtendedMap<FOTableCell, int> dangling = new ExtendedMap<FOTableCell, int>();

        int minFormattingDepth = rc.getMinFormattingDepth();
        if (!empty())
        {

            FOTable table = this.getContainingTable();
            int body_cumulative_rotation_degrees = this.getCumulativeRotationDegreesFromRegion();
            // Rotation and vertical offset are read once for the whole body and passed to the
            // off-page test for every row.
            int body_cumulative_offset_from_regionV = this.getCumulativeOffsetFromRegionV(stack);

            // True only when this body is not a header or footer. Only then are first or last body
            // status and border collapsing applied.
            bool bHeaderOrFooter = (this as FOTableHeaderOrFooter == null);

            bool bIsFirstBody = false;
            bool bIsLastBody = false;
            bool bIsCollapse = false;
            CollapsedBorderResolver collapse_resolver = null;

            FOTableHeader myheader = null;
            FOTableFooter myfooter = null;
            if (bHeaderOrFooter)
            {
                bIsFirstBody = table.getIsFirstBody(this);
                bIsLastBody = table.getIsLastBody(this);

                // In collapsed border mode, a resolver matching the table's direction merges
                // borders. The header is used only when this is the first body, and the footer
                // only when it is the last.
                bIsCollapse = SeparationHelper.getIsCollapse(table);
                if (bIsCollapse)
                {
                    if (table.getRTL())
                    {
                        collapse_resolver = new CollapsedBorderResolverRTL(rc, table.getParent(), table, this);
                    }
                    else
                    {
                        collapse_resolver = new CollapsedBorderResolverLTR(rc, table.getParent(), table, this);
                    }
                    if (bIsFirstBody)
                    {
                        myheader = table.getHeaderForBorderCollapse();
                    }
                    if (bIsLastBody)
                    {
                        myfooter = table.getFooterForBorderCollapse();
                    }
                }
            }


            // alert all of the rows to the configuration of the table.
            // .assignCellsToColumns needs this, and doing it here ensures
            // that this happens for all methods which needs columns to be
            // assigned
            int count = 0;

            // Columns are assigned for every row before any row is positioned, so border
            // collapsing of one row can see its neighbours' column layout. The count variable is
            // the zero-based index of the current row.
            foreach (FOTableRow row in this)
            {
                row.assignCellsToColumns(table);
            }

            foreach (FOTableRow row in this)
            {

                row.calcTraits();
                // Marks the final row of this body, which also forces every still open multi-row
                // cell to finish in it.
                bool last = (count + 1 == this.size());
                row.setIsLastRowInTable(last);

                // here we collapse the cell borders into their neighbours
                // and both headers and footers need to be collapsed only into the same
                // table body as themselves
                if (bHeaderOrFooter)
                {
                    if (!bIsCollapse)
                    {
                        // In separate border mode the row's own borders are cleared. Collapsed
                        // mode instead merges borders between rows, passing the header only for
                        // the first row.
                        row.clearBorders();
                    }
                    else
                    {
                        FOTableHeader use_header = null;
                        if (count == 0)
                        {
                            use_header = myheader;
                        }
                        if (collapse_resolver != null)
                        {
                            collapse_resolver.collapse(m_rows, count, use_header, myfooter, bIsFirstBody, bIsLastBody);
                        }
                    }
                }

                // Places the row at the running offset, which grows by each row's height after the
                // row is laid out. Spacing from the row's last child is then absorbed into this
                // body's spacing.
                LayoutManager.PositionChildBlock(rc, stack, row, cumulative_block_progression_dimension, current_column_number_zerobased);
                Spacing nested_spacing = spacing.spawnChild(row);


                int bpd_limit2 = row.getBlockProgressionDimensionLimit();
                bool dDiscardOverflow2 = row.getDiscardOverflow(rc);
                // The row is positioned with its own limit and overflow setting rather than the
                // limit given to this body. It is then marked formatted, which the height and
                // width recalculations rely on.
                row.positionChildBlocks(rc, stack, bpd_limit2, dDiscardOverflow2, nested_spacing, current_column_number_zerobased);
                row.formatted = true;


                spacing.absorbSpaceAfterFromLastChild(rc, nested_spacing, row);

                // Order matters: existing counts are decremented before this row's new multi-row
                // cells are added. For example, a cell with rowspan 3 in row 0 enters with 2,
                // reaches 1 in row 1 and 0 in row 2, and is resized there. It is dropped from the
                // map in row 3.
                reduceCountOnExistingDanglingCells(dangling);
                addNewDanglingCells(dangling, row);
                ExtendedList<FOTableCell> DanglingCellsFinishingInThisRow =
                    getDanglingCellsFinishingInThisRow(dangling, last);
                if (DanglingCellsFinishingInThisRow != null && !DanglingCellsFinishingInThisRow.empty())
                {
                    row.ResizeCellsFinishingInThisRow(rc, stack, this, count, DanglingCellsFinishingInThisRow);
                }
                cumulative_block_progression_dimension += row.allocation_block_progression_dimension;
                // Only real bodies may stop early. When they stop, the rows after this one keep
                // their formatted flag false.
                if (!(this as FOTableHeaderOrFooter != null))
                {
                    if (getCanStopBecauseOffPage(rc, region, stack, table, row, minFormattingDepth, body_cumulative_rotation_degrees, body_cumulative_offset_from_regionV))
                    {
                        complete_positioning = false;
                        break;
                    }
                }
                // For tables with variable headers, after each body row the header and footer are
                // read again with this row as the marker row, then positioned at the current
                // running offset with no height limit.
                if (table as FOTableWithVariableHeaders != null)
                {
                    //read in the header and footer again, so we get the new page numbers and
                    //other updated markers for the next area
                    if (!(this as FOTableHeader != null) && !(this as FOTableFooter != null))
                    {
                        FOTableWithVariableHeaders varhtable = (FOTableWithVariableHeaders)table;
                        FOTableHeader new_marker_header = reloadHeaderFromXMLToGetNewMarkers(rc, stack, varhtable, row);
                        if (new_marker_header != null)
                        {
                            formatPrevailingHeaderOrFooter(rc, stack, cumulative_block_progression_dimension, Int32.MaxValue, false, varhtable, new_marker_header, current_column_number_zerobased);
                        }
                        FOTableFooter new_marker_footer = reloadFooterFromXMLToGetNewMarkers(rc, stack, varhtable, row);
                        if (new_marker_footer != null)
                        {
                            formatPrevailingHeaderOrFooter(rc, stack, cumulative_block_progression_dimension, Int32.MaxValue, false, varhtable, new_marker_footer, current_column_number_zerobased);
                        }
                    }
                }
                count++;
            }
        }
        // The body's height is recomputed whether or not positioning completed, so it reflects
        // only the rows that were formatted.
        recalculateOwnBlockProgressionDimension(rc);
        return complete_positioning;
    }


    /// <summary>
    /// Reloads the header with this row as its marker row and records the result on the row, even
    /// when it is null.
    /// </summary>
    private FOTableHeader reloadHeaderFromXMLToGetNewMarkers(FRenderingContext rc, AreaStack stack, FOTableWithVariableHeaders table, FOTableRow row)
    {
        FOTableHeader new_header = (FOTableHeader)this.reloadHeaderOrFooterFromXMLToGetNewMarkers(rc, stack, table, row, true);
        row.setApplicableHeader(new_header);
        return new_header;
    }

    /// <summary>
    /// Footer counterpart of the header reload: the result, possibly null, is stored on the row as
    /// its applicable footer.
    /// </summary>
    private FOTableFooter reloadFooterFromXMLToGetNewMarkers(FRenderingContext rc, AreaStack stack, FOTableWithVariableHeaders table, FOTableRow row)
    {
        FOTableFooter new_header = (FOTableFooter)this.reloadHeaderOrFooterFromXMLToGetNewMarkers(rc, stack, table, row, false);
        row.setApplicableFooter(new_header);
        return new_header;
    }

    /// <summary>
    /// Builds a fresh header or footer object and fills it from the stored intermediate format,
    /// starting at the byte offset the table recorded for that part. When the recorded offset is
    /// zero, it returns null and creates nothing. Otherwise the new object takes the table as
    /// parent, this row as the source of markers, and the stored attributes.
    /// </summary>
    public FOTableHeaderOrFooter reloadHeaderOrFooterFromXMLToGetNewMarkers(FRenderingContext rc, AreaStack stack, FOTableWithVariableHeaders table, FOTableRow row, bool is_header)
    {
        long byte_offset = 0;
        if (is_header)
        {
            byte_offset = table.getHeaderByteOffset();
        }
        else
        {
            byte_offset = table.getFooterByteOffset();
        }
        if (byte_offset == 0)
        {
            return null;
        }
        FOTableHeaderOrFooter new_header = null;
        if (is_header)
        {
            new_header = new FOTableHeader(rc);
        }
        else
        {
            new_header = new FOTableFooter(rc);
        }

        new_header.setParent(table);
        new_header.setLastRowForMarkers(row);

        XMLContext context = new XMLContext();
        if (is_header)
        {
            new_header.SetProperties_ZOrder_Parent(table.getHeaderAttributes(), context, false);
        }
        else
        {
            new_header.SetProperties_ZOrder_Parent(table.getFooterAttributes(), context, false);
        }

        FIntermediateFormat intermediateFormat = rc.getIntermediateFormat();
        FStorageLocation file_full_path = intermediateFormat.getTempFileFullPath();

        SubsetIterator iterator = null;
        if (is_header)
        {
            iterator = new HeaderIterator(intermediateFormat, byte_offset, file_full_path);
        }
        else
        {
            iterator = new FooterIterator(intermediateFormat, byte_offset, file_full_path);
        }
        FlowReader fr = rc.getCurrentMultiFlowReader().getReader();
        if (fr != null)
        {
            // The new object is pushed so that the reader adds the content it reads into it. It is
            // popped afterwards so the stack is restored. If there is no reader, the object is
            // returned without content.
            stack.push(new_header);
            //we pass true here because we want the header to replace existing content in the intermediate format
            //since we are re-reading old stuff and replacing it with new
            fr.advanceWithNewContext(rc, iterator, true, stack);
            stack.pop();
        }
        return new_header;
    }


    /// <summary>
    /// Relative positioning of the body is applied first, then each row runs its own expansion and
    /// alignment.
    /// </summary>
    public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
    {

        applyAnyRelativePositioning();   // move the block if it has a relative position
        foreach (FOTableRow row in this)
        {

            row.PerformPostLayoutExpansionAndAlignment(rc);
        }
    }

    /// <summary>
    /// Sets each row's width to its start and end border and padding plus the widths of its cells.
    /// For example, 2 + 2 with cells 100 and 150 gives 254. It stops at the first unformatted row,
    /// leaving later rows unchanged.
    /// </summary>
    public void setRowWidthToWidthOfCells(FRenderingContext rc, FORegion region, AreaStack stack, FOTable table)
    {
        int region_cumulative_degrees = this.getCumulativeRotationDegreesFromRegion();
        int body_cumulative_offset_from_regionV = this.getCumulativeOffsetFromRegionV(stack);
        int minFormattingDepth = rc.getMinFormattingDepth();
        foreach (FOTableRow row in this)
        {
            if (!row.formatted)
            {
                return;
            }
            int total = 0;
            total += row.getBorderAndPaddingStart();
            total += row.getBorderAndPaddingEnd();
            foreach (FOTableCell cell in row)
            {
                total += cell.allocation_ipd;
            }
            row.allocation_ipd = total;
        }
    }


    /// <summary>
    /// Rows are the units the page splitting logic walks down when dividing this body.
    /// </summary>
    protected override IEnumerable getChildrenDownPageForSplitting()
    {
        return getRowCollection();
    }

    /// <summary>
    /// Returns the first row as the horizontal child that would have to split too, or null when
    /// there is no row list.
    /// </summary>
    public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
    {
        if (m_rows == null)
        {
            return null;
        }
        return m_rows.first();
    }

    /// <summary>
    /// Grows this body's allocation and content heights by the same amount as the last row. The
    /// last row then reruns its alignment so its cells fill the extra height.
    /// </summary>
    public void expandLastRowToMeetTableHeight(FRenderingContext rc, int expansion)
    {
        allocation_block_progression_dimension += expansion;
        content_block_progression_dimension += expansion;
        if (m_rows != null && m_rows.size() > 0)
        {
            FOTableRow last_row = m_rows.last();
            last_row.expandLastRowToMeetTableHeight(rc, expansion);
            last_row.PerformPostLayoutExpansionAndAlignment(rc);
        }
    }

    /// <summary>
    /// Height is rebuilt from scratch. In separate border mode it starts with padding only,
    /// otherwise with borders and padding. The heights of the leading formatted rows are then
    /// added, stopping at the first unformatted row. For example, padding 4 with rows of 20 and 30,
    /// and a third row unformatted, gives 54. A specified height is applied last.
    /// </summary>
    override public void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
    {
        this.allocation_block_progression_dimension = 0;
        if (SeparationHelper.getIsSeparate(this))
        {
            allocation_block_progression_dimension = amountOfBlockPDPadding();
        }
        else
        {
            allocation_block_progression_dimension = this.getBordersAndPaddingBlockProgressionDimension();
        }
        if (m_rows.empty())
        {
            return;
        }

        int minFormattingDepth = rc.getMinFormattingDepth();

        foreach (FOTableRow row in this)
        {
            if (!row.formatted)
            {
                break;
            }
            allocation_block_progression_dimension += row.allocation_block_progression_dimension;

        }
        setBlockProgressionDimensionIfSpecified(false);
    }

    /// <summary>
    /// A new writer object is returned on every call.
    /// </summary>
    public IPDFWriter getWriter()
    {
        return new TableBodyWriter();
    }

    /// <summary>
    /// Removes rows repeatedly at zero-based index after. Each removal shifts the next row into
    /// that index, so consecutive rows starting there are taken out.
    /// </summary>
    protected void deleteRows(int after, int count)
    {
        if (m_rows != null)
        {
            for (int i = 0; i < count; i++)
            {
                if (i < m_rows.size())
                {
                    m_rows.remove_at(after);
                }
            }
        }
    }
    /// <summary>
    /// Removes the given row from the list if it is present. The row's parent is left unchanged.
    /// </summary>
    protected void deleteRow(FOTableRow row)
    {
        if (m_rows != null)
        {
            m_rows.Remove(row);
        }
    }

    /// <summary>
    /// The body is visited before its rows. The rows are skipped once the visitor reports it is
    /// finished, and pop is always called so pushes and pops stay paired.
    /// </summary>
    public override void accept(IVisitor visitor)
    {
        visitor.push(this);
        visitor.visit(this);
        if (!visitor.getFinished())
        {
            if (m_rows != null)
            {
                m_rows.accept(visitor);
            }
        }
        visitor.pop();
    }

    /// <summary>
    /// Partial solutions are built by the shared vertical layout helper, through an adaptor that
    /// exposes this body's rows to it.
    /// </summary>
    public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
    {
        SolutionHelperAdaptor shpa = new SolutionHelperAdaptor_FOTableBody(this);
        SolutionHelper sh = new SolutionHelper();
        sh.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, shpa, current_column_number);
    }

    /// <summary>
    /// Splitting uses the same adaptor and helper, with the best solution chosen earlier, and
    /// returns whatever part the helper produces.
    /// </summary>
    public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
    {
        SolutionHelperAdaptor shpa = new SolutionHelperAdaptor_FOTableBody(this);
        SolutionHelper sh = new SolutionHelper();
        return sh.splitForVerticalLayout(rc, stack, region, best, shpa, regionUnpositionedBlocks, current_column_number);
    }

    /// <summary>
    /// Decides whether the next row after those already accepted should be tried for splitting. The
    /// row index is accepted rows plus rows kept with next; for example, 2 + 1 picks the fourth
    /// row. There is no split when that index is past the end, or when the row has no cells. A
    /// keep-together row is split only when nothing has been accepted yet and the break is at the
    /// top of a page.
    /// </summary>
    public bool shouldTryAndSplitRow(FRenderingContext rc, int acceptedBlocks, int blocksWithKeepWithNext, int availableExcludingHeader, GetAreaContext context)
    {
        bool shouldTryAndSplitRow = false;

        if ((this.m_rows != null) && this.m_rows.size() > 0)
        {
            shouldTryAndSplitRow = true;
            FOTableRow pending = null;
            int acceptedBlocksAndBlocksWithKeepWithNext = acceptedBlocks + blocksWithKeepWithNext;
            if (acceptedBlocksAndBlocksWithKeepWithNext >= this.m_rows.size())
            {
                shouldTryAndSplitRow = false;
            }
            else
            {
                pending = this.m_rows.getAt(acceptedBlocksAndBlocksWithKeepWithNext);
                if (pending.getCellCount() == 0)
                {
                    return false;
                }
                if (pending.getKeepTogetherInPageOrColumn(rc, availableExcludingHeader))
                {
                    if (acceptedBlocks > 0)
                    {
                        shouldTryAndSplitRow = false;
                    }
                    else
                    {
                        if (!context.getAtTopOfPage())
                        {
                            shouldTryAndSplitRow = false;
                        }
                    }
                }
            }
        }
        return shouldTryAndSplitRow;
    }

    /// <summary>
    /// Used after a break between head, the leading body, and this trailing body. Each cell in the
    /// dangling map still spans past head's last row and is handed to SplitCell. Cells that start
    /// in head's last row are skipped when ignore_cells_starting_in_this_row is set. Any empty
    /// input returns at once.
    /// </summary>
    public void SplitCellsPassingThroughLastRow(FRenderingContext rc, AreaStack stack, FORegion region, ExtendedMap<FOTableCell, int> dangling, FOTableBody head, bool ignore_cells_starting_in_this_row, int current_column_number)
    {
        if (head == null || head.size() == 0 || size() == 0 || dangling == null || dangling.empty())
        {
            return;
        }

        // The full region height is used to judge split solutions, while SplitCell measures the
        // room left in head itself.
        int real_region_height = region.allocation_block_progression_dimension;
        FOTableRow row_at_and_row_after_to_break_between_in_head = head.getLastRow();
        FOTableRow row_before_break_in_this = this.getFirstRow();
        ExtendedList<FOTableCell> RecentlySplitRowspanCellsToExpandInLastRowOfHead = new ExtendedList<FOTableCell>();
        ExtendedList<FOTableCell> cells_which_are_held_over_in_both_parts_because_they_are_not_selected_for_split = new ExtendedList<FOTableCell>();
        foreach (FOTableCell candidate_cell in dangling.Keys)
        {
            if (!(ignore_cells_starting_in_this_row && row_at_and_row_after_to_break_between_in_head.Contains(candidate_cell)))
            {
                SplitCell(rc, stack, real_region_height, region, head, candidate_cell, row_at_and_row_after_to_break_between_in_head, row_before_break_in_this, RecentlySplitRowspanCellsToExpandInLastRowOfHead, false, current_column_number, cells_which_are_held_over_in_both_parts_because_they_are_not_selected_for_split);
            }
        }
        // Both the leading parts and any holder cells left in head's last row are resized to
        // finish there, since that row is now their last row on this page.
        int HeadRowIndex = head.size() - 1;
        row_at_and_row_after_to_break_between_in_head.ResizeCellsFinishingInThisRow(rc, stack, head, HeadRowIndex, RecentlySplitRowspanCellsToExpandInLastRowOfHead);
        row_at_and_row_after_to_break_between_in_head.ResizeCellsFinishingInThisRow(rc, stack, head, HeadRowIndex, cells_which_are_held_over_in_both_parts_because_they_are_not_selected_for_split);
    }


    /// <summary>
    /// Splits only cells that end exactly in head's last row and span more than one row. Single-row
    /// cells are left to the row split. Unlike the dangling case, only the leading parts gathered
    /// in the first list are resized afterwards.
    /// </summary>
    public void splitRowspanCellsEndingInLastRow(FRenderingContext rc, AreaStack stack, FORegion region, FOTableBody head, ExtendedList<FOTableCell> cellsWhichFinishedInTheLastRowOfHead, int current_column_number)
    {
        if (ExtendedList<FOTableCell>.empty(cellsWhichFinishedInTheLastRowOfHead))
        {
            return;
        }
        if (head == null || head.size() < 1 || this.size() < 1)
        {
            return;
        }

        int real_region_height = region.allocation_block_progression_dimension;
        // the row at and after the break in head
        FOTableRow row_at_and_row_after_to_break_between_in_head = head.getLastRow();
        // the row before the break in bodies
        FOTableRow row_before_break_in_this = this.getFirstRow();
        ExtendedList<FOTableCell> RecentlySplitRowspanCellsToExpandInLastRowOfHead = new ExtendedList<FOTableCell>();
        ExtendedList<FOTableCell> cells_which_are_held_over_in_both_parts_because_they_are_not_selected_for_split = new ExtendedList<FOTableCell>();
        foreach (FOTableCell cell in cellsWhichFinishedInTheLastRowOfHead)
        {
            if (cell.getRowspan() > 1)
            {
                SplitCell(rc, stack, real_region_height, region, head, cell, row_at_and_row_after_to_break_between_in_head, row_before_break_in_this, RecentlySplitRowspanCellsToExpandInLastRowOfHead, true, current_column_number, cells_which_are_held_over_in_both_parts_because_they_are_not_selected_for_split);
            }
        }
        int HeadRowIndex = head.size() - 1;
        row_at_and_row_after_to_break_between_in_head.ResizeCellsFinishingInThisRow(rc, stack, head, HeadRowIndex, RecentlySplitRowspanCellsToExpandInLastRowOfHead);
    }





    /// <summary>
    /// Divides one multi-row cell across the break between HeadBody and this body, where
    /// RowAfterSplit is this body's first row. There are three outcomes: the whole content fits,
    /// and an empty tail cell continues the span; no split is found, and an empty holder cell stays
    /// while the real cell moves down; or the content is split into a leading and a trailing part.
    /// In every outcome, the cell left in head is added to OutCellsToExpandInLastRowOfHeadBody.
    /// </summary>
    private void SplitCell(FRenderingContext rc, AreaStack stack, int real_region_height, FORegion working_region,
                                FOTableBody HeadBody,
                                FOTableCell Cell,
                                FOTableRow RowBeforeSplit,
                                FOTableRow RowAfterSplit,
                                ExtendedList<FOTableCell> OutCellsToExpandInLastRowOfHeadBody,
                                bool cellFinishesInThisRow,
                                int current_column_number,
                                ExtendedList<FOTableCell> created_empty_holder_cells)
    {

        // Read before any split is attempted, so the later choice between a head part and a middle
        // part reflects the cell's state on entry.
        bool Cell_has_been_split_previously = Cell.getHasBeenSplit();

        FOTableRow OldCellRow = null;
        // Finds the head row that holds the cell by scanning each row's cell list.
        foreach (FOTableRow therow in HeadBody)
        {
            if (therow.m_cells.contains(Cell))
            {
                OldCellRow = therow;
                break;
            }
        }

        // Head's height is refreshed so the room left below the cell's top is measured against
        // current row heights.
        HeadBody.recalculateOwnBlockProgressionDimension(rc);

        int body_cell_y_offset = Cell.getCumulativeOffsetFromTableBody(null);
        int real_remaining_height_through_body = HeadBody.allocation_block_progression_dimension - body_cell_y_offset;
        GetAreaContext context = new GetAreaContext()
            .setAtTopOfPage(false)
            .setAtTopOfColumn(false)
            .setMps(real_remaining_height_through_body);
        FPositionAndSplitHelper pash = new FPositionAndSplitHelper();
        SolutionTree solutions = pash.CreateSolutionsToSplitCell(rc, stack, working_region, Cell, real_remaining_height_through_body, current_column_number);

        FSolutionEvaluator se = new FSolutionEvaluator();
        FSolutionSet fSolutionSet = new FSolutionSet(solutions.solutions);
        // The best candidate is chosen against the whole region height, then trimmed before its
        // kind and sub-solutions are inspected.
        solutions.best = se.ChooseBest(rc, real_region_height, working_region, fSolutionSet, true);
        se.trim(solutions.best);

        // case 1: cell can pass in entirety through whole region
        //         in this case just extend the headRowspan by one, and
        //         do not split

        bool case_1 = false;

        // Stays null unless the cell is actually split. It then holds the part that stays in head.
        FOTableCell MadeTechnicallyNonRowspanRowspanCells = null;

        // check if split anywhere
        if (solutions.best is RegionSplittingSolution)
        {

            // A region splitting solution that fully accepts a single block means the cell's whole
            // content fits, which is case 1. Otherwise the first sub-solution, if any, drives the
            // actual split.
            if (solutions.best.FullyAcceptedBlocksCollection.size() == 1)
            {
                case_1 = true;
            }
            else
            {
                if (solutions.best.getSubSolutionCount() > 0)
                {
                    ExtendedList<FSolution> store = solutions.best.SubSolutions;
                    solutions.best = store.first();
                    MadeTechnicallyNonRowspanRowspanCells = (FOTableCell)Cell.split(rc, stack, working_region, solutions.best, null, current_column_number);
                }
            }
        }

        // Case 1: the cell stays whole in head. An empty tail cell with the same span, attributes
        // and borders is inserted in the first row after the break to carry on the span, with its
        // top border suppressed.
        if (case_1 == true)
        {
            // extend the cell
            FOTableCell extended_cell_holder = new FOTableCell(rc);
            extended_cell_holder.setFlagsColspanEtcFrom(Cell);
            extended_cell_holder.setParent(OldCellRow);
            extended_cell_holder.appendAttributesFrom(Cell);
            extended_cell_holder.setAreaFieldsAndColorsFrom(Cell, false, true);
            extended_cell_holder.setPart(EPart.tail);
            extended_cell_holder.setBordersToCloneOf(Cell);
            extended_cell_holder.SuppressTopBorderOfTrailingPart();
            RowAfterSplit.insertInColumnNumberPosition(extended_cell_holder, true);

            // A cell that was split before becomes a middle part, otherwise the head part. Its
            // bottom border is suppressed, and its width is zeroed when that border was not
            // changed by collapsing.
            if (Cell.getHasBeenSplit())
            {
                Cell.setPart(EPart.middle);
            }
            else
            {
                Cell.setPart(EPart.head);
            }
            Cell.SuppressBottomBorderOfLeadingPartIfNoRetained();

            if (Cell.getHeightOfBottomBorder() == Cell.getHeightOfBottomBorderUncollapsed())
            {
                Cell.setBorder_SideWidth(EBorderSide.Bottom, 0);
            }


            // The rowspan is cut to the rows left in head, counting its own row, and the tail
            // takes the rest, at least 1. One more row is added when head's last row was itself
            // split, since that row appears on both sides. For example, rowspan 5 starting in the
            // third of four rows leaves 2 in head and 3 in the tail, or 4 if the last row was
            // split.
            int cell_rowspan_was = Cell.getRowspan();
            int rows_to_end_of_table_from_where_this_cell_was_by = HeadBody.getRowsToEndOfTable(OldCellRow);

            Cell.Rowspan = rows_to_end_of_table_from_where_this_cell_was_by;

            int remaining_rowspan = cell_rowspan_was - rows_to_end_of_table_from_where_this_cell_was_by;
            FOTableRow lastrow = HeadBody.getLastRow();
            if (lastrow != null && lastrow.getHasBeenSplit())
            {
                remaining_rowspan++;
            }
            extended_cell_holder.Rowspan = Math.Max(1, remaining_rowspan);
            OutCellsToExpandInLastRowOfHeadBody.push_back(Cell);
            return;
        }



        // if the split was abandoned because part fitted then
        // we still have to introduce the cell from the page above onto this
        // page to avoid it breaking, but we just do it without prejudice
        if (MadeTechnicallyNonRowspanRowspanCells == null)
        {
            // No split was found: an empty holder cell takes the cell's place in head, and the
            // real cell moves whole into the next row as a tail with its expansion amounts reset.
            // The holder is also recorded in created_empty_holder_cells so the caller can resize
            // it.
            FOTableCell cell_junk_to_hold_page_position = new FOTableCell(rc);
            created_empty_holder_cells.push_back(cell_junk_to_hold_page_position);

            cell_junk_to_hold_page_position.setFlagsColspanEtcFrom(Cell);
            cell_junk_to_hold_page_position.setParent(OldCellRow);
            cell_junk_to_hold_page_position.appendAttributesFrom(Cell);
            cell_junk_to_hold_page_position.setAreaFieldsAndColorsFrom(Cell, false, true);
            if (cell_junk_to_hold_page_position.getHasBeenSplit())
            {
                cell_junk_to_hold_page_position.setPart(EPart.middle);
            }
            else
            {
                cell_junk_to_hold_page_position.setPart(EPart.head);
            }
            cell_junk_to_hold_page_position.setBordersToCloneOf(Cell);
            cell_junk_to_hold_page_position.SuppressBottomBorderOfLeadingPartIfNoRetained();
            OldCellRow.replace(Cell, cell_junk_to_hold_page_position);
            Cell.setPart(EPart.tail);
            Cell.SuppressTopBorderOfTrailingPart();
            Cell.ExpansionOfCellForSpanningMultipleRows = 0;
            Cell.ExpansionOfSmallContentToRowHeight = 0;

            // check rowspan spans pages
            int rowspan_cell_junk_to_hold_page_position = cell_junk_to_hold_page_position.getRowspan();
            // A holder that copied a multi-row span covers only its own row. The moved cell keeps
            // the rest; for example, rowspan 3 becomes 1 for the holder and 2 for the cell. The
            // holder's height is then recomputed.
            if (rowspan_cell_junk_to_hold_page_position > 1)
            {
                cell_junk_to_hold_page_position.Rowspan = 1;
                Cell.Rowspan = rowspan_cell_junk_to_hold_page_position - 1;
                cell_junk_to_hold_page_position.ExpansionOfCellForSpanningMultipleRows = 0;
                cell_junk_to_hold_page_position.recalcOwnBPDAfterLockCheck(rc);
            }


            RowAfterSplit.insertInColumnNumberPosition(Cell, true);
            OutCellsToExpandInLastRowOfHeadBody.push_back(cell_junk_to_hold_page_position);
            return;
        }
        // else if MadeTechnicallyNonRowspanRowspanCells != null - cell must be expanded...

        // Insert first part in head

        OldCellRow.replace(Cell, MadeTechnicallyNonRowspanRowspanCells);
        // Split case: the returned cell stays in head as the leading part and the original cell
        // continues as the trailing part. The head or middle choice uses the flag read on entry.
        if (!Cell_has_been_split_previously)
        {
            MadeTechnicallyNonRowspanRowspanCells.setPart(EPart.head);
        }
        else
        {
            MadeTechnicallyNonRowspanRowspanCells.setPart(EPart.middle);
        }
        MadeTechnicallyNonRowspanRowspanCells.setFlagsColspanEtcFrom(Cell);
        MadeTechnicallyNonRowspanRowspanCells.setParent(OldCellRow);
        MadeTechnicallyNonRowspanRowspanCells.appendAttributesFrom(Cell);
        MadeTechnicallyNonRowspanRowspanCells.ExpansionOfCellForSpanningMultipleRows = 0;
        MadeTechnicallyNonRowspanRowspanCells.ExpansionOfSmallContentToRowHeight = 0;

        MadeTechnicallyNonRowspanRowspanCells.SuppressBottomBorderOfLeadingPartIfNoRetained();
        // Expansion amounts are reset on both parts before the leading part's height is
        // recomputed, so the old spanning expansion is not carried over.
        MadeTechnicallyNonRowspanRowspanCells.recalculateOwnBlockProgressionDimension(rc);
        FOTableCell nextPart = Cell;
        nextPart.setPart(EPart.tail);
        nextPart.SuppressTopBorderOfTrailingPart();
        nextPart.ExpansionOfCellForSpanningMultipleRows = 0;
        nextPart.ExpansionOfSmallContentToRowHeight = 0;

        int rows_spanning_in_leading_part = MadeTechnicallyNonRowspanRowspanCells.getRowspan();
        {
            int rows_to_end_of_table_from_where_this_cell_was_by = HeadBody.getRowsToEndOfTable(OldCellRow);
            MadeTechnicallyNonRowspanRowspanCells.Rowspan = rows_to_end_of_table_from_where_this_cell_was_by;
            int remaining_rowspan_to_split_row = rows_spanning_in_leading_part - rows_to_end_of_table_from_where_this_cell_was_by;
            FOTableRow RowAfterSplit_bottom_pass = HeadBody.getLastRow();
            if (RowAfterSplit_bottom_pass != null && RowAfterSplit_bottom_pass.getHasBeenSplit())
            {
                remaining_rowspan_to_split_row++;
            }
            nextPart.Rowspan = Math.Max(1, remaining_rowspan_to_split_row);
        }

        // make sure no two cells in the row start in the same column
        Dictionary<int, int> available_cols = new Dictionary<int, int>();
        // Start columns in the next row are moved right until they are unique, in cell order. For
        // example, starts 0, 0, 1 become 0, 1, 2. This prevents the inserted trailing part from
        // landing on an occupied column.
        for (int n = 0; n < RowAfterSplit.m_cells.size(); n++)
        {
            FOTableCell anextcell = RowAfterSplit.m_cells.getAt(n);
            while (available_cols.ContainsKey(anextcell.m_columnNumberCellStartsIn))
            {
                anextcell.m_columnNumberCellStartsIn++;
            }
            available_cols.Add(anextcell.m_columnNumberCellStartsIn, anextcell.m_columnNumberCellStartsIn);
        }
        RowAfterSplit.insertInColumnNumberPosition(Cell, true);
        OutCellsToExpandInLastRowOfHeadBody.push_back(MadeTechnicallyNonRowspanRowspanCells);

    }


    /// <summary>
    /// Counts the given row and every row after it. For example, the second of five rows gives 4.
    /// It returns 0 when the row is absent or the list is empty.
    /// </summary>
    private int getRowsToEndOfTable(FOTableRow row_cell_start_in)
    {
        if (m_rows == null || m_rows.empty())
        {
            return 0;
        }

        int count = 0;
        bool after_split_row_found = false;
        foreach (FOTableRow row in m_rows)
        {
            if (row == row_cell_start_in)
            {
                after_split_row_found = true;
            }
            if (after_split_row_found)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Null for an empty body rather than an exception.
    /// </summary>
    public FOTableRow getFirstRow()
    {
        if (m_rows.size() > 0)
        {
            return m_rows.first();
        }
        return null;
    }

    /// <summary>
    /// Null for an empty body rather than an exception.
    /// </summary>
    public FOTableRow getLastRow()
    {
        if (m_rows.size() > 0)
        {
            return m_rows.last();
        }
        return null;
    }


    /// <summary>
    /// Keys are copied to a separate list first so entries can be removed or changed while walking
    /// them. A count already at zero was resized in the previous row, so it is removed; any other
    /// count is lowered by one.
    /// </summary>
    private void reduceCountOnExistingDanglingCells(ExtendedMap<FOTableCell, int> dangling)
    {
        if (dangling == null || dangling.empty())
        {
            return;
        }
        ExtendedList<FOTableCell> cells = new ExtendedList<FOTableCell>();
        foreach (KeyValuePair<FOTableCell, int> dangler in dangling)
        {
            cells.push_back(dangler.Key);
        }
        foreach (FOTableCell acell in cells)
        {
            if (dangling.ContainsKey(acell))
            {
                int count = dangling[acell];
                if (count < 1)
                {
                    //we must discard first before dealing with this row, otherwise it would  have been rectified the row before.
                    dangling.remove(acell);
                }
                else
                {
                    dangling[acell] = count - 1;
                }
            }
        }
    }

    /// <summary>
    /// Each cell spanning more than one row enters with the number of rows it still covers below
    /// this one; for example, rowspan 4 enters with 3.
    /// </summary>
    private void addNewDanglingCells(ExtendedMap<FOTableCell, int> dangling, FOTableRow row)
    {
        foreach (FOTableCell cell in row)
        {
            int rowspan = cell.getRowspan();
            if (rowspan > 1)
            {
                dangling.Add(cell, rowspan - 1);
            }
        }

    }

    /// <summary>
    /// Selects the cells whose count has reached zero. On the last row of the body it selects every
    /// open cell, so spans running past the end are closed there.
    /// </summary>
    private ExtendedList<FOTableCell> getDanglingCellsFinishingInThisRow(ExtendedMap<FOTableCell, int> dangling, bool is_last_row_in_table)
    {
        ExtendedList<FOTableCell> cellsToResizeInRow = new ExtendedList<FOTableCell>();
        if (dangling != null && !dangling.empty())
        {
            foreach (KeyValuePair<FOTableCell, int> entry in dangling)
            {
                if (IntHelper.intFromObject(entry.Value) == 0 | is_last_row_in_table)
                {
                    cellsToResizeInRow.push_back(entry.Key);
                }
            }
        }
        return cellsToResizeInRow;
    }

    /// <summary>
    /// Remove the first child from the list and return it to caller.
    /// If no first child or no children return null.
    /// </summary>
    /// <returns>first child or null.</returns>
    public ObjectWithAttributes remove_first()
    {
        // Takes the first row out of the list, or returns null when there are no rows. The row's
        // parent is not changed.
        if (m_rows == null || m_rows.empty())
        {
            return null;
        }
        return m_rows.remove_first();
    }

    /// <summary>
    /// A missing list counts as empty, the same as a list with no rows.
    /// </summary>
    public override bool empty()
    {
        return m_rows == null || m_rows.empty();
    }

    /// <summary>
    /// The footer recorded on the last row, which may be a reloaded one for variable header tables,
    /// or null.
    /// </summary>
    public FOTableFooter getFooterFromLastRow()
    {
        if (this.empty())
        {
            return null;
        }
        FOTableRow row = m_rows.last();
        if (row != null)
        {
            return row.getApplicableFooter();
        }
        return null;
    }

    /// <summary>
    /// The header recorded on the last row, or null when the body is empty or the row has none.
    /// </summary>
    public FOTableHeader getHeaderFromLastRow()
    {
        if (this.empty())
        {
            return null;
        }
        FOTableRow row = m_rows.last();
        if (row != null)
        {
            return row.getApplicableHeader();
        }
        return null;
    }

    /// <summary>
    /// Lays out a header or footer at the given offset inside the current flow. It pops the top
    /// stack entry before positioning and pushes this body back afterwards, so this body is
    /// expected to be on top on entry. Anything that is not a header is cast to a footer. A null
    /// header or footer is a no-op.
    /// </summary>
    public FOTableBody formatPrevailingHeaderOrFooter(FRenderingContext rc, AreaStack stack, int cumulative_b_p_d, int bpd_limit, bool discardOverflow, FOTable table, FOTableHeaderOrFooter header_or_footer, int current_column_number_zerobased)
    {
        if (header_or_footer == null)
        {
            return this;
        }
        stack.pop();
        header_or_footer.calcTraits();
        if (header_or_footer as FOTableHeader != null)
        {
            table.collapseHeaderBorders(table, (FOTableHeader)header_or_footer);
        }
        else
        {
            table.collapseFooterBorders(table, (FOTableFooter)header_or_footer);
        }
        LayoutManager.PositionChildBlock(rc, stack, header_or_footer, cumulative_b_p_d, current_column_number_zerobased);
        header_or_footer.positionChildBlocks(rc, stack, header_or_footer.getBlockProgressionDimensionLimit(), header_or_footer.getDiscardOverflow(rc), new Spacing(false), current_column_number_zerobased);
        stack.push(this);
        return this;
    }

    /// <summary>
    /// see BlockLevelNode.preProcessBeforeCalculateIndents()
    /// </summary>
    public override void PreProcessBeforeCalculatingIndents(FRenderingContext rc)
    {
        // With collapsed borders the body's own border widths are set to zero, leaving borders to
        // the merged row and cell borders.
        if (SeparationHelper.getIsCollapse(this))
        {
            this.setBordersWidthsToZero();
        }

    }
    /// <summary>
    /// The cost of ending a page after this body is taken from its last row, or 0 when the body is
    /// empty.
    /// </summary>
    public override int getAdditionalCostIfLastElementOnPage(bool head_is_leading_part)
    {
        if (this.empty())
        {
            return 0;
        }
        return getLastRow().getAdditionalCostIfLastElementOnPage(head_is_leading_part);
    }

    public override String getDescriptionForErrorMessages()
    {
        return "table-body";
    }



    /// <summary>
    /// Specified widths end the calculation early. Otherwise only the first rows, up to the
    /// configured count, are measured; for example, with a limit of 50 the loop breaks on the 51st
    /// row. Each row's longest word is widened by the body's inline borders and padding, and every
    /// field keeps the largest value seen.
    /// </summary>
    public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
    {
        AutoData data = new AutoData();
        if (checkForSpecifiedWidths(data))
        {
            return data;
        }
        int count = 0;
        foreach (FOTableRow row in this)
        {
            count++;
            if (count > rc.Settings.AutoLayoutBodyRowsToConsider)
            {
                break;
            }
            AutoData sub_data = row.getCalculateAutoDataImpl(rc, depth);
            int inline_padding_borders = this.getBorderAndPaddingInline();
            sub_data.longest_word_mps += inline_padding_borders;


            if (sub_data != null)
            {
                data.all_words_mps = Math.Max(data.all_words_mps, sub_data.all_words_mps);
                data.longest_word_mps = Math.Max(data.longest_word_mps, sub_data.longest_word_mps);
                data.maximum_width_specified = Math.Max(data.maximum_width_specified, sub_data.maximum_width_specified);
                data.minimum_width_specified = Math.Max(data.minimum_width_specified, sub_data.minimum_width_specified);
            }
        }
        return data;
    }

    /// <summary>
    /// Caps each cell's rowspan at the rows left in the body, counting its own row. For example, in
    /// a four-row body a cell in the third row with rowspan 5 is cut to 2.
    /// </summary>
    public void resetRowspansAtEndOfTable()
    {
        if (this.empty())
        {
            return;
        }
        int countdown = m_rows.size();
        foreach (FOTableRow row in this)
        {
            foreach (FOTableCell cell in row)
            {
                if (cell.getRowspan() > countdown)
                {
                    cell.Rowspan = countdown;
                }
            }
            countdown--;
        }
    }

    /// <summary>
    /// A missing list gives 0, the same as size.
    /// </summary>
    public int getCountOfChildren()
    {
        if (m_rows == null)
        {
            return 0;
        }
        return m_rows.size();
    }


    /// <summary>
    /// Returns a new list so the caller can change it without touching the row; null when the body
    /// is empty.
    /// </summary>
    public ExtendedList<FOTableCell> getCellsStartingInFirstRow()
    {
        if (this.empty())
        {
            return null;
        }
        FOTableRow first_row = this.getFirstRow();
        if (first_row == null)
        {
            return null;
        }
        ExtendedList<FOTableCell> ret = new ExtendedList<FOTableCell>();
        ret.add_range(first_row.getCells());
        return ret;
    }

    /// <summary>
    /// If the last row alone holds enough cells to reach the table's highest discovered column,
    /// those cells are returned. For example, a highest column of 3 needs at least 4 cells.
    /// Otherwise every cell whose rowspan plus its row index reaches the row count is collected;
    /// for example, in four rows a cell in the second row with rowspan 3 qualifies, since 3 + 1
    /// &gt;= 4.
    /// </summary>
    public ExtendedList<FOTableCell> getCellsEndingInLastRow()
    {
        if (this.empty())
        {
            return null;
        }

        //take the easy route if the highest column is a long enough list
        FOTable table = this.getContainingTable();
        if (table == null)
        {
            return null;
        }
        int highest_column_in_table = table.getHighestColumnNumberDiscovered();
        FOTableRow last_row = this.getLastRow();
        if (last_row == null)
        {
            return null;
        }
        ExtendedList<FOTableCell> ret = new ExtendedList<FOTableCell>();
        ret.add_range(last_row.getCells());
        if (ret.size() - 1 >= highest_column_in_table)
        {
            return ret;
        }
        int rows_in_body = this.size();
        int count = 0;
        ret.clear();
        foreach (FOTableRow row in this)
        {
            foreach (FOTableCell cell in row)
            {
                if (cell.getRowspan() + count >= rows_in_body)
                {
                    ret.push_back(cell);
                }
            }
            count++;
        }
        return ret;
    }



    /// <summary>
    /// Row count, with 0 for a missing list.
    /// </summary>
    public int size()
    {
        if (m_rows == null)
        {
            return 0;
        }
        return m_rows.size();
    }


    /// <summary>
    /// Enumerates the rows so callers can write foreach over the body. A missing list yields an
    /// empty enumeration.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        if (m_rows == null)
        {
            return new ExtendedList<object>().GetEnumerator();
        }
        return m_rows.GetEnumerator();
    }

    /// <summary>
    /// Throws IndexOutOfRangeException when the index is at or past the row count.
    /// </summary>
    public FOTableRow getAt(int index)
    {
        if (m_rows == null || m_rows.size() <= index)
        {
            throw new IndexOutOfRangeException();
        }
        return m_rows.getAt(index);
    }

    /// <summary>
    /// Returns up to the requested number of rows immediately before the target, in document order.
    /// For example, a target at index 5 with 3 requested gives rows 2, 3 and 4, while a target at
    /// index 1 gives only row 0. An absent target gives an empty list.
    /// </summary>
    public ExtendedList<FOTableRow> getNPreceedingRows(FOTableRow target, int number_of_rows_to_fetch)
    {
        ExtendedList<FOTableRow> l = new ExtendedList<FOTableRow>();
        if (m_rows == null || m_rows.empty())
        {
            return l;
        }
        int i = m_rows.find(target);
        if (i < 0)
        {
            return l;
        }
        int num_to_fetch = Math.Min(i, number_of_rows_to_fetch);
        for (int j = i - num_to_fetch; j >= 0 && j < m_rows.size() && l.size() < num_to_fetch; j++)
        {
            l.push_back(m_rows.getAt(j));
        }
        return l;
    }

    /// <summary>
    /// Same live list as getRows.
    /// </summary>
    public ExtendedList<FOTableRow> getRowCollection()
    {
        return m_rows;
    }

    /// <summary>
    /// Works only in collapsed mode. It prepares traits and column assignments for all rows before
    /// any merging. The resolver then receives the whole row list at indices 0, 2, 4 and so on,
    /// with no header or footer, and treats this body as both first and last.
    /// </summary>
    public void collapseBorders(FOTable table)
    {
        if (table == null || !SeparationHelper.getIsCollapse(table))
        {
            return;
        }
        this.calcTraits();
        CollapsedBorderResolver collapse_res = null;
        if (getRTL())
        {
            collapse_res = new CollapsedBorderResolverRTL(m_rc, table.getParent(), table, this);
        }
        else
        {
            collapse_res = new CollapsedBorderResolverLTR(m_rc, table.getParent(), table, this);
        }
        foreach (FOTableRow row in this)
        {
            row.calcTraits();
            row.assignCellsToColumns(table);
        }
        for (int i = 0; i < this.size(); i += 2)
        {
            collapse_res.collapse(m_rows, i, null, null, true, true);
        }
    }

    /// <summary>
    /// A break after the last row is promoted to this body once the body is completely loaded.
    /// </summary>
    /// <param name="child"></param>
    /// <returns></returns>
    public override bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child)
    {
        // A break after the last row is promoted only once the body is completely loaded. Before
        // that, the last row may not be the final one.
        bool b = this.getCompletelyLoaded()
                            && m_rows != null
                            && child == m_rows.last();
        return b;
    }

    /// <summary>
    /// Spends a shared budget of rows across bodies. Each row visited lowers it by one, and the
    /// remainder is returned for the next body. For example, a budget of 10 with 4 rows returns 6,
    /// and with 12 rows it stops after 10 and returns 0.
    /// </summary>
    public int recalculateHighestColumnNumberDiscovered(FOTable table, int rows_to_consider)
    {
        if (!this.empty())
        {
            foreach (FOTableRow row in m_rows)
            {
                row.recalculateHighestColumnNumberDiscovered(table);
                rows_to_consider--;
                if (rows_to_consider < 1)
                {
                    break;
                }
            }
        }
        return rows_to_consider;
    }

    /// <summary>
    /// Sorts multi-row cells against this body's end. The number of rows left counts the current
    /// row. A rowspan equal to it ends in the last row; a larger one runs past, and its excess
    /// minus one is stored. For example, four rows with rowspan 5 in the second row store 5 - 3 - 1
    /// = 1.
    /// </summary>
    public void FindDanglingRowspans2(ExtendedMap<FOTableCell, int> cells_extending_beyond_head, ExtendedList<FOTableCell> cells_which_finished_in_last_row)
    {
        int number_of_rows_left = this.getRowCollection().size();
        foreach (FOTableRow row in this)
        {
            foreach (FOTableCell cell in row)
            {
                int rowspan = cell.getRowspan();

                if (rowspan == number_of_rows_left)
                {
                    cells_which_finished_in_last_row.push_back(cell);
                }
                else if (rowspan > number_of_rows_left)
                {
                    cells_extending_beyond_head[cell] = rowspan - number_of_rows_left - 1;
                }
            }
            number_of_rows_left--;
        }
    }



    /// <summary>
    /// cells spanning more than one row which finish in, or run past, the last row
    /// </summary>
    /// <returns></returns>
    internal ExtendedList<FOTableCell> GetRowspanCellsFinishingInLastRow()
    {
        // Only cells whose original rowspan is at least 2 are considered. The rowspan they have
        // now decides whether they reach the last row. For example, in four rows a cell in the
        // second row spanning 3 reaches index 3 and is included.
        ExtendedList<FOTableCell> ret = new ExtendedList<FOTableCell>();
        int last = m_rows.Count - 1;
        int current = 0;
        foreach (FOTableRow row in this)
        {
            foreach (FOTableCell cell in row)
            {
                if (cell.getOriginalRowspan() >= 2)
                {
                    bool add = false;
                    if (current == last)
                    {
                        add = true;
                    }
                    else if (current + cell.getRowspan() - 1 == last)
                    {
                        add = true;
                    }
                    else if (current + cell.getRowspan() - 1 > last)
                    {
                        add = true;
                    }
                    if (add)
                    {
                        ret.Add(cell);
                    }
                }
            }
            current++;
        }
        return ret;
    }


    /// <summary>
    /// cells which finish in, or run past, the last row
    /// </summary>
    /// <returns></returns>
    internal ExtendedList<FOTableCell> GetCellsFinishingInLastRow()
    {
        // Same test without the rowspan filter, so every cell in the last row is included, along
        // with any earlier cell whose span reaches or passes it.
        ExtendedList<FOTableCell> ret = new ExtendedList<FOTableCell>();
        int last = m_rows.Count - 1;
        int current = 0;
        foreach (FOTableRow row in this)
        {
            foreach (FOTableCell cell in row)
            {
                bool add = false;
                if (current == last)
                {
                    add = true;
                }
                else if (current + cell.getRowspan() - 1 == last)
                {
                    add = true;
                }
                else if (current + cell.getRowspan() - 1 > last)
                {
                    add = true;
                }
                if (add)
                {
                    ret.Add(cell);
                }
            }
            current++;
        }
        return ret;
    }
}
