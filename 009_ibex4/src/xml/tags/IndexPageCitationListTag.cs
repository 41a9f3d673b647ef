/*
 * Builds an index page citation list as a block. At its end tag, the list's collected children are
 * handed to IndexHelper for generation. The end step copies the children, empties the list and
 * pops it. If the parent is not a flow and the list is that parent's last child, the list is then
 * removed from the parent before generation.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.indexing;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags;

internal class IndexPageCitationListTag :BlockTag
{
    protected override BlockLevelNode makeBlock(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs)
    {
        return new FOIndexPageCitationList(rc);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        // If the top of the stack is not a citation list, the end tag does nothing at all, not
        // even a pop.
        ObjectWithAttributes? ctop = context.peek();
        if (!(ctop is FOIndexPageCitationList))
        {
            return;
        }

        FOIndexPageCitationList cur = (FOIndexPageCitationList)ctop;
        // The children are copied before clear, so IndexHelper still receives them after the list
        // has been emptied.
        ExtendedList<BlockOrInlineLevelNode>? indexed_item_content_children =
            cur.getCopyOfChildList();

        cur.clear();
        context.pop();

        ObjectWithAttributes? parent = cur.getParent();
        if (!(parent is FOFlow))
        {
            if (parent is BlockOrInlineLevelNode)
            {
                BlockOrInlineLevelNode? bil_parent = (BlockOrInlineLevelNode?)cur.getParent();
                if (bil_parent != null && !bil_parent.empty())
                {
                    if (bil_parent is IHasChildren)
                    {
                        IHasChildren hc = (IHasChildren)bil_parent;
                        if (hc.getLastChild() == cur)
                        {
                            hc.remove_last();
                        }
                    }
                }
            }
        }

        IndexHelper index_helper = new IndexHelper();
        index_helper.Generate(rc, context, cur, indexed_item_content_children);
    }
}
