using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.visitors
{
    /// <summary>
    /// Collects, in a laid-out region, the tables whose header, bodies and footer must be placed
    /// again (tables with variable headers, and split tables, whose fragments may omit the header
    /// or footer), and the tables with cells aligned on a character (text-align of one
    /// character).
    /// </summary>
    internal class FindVariableAndSplitTables : VisitorWithStack
    {
        private FRenderingContext _rc;
        private ExtendedList<object> _tablesToReposition;
        private ExtendedList<object> _tablesWithStringAligns;

        public FindVariableAndSplitTables(FRenderingContext rc, ExtendedList<object> tablesToReposition, ExtendedList<object> tablesWithStringAligns)
        {
            _rc = rc;
            _tablesToReposition = tablesToReposition;
            _tablesWithStringAligns = tablesWithStringAligns;
        }

        public override bool getVisitFormattedElements()
        {
            return true;
        }

        public override bool getVisitInlineContent()
        {
            return true;
        }

        public override void visit(ObjectWithAttributes target)
        {
            if (target is FOTable)
            {
                FOTable table = (FOTable)target;
                if ((table is FOTableWithVariableHeaders || table.getHasBeenSplit()) && !_tablesToReposition.Contains(table))
                {
                    _tablesToReposition.push_back(table);
                }
            }
            else if (target is FOTableCell)
            {
                FOTable table = getContainingTable();
                if (table != null && !_tablesWithStringAligns.Contains(table) && isAlignedOnString((FOTableCell)target))
                {
                    _tablesWithStringAligns.push_back(table);
                }
            }
        }

        /// <summary>
        /// The same test FOTable.applyStringColumnAligns makes of each cell.
        /// </summary>
        private static bool isAlignedOnString(FOTableCell cell)
        {
            string align = cell.get(Ids.TEXT_ALIGN).getSpecifiedWithUnits();
            string alignLast = cell.get(Ids.TEXT_ALIGN_LAST).getSpecifiedWithUnits();
            return (align != null && align.Length == 1) || (alignLast != null && alignLast.Length == 1);
        }
    }
}
