/*
 * Handles an ibex:version element. It creates an IbexVersion inline, appends it to the current
 * text destination, and pushes it so the inherited end pops it.
 */
using ibex4.collections;
using ibex4.logging;
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;

namespace ibex4.xml.tags.ibex;

internal class IbexVersionTag :Tag
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        FInlineLevelNode inline = new IbexVersion(rc);
        inline.SetProperties_ZOrder_Parent(attrs, context, true);
        appendInlineToCurrentTextDestination(context, inline);
        context.push(inline);
    }
}
