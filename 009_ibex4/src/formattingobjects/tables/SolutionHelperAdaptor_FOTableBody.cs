/*
 * Adapts a table body to the generic splitting helper. The body's rows act as child elements, and
 * new heads are empty bodies that accept only rows. After a split, rowspans, row heights and
 * last-row cell sizes in the reduced body are repaired. Questions about fixed headers,
 * keep-together rowspans and row splitting are forwarded to the containing table, the rows or the
 * body.
 */
using ibex4.collections;
using ibex4.exceptions;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;


namespace ibex4.formattingobjects.tables
{
    internal class SolutionHelperAdaptor_FOTableBody : SolutionHelperAdaptor
    {
        FOTableBody m_body;

        public SolutionHelperAdaptor_FOTableBody(FOTableBody block)
            : base(block)
        {
            this.m_body = block;
        }

        /// <summary>
        /// Headers count as fixed exactly when the containing table is an FOTableWithFixedHeaders;
        /// without a containing table the base answer is used.
        /// </summary>
        public override bool getHeadersAreFixed()
        {
            FOTable table = m_body.getContainingTable();
            if (table != null)
            {
                return (table is FOTableWithFixedHeaders);
            }
            return base.getHeadersAreFixed();
        }

        override public bool empty()
        {
            return m_body.size() == 0;
        }

        override public int getChildElementsSize()
        {
            return m_body.size();
        }

        override public ObjectWithAttributes getChildElementAt(int index)
        {
            return m_body.getAt(index);
        }

        override public BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableBody(rc);
        }

        /// <summary>
        /// Anything other than a row added to a body is ignored without error.
        /// </summary>
        override public void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            if ((head is FOTableBody) == false || (child is FOTableRow) == false)
            {
                return;
            }

            ((FOTableBody)head).addRow((FOTableRow)child);
        }

        override public ObjectWithAttributes first()
        {
            if (m_body == null || m_body.empty())
                return null;
            return m_body.getFirstRow();
        }

        /// <summary>
        /// Repairs the reduced body in a set order: rowspans are examined first, the last row's
        /// rowspan cells are split only when that row was itself split, row heights are recomputed,
        /// and cells running through the last row are split. Then cells finishing in the last row
        /// get borders and sizes fixed, the height is recalculated and pending rowspans are
        /// cleared.
        /// </summary>
        public override void postSplitProcessing(FRenderingContext rc, AreaStack stack, FORegion region, BlockLevelNode InHead, bool didSplitLastRow, int current_column_number)
        {
            if ((InHead is FOTableBody) == false)
                return;

            FOTableBody in_reduced_body = (FOTableBody)InHead;
            if (in_reduced_body == null || in_reduced_body.size() == 0)
                return;

            ExtendedList<FOTableCell> straddling_start_cells = new ExtendedList<FOTableCell>();
            ExtendedMap<FOTableCell, int> ended_before_cells = new ExtendedMap<FOTableCell, int>();

            // Fills the two collections before any heights change; both are passed to the
            // cell-splitting calls below.
            in_reduced_body.FindDanglingRowspans2(ended_before_cells, straddling_start_cells);

            in_reduced_body.recalculateOwnBlockProgressionDimension(rc);

            if (didSplitLastRow)
            {
                m_body.splitRowspanCellsEndingInLastRow(rc, stack, region, in_reduced_body, straddling_start_cells, current_column_number);
            }

            if (in_reduced_body == null || in_reduced_body.size() == 0)
                return;
            in_reduced_body.PostSplitReCalcRowHeight(rc);

            if (ended_before_cells != null && ended_before_cells.empty() == false)
            {
                m_body.SplitCellsPassingThroughLastRow(rc, stack, region, ended_before_cells, in_reduced_body, didSplitLastRow, current_column_number);
            }

            // Index of the last row, needed by ResizeCellsFinishingInThisRow when it resizes the
            // cells that finish there.
            int last_row_index_zero_based = in_reduced_body.size() - 1;

            if (in_reduced_body.size() > 0)
            {
                FOTableRow row = in_reduced_body.getLastRow();

                ExtendedList<FOTableCell> cells_finishing_in_last_row = in_reduced_body.GetCellsFinishingInLastRow();

                row.ResizeCellCollapsedBordersFinishingInLastRow(rc, in_reduced_body, cells_finishing_in_last_row);

                ExtendedList<FOTableCell> rowspan_cells_finishing_in_last_row = in_reduced_body.GetRowspanCellsFinishingInLastRow();

                row.ResizeCellsFinishingInThisRow(rc, stack, in_reduced_body, last_row_index_zero_based, rowspan_cells_finishing_in_last_row);
            }

            // Final recalculation so the body's height includes the resized last-row cells.
            in_reduced_body.recalculateOwnBlockProgressionDimension(rc);

            in_reduced_body.resetRowspansAtEndOfTable();
        }

        public override FSolution getClassSpecificSolution()
        {
            return new TableBodySplittingSolution(m_body);
        }

        public override ObjectWithAttributes remove_first()
        {
            return m_body.remove_first();
        }

        /// <summary>
        /// A child that is not a row has no pending rowspan and reports 0.
        /// </summary>
        public override int getPendingRowspanForCellsWhichHaveKeepTogether(FRenderingContext rc, ObjectWithAttributes arow, int mps)
        {
            if ((arow is FOTableRow) == false)
                return 0;
            return ((FOTableRow)arow).getPendingRowspanForCellsWhichHaveKeepTogether(rc, mps);
        }

        public override bool shouldTryAndSplitRow(FRenderingContext rc, int acceptedBlocks, int blocksWithKeepWithNext, int availableExcludingHeader, GetAreaContext context)
        {
            return m_body.shouldTryAndSplitRow(rc, acceptedBlocks, blocksWithKeepWithNext, availableExcludingHeader, context);
        }
    }
}
