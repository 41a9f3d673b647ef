using ibex4.constants;
using ibex4.renderer;
using ibex4.logical;
using ibex4.regions;
using ibex4.layout;

namespace ibex4.formattingobjects.tables
{
    internal abstract class SolutionHelperAdaptor_FOTable : SolutionHelperAdaptor
    {
        private FOTable _table;

        public SolutionHelperAdaptor_FOTable(FOTable block) : base(block)
        {
            _table = block;
        }

        public override bool empty()
        {
            return _table.empty();
        }

        protected void postSplitProcessing_removeAfterBorderFromHead(FOTable head)
        {
            // Unless the table keeps its after border on a split, the head part loses its bottom
            // border at the break.
            if (!head.GetRetainAfterBorderOnSplit())
            {
                head.setBorder_SideWidth(EBorderSide.Bottom, 0);
            }
        }

        protected void postSplitProcessing_removeBeforeBorderFromRemainder()
        {
            // Unless the table keeps its before border on a split, the remainder loses its top
            // border at the break.
            if (!_table.getRetainBeforeBorderOnSplit())
            {
                _table.setBorder_SideWidth(EBorderSide.Top, 0);
            }
        }


        /// <summary>
        /// Retrieve element from first non empty body
        /// </summary>
        /// <returns></returns>
        public override ObjectWithAttributes first()
        {
            if (_table == null || _table.empty()) { return null; }
            return _table.first();
        }

        public override ObjectWithAttributes remove_first()
        {
            if (_table == null || _table.empty()) { return null; }
            return _table.remove_first();
        }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            // The new table is the head of a split; this table stays as the remainder.
            FOTable table = _table.createObjectOfSameClass(rc);

            // 23.08.06 - if it is a copy, then bodies in the copy should not rely on the header in the original...
            // NB "rc.getCurrentPageSequence().CurrentSimplePageMaster" should take into account
            // which page in the sequence is being laid out. presently it takes the last but if layout
            // is slightly ahead of rendering (as it is with fobj.pl) problems can occur
            bool shouldMake_Copy_of_header_and_footer = true;

            if (table is FOTableWithFixedHeaders)
            {
                FOTableWithFixedHeaders table2 = (FOTableWithFixedHeaders)table;
                FOTableWithFixedHeaders table3 = (FOTableWithFixedHeaders)_table;
                FOTableHeader           header = _table.getHeader();
                FORegion             containingRegion = _table.getContainingRegion();
                FOTableFooter           footer = _table.getFooter();

                // Bidi is a big complication - copies are required for bidi:
                bool copies = shouldMake_Copy_of_header_and_footer || rc.getBidiCharactersInDocument();
                    
                if (!copies && containingRegion != null && containingRegion.getColumnCount() > 1) copies = true;
                if (!copies && rc.getCurrentPageSequence().CurrentSimplePageMaster.getHasMutipleBodyRegions()) copies = true;

                if (copies)
                {
                    FOTableHeader header_copy;

                    if (header != null)
                    {
                        // The head keeps the original header and the remainder gets a clone, so
                        // the two parts never share a header object.
                        header_copy = (FOTableHeader)header.Clone();

                        table2.setHeader(header);
                        table3.setHeader(header_copy);
                    }

                    if (footer != null)
                    {
                        FOTableFooter footer_copy = (FOTableFooter)footer.Clone();

                        table2.setFooter(footer);
                        table3.setFooter(footer_copy);
                    }
                }
                else
                {
                    table2.setHeader(header).setFooter(footer);
                }
            }

            return table;
        }

        /// <summary>
        /// Body, header and footer are sorted out by FOTable
        /// </summary>
        /// <param name="head"></param>
        /// <param name="child"></param>
        public override void addChildElementToHeadElement(BlockLevelNode head,
                                                          ObjectWithAttributes   child)
        {
            // Only table bodies are added to table heads; any other pair is ignored without a
            // message.
            if (!(head is FOTable) || !(child is FOTableBody)) { return; }
            ((FOTable)(head)).addBody((FOTableBody)child);
        }

        public override int getChildElementsSize()
        {
            return _table.size();
        }

        public override ObjectWithAttributes getChildElementAt(int index)
        {
            return _table.getAt(index);
        }

        public override FSolution getClassSpecificSolution()
        {
            return new TableSplittingSolution(_table);
        }

        /// <summary>
        /// Split-off children bring their own header and footer, which replace the current ones.
        /// </summary>
        public override bool childObjectsReplaceCurrentHeaderAndFooter()
        {
            return true;
        }
    }
}
