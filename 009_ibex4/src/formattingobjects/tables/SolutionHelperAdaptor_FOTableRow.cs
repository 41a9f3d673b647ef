/*
 * Adapts a table row to SolutionHelper's generic split interface. The row's cells are its child
 * elements, reached by index, and the layout is declared horizontal so that cells sit side by
 * side. New heads are empty rows, and cells are added to them by column-number position. The row
 * as a whole splits with TableRowSplittingSolution, each cell child with
 * TableCellSplittingSolution, and any other child gets no solution.
 */
using ibex4.collections;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.creators;
using ibex4.logical;

namespace ibex4.formattingobjects.tables
{
    class SolutionHelperAdaptor_FOTableRow : SolutionHelperAdaptor
    {
        FOTableRow m_row;

        public SolutionHelperAdaptor_FOTableRow(FOTableRow block)
            : base(block)
        {
            m_row = block;
        }

        public override bool empty()
        {
            return m_row.getCellCount() == 0;
        }

        public override int getChildElementsSize()
        {
            return m_row.getCellCount();
        }

        public override ObjectWithAttributes getChildElementAt(int index)
        {
            return m_row.getAt(index);
        }
        /// <summary>
        /// Replaces the first cell that is the same object as existing; if none matches, the row is
        /// left unchanged.
        /// </summary>
        public override void replace(ObjectWithAttributes existing, ObjectWithAttributes newie)
        {
            for (int i = 0; i < m_row.getCellCount(); i++)
            {
                if (m_row.getAt(i) == existing)
                {
                    m_row.setAt(i, newie);
                    return;
                }
            }
        }

        public override bool getAllElementsCanBeSplit(FRenderingContext rc, GetAreaContext context)
        {
            return m_row.getAllElementsCanBeSplit(rc, context);
        }

        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOTableRow(rc);
        }

        /// <summary>
        /// Ignores heads that are not rows and children that are not cells. Cells are placed by
        /// their column number rather than appended.
        /// </summary>
        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            if (!(head is FOTableRow))
                return;

            if (!(child is FOTableCell))
                return;

            ((FOTableRow)head).insertInColumnNumberPosition((FOTableCell)child, true);
        }

        public override FSolution getClassSpecificSolution()
        {
            return new TableRowSplittingSolution((FOTableRow)getBlock());
        }

        /// <summary>
        /// Returning false tells SolutionHelper to treat children as laid out across the row, not
        /// stacked.
        /// </summary>
        public override bool getLayoutIsVertical()
        {
            return false;
        }

        /// <summary>
        /// Only cells get their own splitting solution; any other child gets null.
        /// </summary>
        public override FSolution getClassSpecificSolutionForChild(BlockLevelNode child)
        {
            if (child is FOTableCell)
                return new TableCellSplittingSolution(child);

            return null;
        }
    }
}
