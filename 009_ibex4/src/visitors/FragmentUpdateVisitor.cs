using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.visitors
{
    /// <summary>
    /// Fills a table fragment with the markers of the table it walks, in document order, as
    /// MarkerCommitVisitor does for a page. Markers of nested tables belong to those tables and are
    /// left out. Given a last row (for a retrieve-table-marker in a header or footer), the walk
    /// stops once that row is done.
    /// </summary>
    internal class FragmentUpdateVisitor : VisitorWithStack
    {
        private TableFragment _fragment;
        private FOTableRow _lastRow;
        private FOTable _table;
        private bool _finished;

        public FragmentUpdateVisitor(TableFragment fragment, FOTableRow last_row_for_markers)
        {
            _fragment = fragment;
            _lastRow = last_row_for_markers;
        }

        public override bool getVisitFormattedElements()
        {
            return true;
        }

        public override bool getVisitInlineContent()
        {
            return true;
        }

        public override bool getFinished()
        {
            return _finished;
        }

        public override void pop()
        {
            if (_lastRow != null && peek() == _lastRow)
            {
                _finished = true;
            }
            base.pop();
        }

        public override void visit(ObjectWithAttributes target)
        {
            if (target == null)
            {
                return;
            }
            if (_table == null && target is FOTable)
            {
                _table = (FOTable)target;
            }
            if (getContainingTable() != _table)
            {
                return;
            }
            collections.ExtendedMap<object, object> marker_map = target.getMarkers();
            if (collections.ExtendedMap<object, object>.empty(marker_map))
            {
                return;
            }
            foreach (System.Collections.Generic.KeyValuePair<object, object> kv in marker_map)
            {
                foreach (FOMarker marker in (ExtendedList<object>)kv.Value)
                {
                    _fragment.addMarker((string)kv.Key, marker, target.getIsFirst(), target.getIsLastPart());
                }
            }
        }
    }
}
