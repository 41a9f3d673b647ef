/*
 * Models a table cell as a block container that also records where it sits in the table grid:
 * first and last rows, starting column, column and row spans, and row-boundary flags. It also
 * keeps links to the cells below it (one slot per spanned column) and to the cells on its right,
 * which border layout reads. Column and row spans are read lazily from the spanning properties,
 * raised to at least 1 and cached. When a cell splits, InitialiseHead copies grid data from the
 * source into the new head but resets the expansion amounts. Vertical layout and splitting go
 * through SolutionHelper via SolutionHelperAdaptor_FOTableCell.
 */
using System;
using ibex4.collections;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.creators;
using ibex4.constants;

namespace ibex4.formattingobjects.tables
{
    /// <summary>
    /// Lets SolutionHelper create and fill the pieces of a split cell; each piece is a new
    /// FOTableCell holding block-level children.
    /// </summary>
    class SolutionHelperAdaptor_FOTableCell : SolutionHelperAdaptor_BlockWithBlockLevelChildren
    {
        FOTableCell m_cell;

        public SolutionHelperAdaptor_FOTableCell(FOTableCell cell)
            : base(cell)
        {
            m_cell = cell;
        }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableCell(rc);
        }

        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            if (!(head is FOTableCell))
                return;

            if (!(child is BlockLevelNode))
                return;

