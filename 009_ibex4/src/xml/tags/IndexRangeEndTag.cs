/*
 * Creates an index range end marker, choosing its form from the top-of-stack element. An inline
 * form is appended to that element when it accepts character data. Otherwise a block-level form is
 * attached to the nearest block container. The marker is pushed so the inherited end pops it.
 */
using ibex4.logical;
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.xml.tags;

internal class IndexRangeEndTag :TagForElementsWhichCanBeBlockOrInline
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        ObjectWithAttributes containing_block = context.peek();
        ObjectWithAttributes o = null;
        // The inline branch casts the top element to ITextDestination, so any element that reports
        // it can hold character data must implement that interface.
        if (containing_block.getCanContainCharacterData())
        {
            o = new FOIndexRangeEnd_InlineLevel(rc);
            o.SetProperties_ZOrder_Parent(attrs, context, true);
            ((ITextDestination)containing_block).push_back((FInlineLevelNode)o);
        }
        else
        {
            o = new FOIndexRangeEnd_BlockLevel(rc);
            o.SetProperties_ZOrder_Parent(attrs, context, true);
            attachChildObjectToParent(context, (FOBlock)o);
        }
        context.push(o);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        base.end(rc, context);
    }
}
