/*
 * Models a table whose content is an ordered list of table bodies plus table-column children.
 * Header and footer are optional and come from subclasses, because the virtual getters here return
 * null. Before indents are computed, column numbers are fixed from the table-column elements. The
 * highest column number then sets how many widths the column-width calculator produces, and those
 * widths can widen the table's inline allocation. Height is built from borders or padding, the
 * header and footer that apply to the current fragment, and each body's height, and
 * repositionHeaderBodiesAndFooter stacks them in that order. After layout, single-character
 * text-align values line up cell text on that character within each column.
 */
using System.Text;
using ibex4.constants;
using ibex4.collections;
using ibex4.destinations.pdf.writers;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects.tables
{
    /// <summary>
    /// Concrete subclasses supply their own copies through createObjectOfSameClass and override the
    /// header and footer hooks; this base class holds the bodies, columns, width cache and fragment
    /// rules shared by all of them.
    /// </summary>
    internal abstract class FOTable : BlockLevelNode, SupportsPartialSolutions, IPDFWritable, ibex4.interfaces.IVisitable
    {
        /// <summary>
        /// Highest one-based column number seen so far, used as the column count for the width
        /// calculation; in this class it changes only through Math.Max updates or by copying from
        /// another table in InitialiseHead.
        /// </summary>
        private int _highest_column_number_discovered;
        /// <summary>
        /// Taken from the static seed at construction; InitialiseHead copies it, so a fragment made
        /// from an existing table reports that table's id.
        /// </summary>
        private int _table_id;
        /// <summary>
        /// Lazy cache of table-omit-header-at-break: while it reads not_yet_evaluated the property
        /// is looked up, after which the stored answer is reused.
        /// </summary>
        private TriState _omitHeaderOnBreak;
        private TriState _omitFooterOnBreak;
        /// <summary>
        /// The allocation_ipd that was in force when column widths were last calculated; a value of
        /// 0 or a different current width makes calculateColumnWidthsIfRequired recalculate.
        /// </summary>
        protected int _column_widths_calculation_table_width;
        /// <summary>
        /// Flag kept per table so callers can tell whether a column-width warning has already been
        /// issued for it.
        /// </summary>
        private bool _haveWarnedAboutColumnWidths;
        /// <summary>
        /// One width in mps per column, filled by calcColumnWidths; Clone gives the copy its own
        /// array, whereas InitialiseHead shares the same array with the source table.
        /// </summary>
        protected int[] m_column_widths_mps;
        /// <summary>
        /// Sum of m_column_widths_mps, compared with allocation_ipd to decide whether the table has
        /// to grow.
        /// </summary>
        private int m_total_column_widths;

        /// <summary>
        /// Subclasses return a new table of their own concrete type built on the given rendering
        /// context.
        /// </summary>
        public abstract FOTable createObjectOfSameClass(FRenderingContext rc);

        /// <summary>
        /// Bodies in document order; header and footer are not stored here but reached through the
        /// virtual getters.
        /// </summary>
        protected ExtendedList<FOTableBody> m_bodies = new ExtendedList<FOTableBody>();
        /// <summary>
        /// Held as plain objects; every read casts the entry to FOTableColumn, so only columns may
        /// be added.
        /// </summary>
        private ExtendedList<object> _columns = new ExtendedList<object>();

        public FOTable(FRenderingContext rc)
            : base(rc)
        {
            // The shared seed is reset to 0 once it comes within 100 of Int32.MaxValue, so the
            // post-increment below cannot overflow.
            if (_table_id_seed > Int32.MaxValue - 100)
                _table_id_seed = 0;
            _table_id = _table_id_seed++;
        }

        /// <summary>
        /// Gives the copy its own width array and its own cloned columns, each re-parented to the
        /// copy by addColumn; the body list is cloned as a list and every element in it is then
        /// re-parented to the copy.
        /// </summary>
        public override Object Clone()
        {
            FOTable f = (FOTable)base.Clone();

            if (m_column_widths_mps != null)
            {
                f.m_column_widths_mps = (int[])this.m_column_widths_mps.Clone();
            }

            // A new list is assigned so the cloned columns added below go only into the copy's
            // list and the source table's column list is left as it was.
            f._columns = new ExtendedList<object>();

            foreach (Object o in this._columns)
            {
                FOTableColumn fotc = (FOTableColumn)((FOTableColumn)o).Clone();
                f.addColumn(fotc);
            }

            if (this.m_bodies != null)
            {
                f.m_bodies = (ExtendedList<FOTableBody>)m_bodies.Clone();
                FormattingHelper.setParentOfAllChildrenInCollection(f, f.m_bodies);
            }

            return f;
        }

        /// <summary>
        /// A fragment shows the header when the table was never split or this is the leading part;
        /// later fragments show it unless table-omit-header-at-break is "true". For example, the
        /// middle fragment of a table split over three pages with the property set to "true" gets
        /// no header.
        /// </summary>
        public bool getDoesHeaderApplyToThisFragment()
        {
            if (getHasBeenSplit() == false || getIsLeadingPart() == true)
                return true;
            return getOmitHeaderOnBreak() == false;
        }
        /// <summary>
        /// Mirrors the header rule: the trailing fragment or an unsplit table keeps the footer, and
        /// other fragments keep it unless table-omit-footer-at-break is "true".
        /// </summary>
        public bool getDoesFooterApplyToThisFragment()
        {
            if (getHasBeenSplit() == false || getIsTrailingPart() == true)
                return true;
            return getOmitFooterOnBreak() == false;
        }

        /// <summary>
        /// A null column is ignored; otherwise the column is parented to this table before being
        /// appended, so the order of additions becomes the column order used for numbering.
        /// </summary>
        public void addColumn(FOTableColumn col)
        {
            if (col != null)
            {
                col.setParent(this);
                _columns.push_back(col);
            }
        }
        /// <summary>
        /// The highest column number is taken from the table-column children while the body list is
        /// still empty, so it reflects the columns added before the first body; null bodies are
        /// skipped after that check.
        /// </summary>
        public void addBody(FOTableBody body)
        {
            if (m_bodies == null || m_bodies.empty())
            {
                updateHighestColumnNumberDiscoveredFromTableColumnElements();
            }

            if (body != null)
            {
                m_bodies.push_back(body);
                body.setParent(this);
            }
        }
        public int[] getColWidths()
        {
            return m_column_widths_mps;
        }

        /// <summary>
        /// The factory picks a calculator for this table, which returns one width per column for
        /// numColumns columns measured against referenceWidth; the widths are then totalled so
        /// callers can compare the sum with the table's width.
        /// </summary>
        private void calcColumnWidths(FRenderingContext rc, int referenceWidth)
        {
            IColumnWidthCalculator cwc = ColumnWidthCalculatorFactory.make(rc, this);
            int numColumns = getHighestColumnNumberDiscovered();
            m_column_widths_mps = cwc.calcColumnWidthsImpl(rc, this, referenceWidth, numColumns);
            m_total_column_widths = 0;

            for (int i = 0; i < m_column_widths_mps.Length; i++)
            {
                m_total_column_widths += m_column_widths_mps[i];
            }
        }

        /// <summary>
        /// Fixes column numbers first, then, when the border model is collapse, calls
        /// setBordersWidthsToZero on the table itself.
        /// </summary>
        public override void PreProcessBeforeCalculatingIndents(FRenderingContext rc)
        {
            if (_columns != null) // there may not be any table-column elements
            {
                assignColumnNumbers();
            }

            if (SeparationHelper.getIsCollapse(this))
            {
                setBordersWidthsToZero();
            }
        }

        // Column numbering as specified follows this algorithm
        //  *If there is at least one fo:table-column child then:
        // - For each fo:table-column here, level specified by columns, assign the next value for its column number, starting at 1, unless the column-number property is specified.
        // - If column-number is specified, assign that column-number for that formatting object.
        private void assignColumnNumbers()
        {
            if (_columns == null)
                return;

            // The counter follows the last assigned number rather than the column count, so an
            // explicit column-number moves it. Example: three columns with no number,
            // column-number 5, no number get 1, 5 and 6, stored zero-based as 0, 4 and 5.
            int next_column_number_one_indexed = 1;

            Iterator it = _columns.iterator();

            while (it.hasNext())
            {
                FOTableColumn col = (FOTableColumn)it.next();

                int the_column_number_one_indexed = next_column_number_one_indexed;
                if (col.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER))
                {
                    the_column_number_one_indexed = col.get(Ids.COLUMN_NUMBER).getInteger(col);
                    // A column-number below 1 is logged as a warning and replaced with 1, so the
                    // stored zero-based number is never negative.
                    if (the_column_number_one_indexed < 1)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append("table-column").Append(" element has invalid ")
                            .Append(Ids.names[Ids.COLUMN_NUMBER]).Append(" attribute '")
                            .Append(the_column_number_one_indexed).Append("'");
                        Logger.getLogger().warning(builder.ToString());
                        the_column_number_one_indexed = 1;
                    }
                }
                else
                {
                    if (the_column_number_one_indexed < 1)
                        the_column_number_one_indexed = 1;
                }

                int the_column_number_zero_indexed = the_column_number_one_indexed - 1;
                col.setCorrectColumnNumberZeroBased(the_column_number_zero_indexed);

                // The next column without an explicit number continues from this column, not from
                // the position in the list.
                next_column_number_one_indexed = the_column_number_one_indexed + 1;
            }
        }

        public ExtendedList<Object> getColumns()
        {
            return _columns;
        }

        /// <summary>
        /// Walks the columns in the same way as assignColumnNumbers but also runs calcTraits on
        /// each column, and uses the column-number value as given to raise
        /// _highest_column_number_discovered. Example: three columns where the second has
        /// column-number 7 give 1, 7 and 8, so the highest becomes 8.
        /// </summary>
        private void updateHighestColumnNumberDiscoveredFromTableColumnElements()
        {
            if (ExtendedList<object>.empty(_columns) == false)
            {

                int previous_column_number_one_indexed = 0;

                Iterator it = _columns.iterator();

                while (it.hasNext())
                {
                    FOTableColumn col = (FOTableColumn)it.next();
                    col.calcTraits();
                    int col_num_one_indexed = previous_column_number_one_indexed + 1;

                    if (col.GetHasPropertyNotInherited(Ids.COLUMN_NUMBER))
                    {
                        col_num_one_indexed = col.get(Ids.COLUMN_NUMBER).getInteger(col);
                    }

                    _highest_column_number_discovered = Math.Max(_highest_column_number_discovered, col_num_one_indexed);

                    previous_column_number_one_indexed = col_num_one_indexed;
                }
            }
        }

        public bool getHaveWarnedAboutColumnWidths()
        {
            return this._haveWarnedAboutColumnWidths;
        }
        public void setHaveWarnedAboutColumnWidths(bool b)
        {
            this._haveWarnedAboutColumnWidths = b;
        }

        /// <summary>
        /// Sets the row width of the header, then every body in order, then the footer, to the
        /// width of their cells, using the region taken from the area stack.
        /// </summary>
        protected void resetRowWidths(FRenderingContext rc, AreaStack stack)
        {
            ibex4.regions.FORegion region = stack.getRegion();

            FOTableHeader header = getHeader();
            if (header != null)
            {
                header.setRowWidthToWidthOfCells(rc, region, stack, this);
            }

            foreach (FOTableBody body in this.m_bodies)
            {
                body.setRowWidthToWidthOfCells(rc, region, stack, this);
            }

            FOTableFooter footer = getFooter();
            if (footer != null)
            {
                footer.setRowWidthToWidthOfCells(rc, region, stack, this);
            }
        }

        public override string getDescriptionForErrorMessages()
        {
            return "table";
        }

        /// <summary>
        /// Only bodies are offered as children when splitting down the page; header and footer take
        /// part through getSizeOfHeader and getSizeOfTrailer instead.
        /// </summary>
        protected override System.Collections.IEnumerable getChildrenDownPageForSplitting()
        {
            return m_bodies;
        }

        /// <summary>
        /// Uses the prevailing height, which is 0 when this fragment omits the header or there is
        /// none.
        /// </summary>
        protected override int getSizeOfHeader()
        {
            return getPrevailingHeaderHeight();
        }
        protected override int getSizeOfTrailer()
        {
            return getPrevailingFooterHeight();
        }

        /// <summary>
        /// All extra height needed to reach a specified table height goes into the last row of the
        /// last body; with no bodies nothing is expanded.
        /// </summary>
        public void expandLastRowToMeetTableHeight(FRenderingContext rc, int expansion)
        {
            if (m_bodies != null && m_bodies.size() > 0)
            {
                FOTableBody body = m_bodies.last();

                body.expandLastRowToMeetTableHeight(rc, expansion);
            }
        }

        /// <summary>
        /// The property is read once and the answer is cached; only the specified value "true"
        /// gives true, and any other value gives false.
        /// </summary>
        public bool getOmitHeaderOnBreak()
        {
            if (_omitHeaderOnBreak == TriState.not_yet_evaluated)
            {
                if (get(Ids.TABLE_OMIT_HEADER_AT_BREAK).getSpecifiedEquals("true"))
                {
                    _omitHeaderOnBreak = TriState.tru;
                }
                else
                {
                    _omitHeaderOnBreak = TriState.flse;
                }
            }

            return _omitHeaderOnBreak == TriState.tru;
        }

        /// <summary>
        /// Same lazy evaluation as getOmitHeaderOnBreak, applied to table-omit-footer-at-break.
        /// </summary>
        public bool getOmitFooterOnBreak()
        {
            if (_omitFooterOnBreak == TriState.not_yet_evaluated)
            {
                if (get(Ids.TABLE_OMIT_FOOTER_AT_BREAK).getSpecifiedEquals("true"))
                {
                    _omitFooterOnBreak = TriState.tru;
                }
                else
                {
                    _omitFooterOnBreak = TriState.flse;
                }
            }

            return _omitFooterOnBreak == TriState.tru;
        }

        /// <summary>
        /// Adds up body.size() over all bodies; 0 when there are no bodies.
        /// </summary>
        public int getRowCountInAllBodies()
        {
            int count = 0;

            if (m_bodies != null && m_bodies.size() > 0)
            {
                foreach (FOTableBody body in m_bodies)
                {
                    count += body.size();
                }
            }

            return count;
        }

        /// <summary>
        /// Null when empty() reports that every body is empty; otherwise returns the last body's
        /// getLastRow result.
        /// </summary>
        public FOTableRow getLastRowInLastBody()
        {
            if (empty() == false)
            {
                FOTableBody body = m_bodies.last();
                if (body != null)
                {
                    return body.getLastRow();
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the first body, so an empty first body gives null even when a later body
        /// has rows; getFirstRowInAnyBody scans past it.
        /// </summary>
        public FOTableRow getFirstRowInFirstBody()
        {
            if (empty() == false)
            {
                FOTableBody body = m_bodies.first();
                if (body != null && body.empty() == false)
                {
                    return body.getFirstRow();
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first row of the first non-empty body in document order, or null when none
        /// has rows.
        /// </summary>
        public FOTableRow getFirstRowInAnyBody()
        {
            if (empty() == false)
            {
                foreach (FOTableBody body in m_bodies)
                {
                    if (body != null && body.empty() == false)
                    {
                        return body.getFirstRow();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A new TableWriter is created on each call.
        /// </summary>
        public IPDFWriter getWriter()
        {
            return new ibex4.destinations.pdf.writers.TableWriter();
        }

        /// <summary>
        /// Order of visits: the table itself, then footer before header (both skipped for
        /// break-finding visitors), then the bodies. Each later stage is skipped once the visitor
        /// reports finished, and push and pop bracket the whole walk so the table encloses
        /// everything visited inside it.
        /// </summary>
        public override void accept(IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);

            if (visitor.getIsaBreakFindingVisitor() == false && visitor.getFinished() == false)
            {
                FOTableHeader header = this.getHeader();
                FOTableFooter footer = this.getFooter();

                if (footer != null)
                {
                    footer.accept(visitor);
                }

                if (header != null)
                {
                    header.accept(visitor);
                }
            }

            if (visitor.getFinished() == false)
            {
                if (m_bodies != null && m_bodies.empty() == false)
                {
                    m_bodies.accept(visitor);
                }
            }

            visitor.pop();
        }

        /// <summary>
        /// Does nothing unless both table and header are given and the table's border model is
        /// collapse; unlike collapseFooterBorders it does not run calcTraits first.
        /// </summary>
        public void collapseHeaderBorders(FOTable table, FOTableHeaderOrFooter header)
        {
            if (header == null || table == null)
                return;

            if (SeparationHelper.getIsCollapse(table) == false)
                return;

            header.collapseBorders(table);
        }

        /// <summary>
        /// Same guards as collapseHeaderBorders, but computes the footer's traits before collapsing
        /// its borders against the table.
        /// </summary>
        public void collapseFooterBorders(FOTable table, FOTableHeaderOrFooter footer)
        {
            if (footer == null || table == null)
                return;

            if (SeparationHelper.getIsCollapse(table) == false)
                return;

            footer.calcTraits();
            footer.collapseBorders(table);
        }

        /// <summary>
        /// Header height that counts for this fragment: 0 when the fragment omits the header or
        /// none exists, otherwise the header's allocated block-progression size.
        /// </summary>
        public int getPrevailingHeaderHeight()
        {
            if (getDoesHeaderApplyToThisFragment() == false)
                return 0;

            FOTableHeader header = getHeader();
            if (header == null)
                return 0;

            return header.allocation_block_progression_dimension;
        }
        /// <summary>
        /// Footer counterpart of getPrevailingHeaderHeight, with 0 for an omitted or absent footer.
        /// </summary>
        public int getPrevailingFooterHeight()
        {
            if (getDoesFooterApplyToThisFragment() == false)
                return 0;

            FOTableFooter footer = getFooter();
            if (footer == null)
                return 0;

            return footer.allocation_block_progression_dimension;
        }

        /// <summary>
        /// Rebuilds the table's own height from scratch. Separate borders contribute borders plus
        /// padding and collapsed borders only padding; then the header (if shown), each body and
        /// the footer (if shown) are added. Example: padding 2000, header 10000, bodies 30000 and
        /// 20000, footer omitted gives 62000 before setBlockProgressionDimensionIfSpecified is
        /// called.
        /// </summary>
        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {

            if (SeparationHelper.getIsSeparate(this))
            {
                this.allocation_block_progression_dimension = this.getBordersAndPaddingBlockProgressionDimension();
            }
            else
            {
                this.allocation_block_progression_dimension = amountOfBlockPDPadding();
            }

            if (getDoesHeaderApplyToThisFragment())
            {
                this.allocation_block_progression_dimension += getPrevailingHeaderHeight();
            }

            foreach (FOTableBody body in m_bodies)
            {
                this.allocation_block_progression_dimension += body.allocation_block_progression_dimension;
            }

            if (getDoesFooterApplyToThisFragment())
            {
                this.allocation_block_progression_dimension += getPrevailingFooterHeight();
            }

            this.setBlockProgressionDimensionIfSpecified(false);
        }

        public int getTableId()
        {
            return _table_id;
        }

        /// <summary>
        /// Applies relative positioning to the table, then runs post-layout expansion and alignment
        /// on header, each body and footer, top to bottom.
        /// </summary>
        override public void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
        {
            this.applyAnyRelativePositioning();

            FOTableHeader header = this.getHeader();
            if (header != null)
            {
                header.PerformPostLayoutExpansionAndAlignment(rc);
            }

            foreach (FOTableBody body in m_bodies)
            {
                body.PerformPostLayoutExpansionAndAlignment(rc);
            }

            FOTableFooter footer = this.getFooter();
            if (footer != null)
            {
                footer.PerformPostLayoutExpansionAndAlignment(rc);
            }
        }

        public int getHighestColumnNumberDiscovered()
        {
            return this._highest_column_number_discovered;
        }
        /// <summary>
        /// Never lowers the value: passing a smaller number leaves it unchanged.
        /// </summary>
        public void updateHighestColumnNumberDiscovered(int new_value)
        {
            _highest_column_number_discovered = Math.Max(_highest_column_number_discovered, new_value);
        }

        /// <summary>
        /// The base table reports headers and footers as not dynamic; subclasses may override this.
        /// </summary>
        public virtual bool getHeadersAndFootersAreDynamic()
        {
            return false;
        }

        /// <summary>
        /// No header in the base class; subclasses that own one override this and the related
        /// header and footer hooks below.
        /// </summary>
        public virtual FOTableHeader getHeader()
        {
            return null;
        }
        protected virtual FOTableHeader getHeaderWhichAppliesToThisRowImpl(FOTableRow row)
        {
            return null;
        }
        /// <summary>
        /// Null for fragments that omit the header; otherwise the subclass decides which header
        /// belongs to the given row.
        /// </summary>
        public FOTableHeader getHeaderWhichAppliesToThisRow(FOTableRow row)
        {
            if (getDoesHeaderApplyToThisFragment() == false)
                return null;
            return getHeaderWhichAppliesToThisRowImpl(row);
        }

        protected virtual FOTableFooter getFooterWhichAppliesToThisRowImpl(FOTableRow row)
        {
            return null;
        }
        /// <summary>
        /// Null for fragments that omit the footer; otherwise defers to the subclass's per-row
        /// choice.
        /// </summary>
        public virtual FOTableFooter getFooterWhichAppliesToThisRow(FOTableRow row)
        {
            if (getDoesFooterApplyToThisFragment() == false)
                return null;
            return getFooterWhichAppliesToThisRowImpl(row);
        }
        public virtual FOTableFooter getFooter()
        {
            return null;
        }
        /// <summary>
        /// No-op in the base class.
        /// </summary>
        public virtual void PositionHeader(FRenderingContext rc, AreaStack stack,
            int current_column_number_zerobased)
        {
        }
        public virtual void PositionFooter(FRenderingContext rc, AreaStack stack,
            int current_column_number_zerobased)
        {
        }

        /// <summary>
        /// Compares by reference against the first body; false when there are no bodies.
        /// </summary>
        public bool getIsFirstBody(FOTableBody body)
        {
            if (m_bodies == null || m_bodies.empty())
                return false;

            if (m_bodies.first() == body)
                return true;

            return false;
        }
        /// <summary>
        /// Compares by reference against the last body; false when there are no bodies.
        /// </summary>
        public bool getIsLastBody(FOTableBody body)
        {
            if (m_bodies == null || m_bodies.empty())
                return false;

            if (m_bodies.last() == body)
                return true;

            return false;
        }

        public virtual FOTableHeader getHeaderForBorderCollapse()
        {
            return null;
        }
        public virtual FOTableFooter getFooterForBorderCollapse()
        {
            return null;
        }

        /// <summary>
        /// Places a header or footer at the running block offset, lays out its children with no
        /// height limit (Int32.MaxValue), then advances cumulative_block_progression_dimension by
        /// its height so the next part starts below it; a null part does nothing.
        /// </summary>
        protected void position(FRenderingContext rc, AreaStack stack, FOTableHeaderOrFooter part, int current_column_number_zerobased)
        {
            if (part != null)
            {
                part.calcTraits();

                LayoutManager.PositionChildBlock(rc, stack, part, cumulative_block_progression_dimension, current_column_number_zerobased);
                part.positionChildBlocks(rc, stack, Int32.MaxValue, false, new Spacing(false), current_column_number_zerobased);
                cumulative_block_progression_dimension += part.allocation_block_progression_dimension;
            }
        }

        /// <summary>
        /// Widths are recomputed when none are recorded (0) or allocation_ipd has changed since the
        /// last run; they are measured against content_ipd but cached against allocation_ipd. If
        /// the columns total more than allocation_ipd, the table is widened to that total plus
        /// inline borders and padding. Example: allocation 400000, columns 450000, borders and
        /// padding 4000 give a new allocation of 454000.
        /// </summary>
        protected void calculateColumnWidthsIfRequired(FRenderingContext rc)
        {
            if (_column_widths_calculation_table_width == 0
            || _column_widths_calculation_table_width != allocation_ipd)
            {
                recalculateHighestColumnNumberDiscovered();
                calcColumnWidths(m_rc, content_ipd);
                _column_widths_calculation_table_width = allocation_ipd;
            }

            if (m_total_column_widths > allocation_ipd)
            {
                allocation_ipd = m_total_column_widths + getBorderAndPaddingInline(); // expand the table, not the last column
            }
        }

        /// <summary>
        /// Stacks the parts with no gaps: header at offset 0, each body at the running total,
        /// footer after the last body, leaving the total as the content height. Example: header
        /// 10000, bodies 30000 and 20000 put the body tops at 10000 and 40000 and the footer top at
        /// 60000; an omitted header starts the bodies at 0.
        /// </summary>
        public void repositionHeaderBodiesAndFooter()
        {
            if (empty())
                return;

            cumulative_block_progression_dimension = 0;
            cumulative_block_progression_dimension = 0;

            if (getDoesHeaderApplyToThisFragment())
            {
                FOTableHeader header = getHeader();
                if (header != null)
                {
                    header.allocation_offset_top_edge = 0;
                    cumulative_block_progression_dimension += header.allocation_block_progression_dimension;
                }
            }

            foreach (FOTableBody body in m_bodies)
            {
                body.allocation_offset_top_edge = cumulative_block_progression_dimension;
                cumulative_block_progression_dimension += body.allocation_block_progression_dimension;
            }

            if (getDoesFooterApplyToThisFragment())
            {
                FOTableFooter footer = getFooter();
                if (footer != null)
                {
                    footer.allocation_offset_top_edge = cumulative_block_progression_dimension;
                    cumulative_block_progression_dimension += footer.allocation_block_progression_dimension;
                }
            }
        }

        /// <summary>
        /// Returns at once when widths are specified. Otherwise the loop makes one pass: it stops
        /// at a non-FOTableBody and breaks after the first body, whose figures, with the table's
        /// inline borders and padding added to the longest word, are merged into the result by
        /// Math.Max.
        /// </summary>
        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            AutoData d = new AutoData();

            if (checkForSpecifiedWidths(d)) return d;

            foreach (BlockOrInlineLevelNode b in this.m_bodies)
            {
                if ((b is FOTableBody) == false) break;

                AutoData bodyData = b.getCalculateAutoDataImpl(rc, depth);
                int borderPadding = getBorderAndPaddingInline(); // not just plus padding
                bodyData.longest_word_mps += borderPadding;

                if (bodyData == null) break;
                d.all_words_mps = Math.Max(d.all_words_mps, bodyData.all_words_mps);
                d.longest_word_mps = Math.Max(d.longest_word_mps, bodyData.longest_word_mps);
                d.maximum_width_specified = Math.Max(d.maximum_width_specified, bodyData.maximum_width_specified);
                d.minimum_width_specified = Math.Max(d.minimum_width_specified, bodyData.minimum_width_specified);
                break;
            }

            return d;
        }

        /// <summary>
        /// Delegates to the last body; nothing happens when there are no bodies.
        /// </summary>
        public void resetRowspansAtEndOfTable()
        {
            FOTableBody lastbody = last();
            if (lastbody != null)
            {
                lastbody.resetRowspansAtEndOfTable();
            }
        }

        /// <summary>
        /// Total of the columns' explicit widths, filled as a side effect of
        /// getCanCalculateOwnWidthFromColumns and read by getOwnWidthFromColumns, so that call has
        /// to come first.
        /// </summary>
        private int _own_width_from_columns = 0;
        /// <summary>
        /// True only when there are columns, each has a non-empty column-width that does not start
        /// with "proportional", and the number of column elements equals the highest column number.
        /// Example: three columns numbered 1 to 3, each 50pt, give true with their sum stored; one
        /// proportional-column-width(1) gives false.
        /// </summary>
        public override bool getCanCalculateOwnWidthFromColumns()
        {
            _own_width_from_columns = 0;

            if (ExtendedList<Object>.empty(_columns))
            {
                return false;
            }

            Iterator it = _columns.iterator();
            while (it.hasNext())
            {
                FOTableColumn col = (FOTableColumn)it.next();

                if (col.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH) == false)
                {
                    return false;
                }

                string width = col.get(Ids.COLUMN_WIDTH).getSpecifiedWithUnits();
                if (StringHelper.empty(width))
                {
                    return false;
                }

                if (width.StartsWith("proportional"))
                {
                    return false;
                }

                _own_width_from_columns += col.get(Ids.COLUMN_WIDTH).getMps(this);
            }

            if (ExtendedList<Object>.size(_columns) != getHighestColumnNumberDiscovered())
            {
                return false;
            }

            return true;
        }
        public override int getOwnWidthFromColumns()
        {
            return _own_width_from_columns;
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
        /// Reads border-collapse as a string and compares it with "collapse"; any other value gives
        /// false.
        /// </summary>
        public bool getBordersAreCollapsed()
        {
            string str = get(Ids.BORDER_COLLAPSE).getString(this);
            return "collapse".Equals(str);
        }

        /// <summary>
        /// Collects cells whose text-align, or failing that text-align-last, is exactly one
        /// character, grouped by getColumnNumberHighestZeroBased; then, within each column,
        /// regroups them by that character and aligns each group.
        /// </summary>
        public void applyStringColumnAligns()
        {
            if (this.empty())
                return;

            ExtendedMap<int, ExtendedList<FOTableCell>> cell_numbers_by_align_char = new ExtendedMap<int, ExtendedList<FOTableCell>>();

            // find cells that need aligning on a string
            foreach (FOTableBody body in this.m_bodies)
            {
                foreach (FOTableRow row in body.getRows())
                {
                    foreach (FOTableCell cell in row.getCells())
                    {
                        // Starts empty so cells without a single-character value fail the length
                        // check below and are skipped.
                        String align_value_text = "";

                        string align_char = cell.get(Ids.TEXT_ALIGN).getSpecifiedWithUnits();
                        string align_char1 = cell.get(Ids.TEXT_ALIGN_LAST).getSpecifiedWithUnits();

                        if (align_char != null && align_char.Length == 1)
                            align_value_text = align_char;
                        else if (align_char1 != null && align_char1.Length == 1)
                            align_value_text = align_char1;

                        if (align_value_text != null && align_value_text.Length == 1)
                        { // has an align on a string, add to structures

                            int column_number = cell.getColumnNumberHighestZeroBased();
                            if (cell_numbers_by_align_char.ContainsKey(column_number))
                            {
                                ExtendedList<FOTableCell> cells = cell_numbers_by_align_char[column_number];
                                if (cells != null)
                                    cells.push_back(cell);
                            }
                            else
                            {
                                ExtendedList<FOTableCell> cells = new ExtendedList<FOTableCell>();
                                cells.push_back(cell);
                                cell_numbers_by_align_char.Add(column_number, cells);
                            }
                        }
                    }
                }
            }

            // now we can start adjusting the aligned-blocks in the rows

            if (cell_numbers_by_align_char.Count < 1)
                return;

            foreach (KeyValuePair<int, ExtendedList<FOTableCell>> hm_entry in cell_numbers_by_align_char)
            {
                int numberOfColumnAligning = hm_entry.Key;

                // Built fresh for each column so cells in different columns are never aligned
                // against each other.
                ExtendedMap<char, ExtendedList<FOTableCell>> cells_by_align_character = new ExtendedMap<char, ExtendedList<FOTableCell>>();

                ExtendedList<FOTableCell> cells_for_this_column = cell_numbers_by_align_char.get(numberOfColumnAligning);

                // find out what char each cell wants aligning down, put in new structure
                if (cells_for_this_column != null)
                {
                    foreach (FOTableCell cell in cells_for_this_column)
                    {
                        // The character is derived again with the same precedence used during
                        // collection, text-align before text-align-last.
                        string alignment_char1_string = cell.get(Ids.TEXT_ALIGN).getSpecifiedWithUnits();
                        string alignment_char2_string = cell.get(Ids.TEXT_ALIGN_LAST).getSpecifiedWithUnits();

                        string align_value_text = "";

                        if (alignment_char1_string != null && alignment_char1_string.Length == 1)
                        {
                            align_value_text = alignment_char1_string;
                        }
                        else
                            if (alignment_char2_string != null && alignment_char2_string.Length == 1)
                            {
                                align_value_text = alignment_char2_string;
                            }

                        if (align_value_text != null && align_value_text.Length == 1)
                        {
                            char align_char = align_value_text[0];
                            if (cells_by_align_character.ContainsKey(align_char))
                                cells_by_align_character[align_char].push_back(cell);
                            else
                            {
                                ExtendedList<FOTableCell> cells = new ExtendedList<FOTableCell>();
                                cells.push_back(cell);
                                cells_by_align_character.Add(align_char, cells);
                            }
                        }
                    }

                    alignCellsForOneCharacter(cells_by_align_character);
                }
            }
        }

        /// <summary>
        /// For each character, gathers the first formatted line of every cell whose first child is
        /// a block. Each line is right-aligned and its words positioned, the largest
        /// getXOffsetOfLastCharFromRight value is found, and every line is shifted so its character
        /// sits at that offset. Example: offsets 3000 and 7000 put both lines' characters at 7000.
        /// </summary>
        private void alignCellsForOneCharacter(ExtendedMap<char, ExtendedList<FOTableCell>> cells_by_align_character)
        {

            foreach (KeyValuePair<char, ExtendedList<FOTableCell>> hm_entry in cells_by_align_character)
            {
                char align_char = hm_entry.Key;

                LineList lines = new LineList();

                foreach (FOTableCell cell in cells_by_align_character[align_char])
                {
                    if (false == cell.empty())
                    {
                        Object o = cell.first();
                        if (o is FOBlock)
                        {
                            IFormattedLineOrBlock ib = ((FOBlock)o).firstFormattedElement();
                            if (ib is FFOLine)
                                lines.Add((FFOLine)ib);
                        }

                    }
                }

                // A single line has nothing to line up against, so groups with fewer than two
                // lines are left as they are.
                if (lines.Count > 1)
                {
                    Justifier sb = new Justifier();
                    int max_char_offset = 0;
                    FRenderingContext context = getRC();

                    foreach (FFOLine line in lines)
                    {
                        // Lines are right-aligned first so each offset is measured from the right
                        // edge before the maximum is taken.
                        sb.expandLeaderAndSetAlignmentOffset_Right(context, line.allocation_ipd, line);
                        if (line.getParent() is FOBlock)
                        {
                            line.PositionWords();
                        }

                        max_char_offset = Math.Max(max_char_offset, line.getXOffsetOfLastCharFromRight(align_char));
                    }

                    // When the largest offset is 0, no line is shifted.
                    if (max_char_offset > 0)
                        foreach (FFOLine line in lines)
                        {
                            Object par = line.getParent();

                            if (par is FOBlock)
                            {
                                line.alignOnSingleCharacterFromRight(context, (FOBlock)par, align_char, max_char_offset);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Null when there are no bodies.
        /// </summary>
        public FOTableBody first()
        {
            if (m_bodies == null || m_bodies.empty())
                return null;
            return m_bodies.first();
        }
        /// <summary>
        /// Null when there are no bodies.
        /// </summary>
        public FOTableBody last()
        {
            if (m_bodies == null || m_bodies.empty())
                return null;
            return m_bodies.last();
        }

        /// <summary>
        /// Only the first body needs to split sideways for the table to split; null when the body
        /// list itself is null.
        /// </summary>
        public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            if (this.m_bodies == null)
                return null;
            return this.m_bodies.first();
        }

        /// <summary>
        /// Empty when there are no bodies or every body is empty; the foreach uses this table's
        /// enumerator, which walks m_bodies.
        /// </summary>
        public override bool empty()
        {
            if (this.m_bodies == null)
                return true;

            if (this.m_bodies.empty())
                return true;

            foreach (Object o in this)
            {
                if (((FOTableBody)o).empty() == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Prepares a new fragment from an existing table, which must be an FOTable. Collapse
        /// state, the column list, the width array, the expansion settings, the highest column
        /// number and the table id are taken from the source, and the column list and width array
        /// are shared rather than copied; base initialisation runs last.
        /// </summary>
        override public void InitialiseHead(ObjectWithAttributes source)
        {
            FOTable inTable = (FOTable)source; // source will be a child class of FOTable
            this._borders_are_collapsed_to_cells = inTable._borders_are_collapsed_to_cells;

            this._columns = inTable._columns;
            this.m_column_widths_mps = inTable.m_column_widths_mps;
            this.ExpansionOfCellForSpanningMultipleRows = inTable.ExpansionOfCellForSpanningMultipleRows;
            this.ExpansionOfSmallContentToRowHeight = inTable.ExpansionOfSmallContentToRowHeight;
            this._highest_column_number_discovered = inTable._highest_column_number_discovered;
            this._table_id = inTable._table_id;
            base.InitialiseHead(source);
        }

        /// <summary>
        /// A null body list yields an empty enumerator, so foreach over the table works without a
        /// null check.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (this.m_bodies == null)
                return new ExtendedList<FOTableBody>().GetEnumerator();
            return this.m_bodies.GetEnumerator();
        }

        /// <summary>
        /// Removes and returns the first body; null when there is none.
        /// </summary>
        public ObjectWithAttributes remove_first()
        {
            if (this.m_bodies == null || this.m_bodies.empty())
                return null;
            return this.m_bodies.remove_first();
        }

        public int size()
        {
            if (this.m_bodies == null)
                return 0;
            return this.m_bodies.size();
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when there is no body list or the index is greater than
        /// the body count; otherwise m_bodies.getAt handles the index.
        /// </summary>
        public FOTableBody getAt(int index)
        {
            if (this.m_bodies == null || m_bodies.size() < index)
            {
                throw new System.IndexOutOfRangeException();
            }

            return m_bodies.getAt(index);
        }

        /// <summary>
        /// A break-after on a child is promoted to the table only once the table is completely
        /// loaded and the child is its last body.
        /// </summary>
        public override bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child)
        {
            return getCompletelyLoaded() && this.m_bodies != null && child == this.last();
        }

        /// <summary>
        /// Threads a running value, starting at 100, through each body's
        /// recalculateHighestColumnNumberDiscovered in order, stopping once it falls below 1.
        /// </summary>
        private void recalculateHighestColumnNumberDiscovered()
        {
            int current_column_number = 100;
            if(empty() == false)
            {
                foreach (FOTableBody body in m_bodies)
                {
                    current_column_number = body.recalculateHighestColumnNumberDiscovered(this, current_column_number);
                    if (current_column_number < 1)
                        break;
                }
            }
        }

        /// <summary>
        /// Checks only regions that are not limited and have a non-zero height, and only when a
        /// footer exists. A footer reaching the region height throws, and one at 80% or more warns;
        /// otherwise, with a header present, the same throw and warn thresholds apply to their sum.
        /// Example: region 100000, footer 50000, header 40000 give 90000, so only a warning.
        /// </summary>
        protected void WarnOnFooterTooBig()
        {
            FOTableFooter footer = getFooter();
            FOTableHeader header = getHeader();

            ibex4.regions.FORegion containing_region = getContainingRegion();

            if (footer != null && containing_region != null
            && containing_region.getIsLimited() == false
            && containing_region.allocation_block_progression_dimension != 0)
            {
                int footer_depth = footer.allocation_block_progression_dimension;

                if (footer_depth >= containing_region.allocation_block_progression_dimension)
                {
                    throw new IbexTableFormatException("Height of table footer (at XML " + footer.getXMLLocation() + ") exceeds region height");
                }

                if (footer_depth >= containing_region.allocation_block_progression_dimension * 0.8)
                {
                    ibex4.logging.Logger.getLogger().warning("Height of table footer (at XML " + footer.getXMLLocation() + ") exceeds 80% of region height");
                }
                else
                    if (header != null)
                {
                        int header_depth = header.allocation_block_progression_dimension;
                        if ((footer_depth + header_depth) >= containing_region.allocation_block_progression_dimension)
                        {
                            throw new IbexTableFormatException("Height of table footer and header combined (at XML " + footer.getXMLLocation() + ") exceeds region height");
                        }
                        else
                            if ((footer_depth + header_depth) >= containing_region.allocation_block_progression_dimension * 0.8)
                            {
                            ibex4.logging.Logger.getLogger().warning("Height of table footer and header combined (at XML " + footer.getXMLLocation() + ") exceeds 80% of region height");
                        }
                    }
            }
        }

        /// <summary>
        /// Same checks for the header alone, reporting the header's XML line and falling back to
        /// the table's line when the header reports 0. Example: region 100000 with a header of
        /// 85000 warns, and with a header of 100000 throws.
        /// </summary>
        protected void WarnOnHeaderTooBig()
        {
            FOTableHeader header = getHeader();

            ibex4.regions.FORegion containing_region = getContainingRegion();

            if (header != null && containing_region != null
            && containing_region.getIsLimited() == false
            && containing_region.allocation_block_progression_dimension != 0)
            {
                int loc = header.getXMLLocationLine();
                if (loc == 0)
                    loc = getXMLLocationLine(); // the table should be a decent approximation

                int header_depth = header.allocation_block_progression_dimension;

                if (header_depth >= containing_region.allocation_block_progression_dimension)
                {
                    throw new IbexTableFormatException("Height of table header at XML line " + loc + " exceeds region height");
                }

                if (header_depth >= containing_region.allocation_block_progression_dimension * 0.8)
                {
                    ibex4.logging.Logger.getLogger().warning("Height of table header at XML line " + loc + " exceeds 80% of region height");
                }
            }
        }

        /// <summary>
        /// Shared by all tables; each constructor takes the current value and then increments it.
        /// </summary>
        private static int _table_id_seed = 677;
    }
}
