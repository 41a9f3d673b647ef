using ibex4.interfaces;
using ibex4.logical;

namespace ibex4.visitors
{
    /// <summary>
    /// Walks a laid-out region and has each area that can overflow (block containers) check and
    /// report it.
    /// </summary>
    internal class OverflowReportingVisitor : VisitorWithStack
    {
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
            if (target is SupportsOverflowReporting)
            {
                ((SupportsOverflowReporting)target).checkOverflowAndReport();
            }
        }
    }
}
