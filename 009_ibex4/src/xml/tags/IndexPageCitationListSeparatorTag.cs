/*
 * Handles the start of an index-page-citation-list-separator element. It builds the separator and
 * records the current element's byte offset in the reader. It then registers the separator as the
 * list separator of the enclosing page citation list.
 */
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.collections;
using ibex4.intermediateformat;

namespace ibex4.xml.tags;

internal class IndexPageCitationListSeparatorTag :Tag
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        FOIndexPageCitationListSeparator o = new FOIndexPageCitationListSeparator(rc);
        o.setByteOffset(context.current_itr.getOffsetOfCurrentElement()).
            SetProperties_ZOrder_Parent(attrs, context, true);

        FOIndexPageCitationList? list = context.getContainingIndexPageCitationList();
        if (list == null)
        {
            Logger.getLogger().info(
                "found a index-page-citation-list-separator not inside a index-page-citation-list");
        }
        else
        {
            list.setIndexPageCitationListSeparator(o);
        }

        // This is pushed even when no list was found, so the inherited end tag's pop always has a
        // matching push and the stack stays balanced.
        context.push(o);
    }
}