            ((FOTableCell)head).push_back((BlockLevelNode)child);
        }

        public override FSolution getClassSpecificSolution()
        {
            // Split decisions for a cell are made by TableCellSplittingSolution, which targets
            // this cell.
            return new TableCellSplittingSolution(m_cell);
        }
    }


    class FOTableCell : BlockWithBlockLevelChildren, ICloneable, AReferenceArea, IPDFWritable
    {
        /// <summary>
        /// Never assigned, so it holds the default 0; a Rowspan equal to it means the property has
        /// not been read yet.
        /// </summary>
        private static int ROWSPAN_UNDEFINED;

        /// <summary>
        /// Public and cached by getRowspan; a value set here directly wins over the property until
        /// it is reset to 0.
        /// </summary>
        public int Rowspan = ROWSPAN_UNDEFINED;

        /// <summary>
        /// One slot per spanned column, indexed by offset from the starting column; null until
        /// initialiseCellsBelow runs.
        /// </summary>
        private FOTableCell[] m_cells_below;
        /// <summary>
        /// Null until initialiseCellsBelow runs, after which setCellOnRight appends to it.
        /// </summary>
        private ExtendedList<FOTableCell> m_cells_on_right;
        public bool top_border_rendered_already;                        // Used for layout of table borders

        /// <summary>
        /// A count of rows, not a flag.
        /// </summary>
        public int left_border_rendered_already_across_n_rows;       // Used for layout of table borders

        private int m_row_number_of_last_row;                           // Zero-Based
        private int m_row_number_of_first_row;                          // Zero-based
        /// <summary>
        /// Zero means not yet read from the property; getColspan fills it in.
        /// </summary>
        private int m_colspan;                                          // one based - use get/set method to allow for inheritance
        public int m_columnNumberCellStartsIn;                          // zero based

        // These are true for an individual row
        private bool m_is_first_cell_in_row;
        private bool m_is_last_cell_in_row;
        private bool m_cell_ended_row;
        
        public FOTableCell(FRenderingContext rc)
            : base(rc)
        {
        }

        public override object Clone()
        {
            return (FOTableCell)base.Clone();
        }

        /// <summary>
        /// Copies the row flags, both spans, the starting column and both expansion amounts; row
        /// numbers and neighbour links are not copied. A null source leaves this cell unchanged.
        /// </summary>
        public void setFlagsColspanEtcFrom(FOTableCell other)
        {
            if (other == null)
                return;

            m_is_first_cell_in_row = other.m_is_first_cell_in_row;
            m_is_last_cell_in_row = other.m_is_last_cell_in_row;
            m_cell_ended_row = other.m_cell_ended_row;
            m_colspan = other.m_colspan;
            Rowspan = other.Rowspan;
            m_columnNumberCellStartsIn = other.m_columnNumberCellStartsIn;
            ExpansionOfCellForSpanningMultipleRows = other.ExpansionOfCellForSpanningMultipleRows;
            ExpansionOfSmallContentToRowHeight = other.ExpansionOfSmallContentToRowHeight;

        }

        public bool getIsLastCellInRow()
        {
            return m_is_last_cell_in_row;
        }

        public bool getIsFirstCellInRow()
        {
            return m_is_first_cell_in_row;
        }

        public bool getEndedRow()
        {
            return m_cell_ended_row;
        }

        public void setIsFirstCellInRow(bool value)
        {
            m_is_first_cell_in_row = value;
        }

        public void setIsLastCellInRow(bool value)
        {
            m_is_last_cell_in_row = value;
        }

        public void setCellEndedRow(bool value)
        {
            m_cell_ended_row = value;
        }


        /// <summary>
        /// Reads number-columns-spanned once and caches it. A property value of 0 or less gives 1,
        /// and a value of 3 gives 3. Because the cached value is then at least 1, later calls skip
        /// the read.
        /// </summary>
        public int getColspan()
        {
            if (m_colspan == 0)
            {
                m_colspan = get(Ids.NUMBER_COLUMNS_SPANNED).getShort(this);
                m_colspan = Math.Max(1, m_colspan);
            }

            return m_colspan;
        }

        /// <summary>
        /// Used when a split produces a new head from a source element.
        /// </summary>
        public override void InitialiseHead(ObjectWithAttributes source)
        {
            base.InitialiseHead(source);

            // Expansions cannot be cloned because they will be wrong at just about all other stages.
            ExpansionOfCellForSpanningMultipleRows = 0;
            ExpansionOfSmallContentToRowHeight = 0;

            if (source is FOTableCell)
            {
                FOTableCell t = (FOTableCell)source;
                this.setFlagsColspanEtcFrom(t);
                this.setBordersToCloneOf(t);
            }

            // setFlagsColspanEtcFrom has just copied the source's expansions, so this second reset
            // is what actually leaves them at zero.
            ExpansionOfCellForSpanningMultipleRows = 0;
            ExpansionOfSmallContentToRowHeight = 0;
        }

        /// <summary>
        /// Same lazy pattern as getColspan: reads number-rows-spanned while Rowspan is 0, raises it
        /// to at least 1 and caches it.
        /// </summary>
        public int getRowspan()
        {
            if (Rowspan == ROWSPAN_UNDEFINED)
            {
                Rowspan = get(Ids.NUMBER_ROWS_SPANNED).getShort(this);
                Rowspan = Math.Max(1, Rowspan);
            }

            return Rowspan;
        }

        /// <summary>
        /// Always re-reads the property, ignoring any cached or copied Rowspan, so it gives the
        /// span as written even after Rowspan has changed.
        /// </summary>
        public int getOriginalRowspan()
        {
            int n = get(Ids.NUMBER_ROWS_SPANNED).getShort(this);
            return Math.Max(1, n);
        }

        public int getColumnNumberLowestZeroBased()
        {
            return m_columnNumberCellStartsIn;
        }

        public void setColumnNumberZeroBased(int colno)
        {
            m_columnNumberCellStartsIn = colno;
        }

        /// <summary>
        /// Takes the base block-progression result and then adds both expansion amounts to the
        /// allocation and content dimensions. For example, with a base content of 20, a spanning
        /// expansion of 5 and a small-content expansion of 3, the content becomes 28. An explicit
        /// block-progression-dimension is applied afterwards.
        /// </summary>
        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            bool use_extra = true;

            getParent();

            if (use_extra)
            {
                base.recalcOwnBPDAfterLockCheck(rc);

                allocation_block_progression_dimension += ExpansionOfCellForSpanningMultipleRows;
                content_block_progression_dimension += ExpansionOfCellForSpanningMultipleRows;

                allocation_block_progression_dimension += ExpansionOfSmallContentToRowHeight;
                content_block_progression_dimension += ExpansionOfSmallContentToRowHeight;
            }

            setBlockProgressionDimensionIfSpecified(false);
        }

        public override string getDescriptionForErrorMessages()
        {
            return "table-cell";
        }

        /// <summary>
        /// Inclusive last column: a cell starting in column 2 with colspan 3 ends in column 4.
        /// </summary>
        public int getColumnNumberHighestZeroBased()
        {
            return m_columnNumberCellStartsIn + getColspan() - 1;
        }

        public override IPDFWriter getWriter()
        {
            return new TableCellWriter();
        }

        public override void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
        {
            SolutionHelperAdaptor a = new SolutionHelperAdaptor_FOTableCell(this);
            SolutionHelper h = new SolutionHelper();
            h.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, a, current_column_number);
        }

        /// <summary>
        /// Splitting uses the same adaptor and helper pattern as partial-solution creation.
        /// </summary>
        public override BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<Object> regionUnpositionedBlocks, int current_column_number)
        {
            SolutionHelperAdaptor a = new SolutionHelperAdaptor_FOTableCell(this);
            SolutionHelper h = new SolutionHelper();
            return h.splitForVerticalLayout(rc, stack, region, best, a, regionUnpositionedBlocks, current_column_number);
        }

        /// <summary>
        /// Returns the first child, or null when the children list has not been created.
        /// </summary>
        public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            if (m_children == null)
                return null;

            return m_children.first();
        }

        public void setRowNumberOfLastRow(int value)
        {
            m_row_number_of_last_row = value;
        }

        public int getRowNumberOfLastRow()
        {
            return m_row_number_of_last_row;
        }

        public void setRowNumberOfFirstRow(int value)
        {
            m_row_number_of_first_row = value;
        }

        public int getRowNumberOfFirstRow()
        {
            return m_row_number_of_first_row;
        }

        /// <summary>
        /// Returns an empty wrapper when the cell has no borders. Otherwise it calls CreateBorders
        /// once for each spanned column, each time passing the cell's full column range and the
        /// current column. A cell starting in column 1 with colspan 2 makes calls for columns 1 and
        /// 2.
        /// </summary>
        public override FSegmentListWrapper GetBordersOnly(FRenderingContext rc, AreaStack stack)
        {
            FSegmentListWrapper segment_list_holder = new FSegmentListWrapper(rc);
            if (getHasAnyBorders())
            {
                BorderCreator creator = BorderCreatorFactory.Create(rc, this, segment_list_holder);

                int col_left = getColumnNumberLowestZeroBased();

                for (int column_number = col_left; column_number <= getColumnNumberHighestZeroBased(); column_number++)
                {
                    creator.CreateBorders(rc, stack, this, col_left, getColumnNumberHighestZeroBased(), column_number);
                }
            }

            return segment_list_holder;
        }

        public override void getBackgroundOnly(FRenderingContext rc, TransformationStack tstack, FSegmentListWrapper segment_list_holder, ExtendedList<object> background_image_list)
        {
            BackgroundCreator creator = new BackgroundCreator(rc, this, segment_list_holder, background_image_list);

            // Range is relative to the cell, so colspan 3 gives columns 0 to 2.
            int maxcol = getColspan() - 1;

            // Column number here doesn't matter for a table cell - only for columns
            creator.createBackground(rc, tstack, this, 0, maxcol);
        }

        protected override bool getApplyTableHeightAlgorithms()
        {
            return true;
        }

        public override bool getHeightPropertyAppliesToThisElement()
        {
            return true;
        }

        /// <summary>
        /// Must run before setCellBelow or setCellOnRight; until then both do nothing. Calling it
        /// again discards existing links.
        /// </summary>
        public void initialiseCellsBelow()
        {
            int n = getColspan();

            m_cells_below = new FOTableCell[n];
            m_cells_on_right = new ExtendedList<FOTableCell>();
        }

        /// <summary>
        /// An offset below 0 or at or beyond colspan is ignored without error.
        /// </summary>
        public void setCellBelow(int column_offset, FOTableCell cell)
        {
            if ((column_offset >= 0) && m_cells_below != null && m_cells_below.Length > column_offset)
                m_cells_below[column_offset] = cell;
        }

        public void setCellOnRight(FOTableCell cell)
        {
            if (m_cells_on_right != null)
            {
                m_cells_on_right.push_back(cell);
            }
        }

        /// <summary>
        /// Returns null for an offset out of range or before initialiseCellsBelow.
        /// </summary>
        public FOTableCell getCellBelowFromOffset(int column_offset)
        {
            if ((column_offset >= 0) && m_cells_below != null && m_cells_below.Length > column_offset)
                return m_cells_below[column_offset];

            return null;
        }

        /// <summary>
        /// Returns null if initialiseCellsBelow has not run.
        /// </summary>
        public ExtendedList<FOTableCell> getCellsRight()
        {
            return m_cells_on_right;
        }
    }
}
