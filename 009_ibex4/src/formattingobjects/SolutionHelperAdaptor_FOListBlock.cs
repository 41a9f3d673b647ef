/*
 * Exposes an FOListBlock through the SolutionHelperAdaptor interface. Child access and removal are
 * forwarded to the wrapped list block. A fresh FOListBlock is made as the head of a split. Only
 * list items are added to such heads, and a ListBlockSplittingSolution built on the wrapped block
 * is returned.
 */
namespace ibex4.formattingobjects
{
    using ibex4.layout;
    using ibex4.logical;
    using ibex4.renderer;

    class SolutionHelperAdaptor_FOListBlock : SolutionHelperAdaptor
    {
        FOListBlock _list_block;
        public SolutionHelperAdaptor_FOListBlock (FOListBlock block) : base(block)
        {
            _list_block = block;

        }

        public override void preprocess()
        {
        }
        /// <summary>
        /// Unlike first and remove_first, this does not check for null.
        /// </summary>
        public override bool empty()
        {
            return _list_block.empty();
        }
        public override ObjectWithAttributes first()
        {
            if (_list_block == null || _list_block.empty()) { return null; }
            return _list_block.first();
        }
        public override ObjectWithAttributes remove_first()
        {
            if (_list_block == null || _list_block.empty()) { return null; }
            return (ObjectWithAttributes)_list_block.remove_first();
        }
        public override int getChildElementsSize()
        {
            return _list_block.getCountOfChildren();
        }
        public override ObjectWithAttributes getChildElementAt(int index)
        {
            return _list_block.getAt(index);
        }
        public override BlockLevelNode createObjectOfSameClass(FRenderingContext rc)
        {
            return new FOListBlock(rc);
        }
        /// <summary>
        /// Adds the child only when the head is an FOListBlock and the child an FOListItem; any
        /// other pairing is ignored without error.
        /// </summary>
        public override void addChildElementToHeadElement(BlockLevelNode head, ObjectWithAttributes child)
        {
            if (head is FOListBlock && child is FOListItem)
            { ((FOListBlock)head).add((FOListItem)child); }
        }
        public override FSolution getClassSpecificSolution() { return new ListBlockSplittingSolution(_list_block); }
    }
}
