using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.logical;

namespace ibex4.visitors
{
    /// <summary>
    /// Deletes the keeps that over-constrain a page: where blocks joined by keep-with-next or
    /// keep-with-previous add up to more than the region can hold (its height, times its columns),
    /// no page can honour the keeps, so they are removed before the page's break candidates are
    /// made and the chain may break anywhere.
    /// </summary>
    internal class FOverconstraintDeletingVisitor : VisitorWithStack
    {
        private long _capacity;

        /// <summary>
        /// The run of kept blocks last seen under each parent, and its height so far.
        /// </summary>
        private ExtendedMap<ObjectWithAttributes, ExtendedList<BlockLevelNode>> _chains = new ExtendedMap<ObjectWithAttributes, ExtendedList<BlockLevelNode>>();
        private ExtendedMap<ObjectWithAttributes, long> _chainHeights = new ExtendedMap<ObjectWithAttributes, long>();

        public FOverconstraintDeletingVisitor(int region_b_p_d, int column_count)
        {
            _capacity = (long)region_b_p_d * System.Math.Max(1, column_count);
        }

        public override bool getVisitFormattedElements()
        {
            return true;
        }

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
            long height = (long)block.allocation_block_progression_dimension + block.space_before + block.space_after;
            ExtendedList<BlockLevelNode> chain;
            _chains.TryGetValue(parent, out chain);
            bool joined = chain != null && chain.Count > 0
                && (chain[chain.Count - 1].getKeepWithNextStrength() > 0 || block.getKeepWithPrevStrength() > 0);
            if (!joined)
            {
                chain = new ExtendedList<BlockLevelNode>();
                _chains[parent] = chain;
                _chainHeights[parent] = 0;
            }
            chain.Add(block);
            long total = _chainHeights[parent] + height;
            _chainHeights[parent] = total;
            if (chain.Count > 1 && total > _capacity)
            {
                foreach (BlockLevelNode kept in chain)
                {
                    kept.setPropertyToNull(Ids.KEEP_WITH_NEXT);
                    kept.setPropertyToNull(Ids.KEEP_WITH_PREVIOUS);
                }
                // The last block starts the next run.
                chain.Clear();
                chain.Add(block);
                _chainHeights[parent] = height;
            }
        }
    }
}
