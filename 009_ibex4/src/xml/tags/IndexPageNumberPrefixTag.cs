/*
 * Handles the start of an index-page-number-prefix element. It builds the prefix, records the
 * current element's byte offset, and sets it as the prefix of the enclosing index key reference.
 */
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.collections;
using ibex4.intermediateformat;

namespace ibex4.xml.tags;

internal class IndexPageNumberPrefixTag :Tag
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        FOIndexPageNumberPrefix o = new FOIndexPageNumberPrefix(rc);
        o.setByteOffset(context.current_itr.getOffsetOfCurrentElement()).
            SetProperties_ZOrder_Parent(attrs, context, true);

        // The lookup goes to the containing index-key-reference, not the citation list. Outside
        // one, the prefix is only logged, but it is still pushed so the end pop balances.
        FOIndexKeyReference? index_key_reference = context.getContainingIndexKeyReference();
        if (index_key_reference == null)
        {
            Logger.getLogger().info("found a index-page-number-prefix not inside a index-key-reference");
        }
        else
        {
            index_key_reference.setPrefix(o);
        }

        context.push(o);
    }
}
