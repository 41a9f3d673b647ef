using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.visitors
{
    /// <summary>
    /// Turns each break-after into a break-before on the block that follows it among the same
    /// parent's children, so pagination sees the break at the block that starts the new page or
    /// column. A block that already has a break-before keeps its own. A break-after on a last
    /// child has no following block here and stays; the caller drops it once the content is
    /// complete.
    /// </summary>
    internal class BreakAfterPromotionVisitor : VisitorWithStack
    {
        /// <summary>
        /// The last block seen under each parent.
        /// </summary>
        private ExtendedMap<ObjectWithAttributes, BlockLevelNode> _previousChild = new ExtendedMap<ObjectWithAttributes, BlockLevelNode>();

        public override void visit(ObjectWithAttributes target)
        {
            if (!(target is BlockLevelNode))
            {
                return;
            }
            BlockLevelNode block = (BlockLevelNode)target;
            ObjectWithAttributes parent = block.getParent();
            if (parent == null)
            {
                return;
            }
            BlockLevelNode previous;
            if (_previousChild.TryGetValue(parent, out previous) && previous.GetHasPropertyNotInherited(Ids.BREAK_AFTER))
            {
                if (!block.GetHasPropertyNotInherited(Ids.BREAK_BEFORE))
                {
                    block.setProperty(Ids.BREAK_BEFORE, previous.get(Ids.BREAK_AFTER).getSpecifiedWithUnits());
                }
                previous.setPropertyToNull(Ids.BREAK_AFTER);
            }
            _previousChild[parent] = block;
        }
    }
}
