/*
 * Creates an index range start marker whose kind depends on the element on top of the context
 * stack. If that element accepts character data, an inline marker is appended to it. Otherwise a
 * block-level marker is attached through the nearest block container. Either way the marker is
 * pushed, and the end tag pops it.
 */
using ibex4.logical;
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.xml.tags;

internal class IndexRangeBeginTag :TagForElementsWhichCanBeBlockOrInline
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        ObjectWithAttributes containing_block = context.peek();

        ObjectWithAttributes o = null;
        if (containing_block.getCanContainCharacterData())
        {
            o = new FOIndexRangeBegin_InlineLevel(rc);
            o.SetProperties_ZOrder_Parent(attrs, context, true);
            ((ITextDestination)containing_block).push_back((FOIndexRangeBegin_InlineLevel)o);
        }
        else
        {
            o = new FOIndexRangeBegin_BlockLevel(rc);
            o.SetProperties_ZOrder_Parent(attrs, context, true);
            attachChildObjectToParent(context, (FOBlock)o);
        }
        context.push(o);
    }

    /// <summary>
    /// Delegates to the base end, which pops the marker pushed in start.
    /// </summary>
    public override void end(FRenderingContext rc, XMLContext context)
    {
        base.end(rc, context);
    }
}
