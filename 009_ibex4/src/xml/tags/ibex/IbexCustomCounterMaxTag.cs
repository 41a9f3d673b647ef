/*
 * Handles an ibex:custom-counter-max element. It creates an inline that inserts a counter's
 * maximum value, appends it to the current text destination, and pushes it so the inherited end
 * pops it.
 */
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;
using ibex4.collections;
using ibex4.logging;
using ibex4.constants;

namespace ibex4.xml.tags.ibex;

internal class IbexCustomCounterMaxTag :Tag
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        FOCustomPageNumberCitation_InsertMaxValue inline =
            new FOCustomPageNumberCitation_InsertMaxValue(rc);

        inline.SetProperties_ZOrder_Parent(attrs, context, true);

        // Only a counter-name set on this element itself counts. A missing one just warns, and the
        // inline is still added.
        if (!inline.GetHasPropertyNotInherited(Ids.COUNTER_NAME))
        {
            Logger.getLogger().warning(
                "ibex:custom-counter-max element is missing the counter-name attribute");
        }

        appendInlineToCurrentTextDestination(context, inline);
        context.push(inline);
    }
}
