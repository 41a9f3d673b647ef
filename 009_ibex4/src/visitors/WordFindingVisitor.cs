using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.visitors
{
    /// <summary>
    /// Looks for one node in the FO tree below a block and keeps the path to it: the stack from
    /// the first node visited down to the found node.
    /// </summary>
    internal class WordFindingVisitor : VisitorWithStack
    {
        private ObjectWithAttributes _target;
        private bool _found;
        private ExtendedList<ObjectWithAttributes> _foundStack;

        public WordFindingVisitor(ObjectWithAttributes target)
        {
            _target = target;
        }

        public override bool getVisitInlineContent()
        {
            return true;
        }

        public override bool getFinished()
        {
            return _found;
        }

        public override void visit(ObjectWithAttributes target)
        {
            if (!_found && target == _target)
            {
                _found = true;
                // The stack unwinds as the walk returns, so the path is copied now.
                _foundStack = getImplStackCopy();
            }
        }

        public bool getFound()
        {
            return _found;
        }

        public ExtendedList<ObjectWithAttributes> getFoundStack()
        {
            return _foundStack;
        }
    }
}
