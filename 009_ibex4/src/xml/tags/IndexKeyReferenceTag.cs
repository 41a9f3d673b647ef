/*
 * Handles the start of an index-key-reference element. It builds the object and adds it to the
 * enclosing page citation list when there is one. It then pushes the object on the context stack.
 */
using ibex4.logical;
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.xml.tags;

internal class IndexKeyReferenceTag :Tag
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        FOIndexKeyReference o = new FOIndexKeyReference(rc);
        o.SetProperties_ZOrder_Parent(attrs, context, true);

        FOIndexPageCitationList? list = context.getContainingIndexPageCitationList();
        // A stray element is only logged, not rejected. It is still pushed below, so the pop in
        // the inherited end tag stays balanced.
        if (list == null)
        {
            Logger.getLogger().info("found a index-key-reference not inside a index-page-citation-list");
        }
        else
        {
            list.push_back(o);
        }

        context.push(o);
    }
}
