using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:inline-container.
/// </summary>
internal class InlineContainerTag : Tag
{
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOInlineContainer pico = new FOInlineContainer(rc);
        // fo is read but not used further here.
        ObjectWithAttributes? fo = context.peek(); //fo is the containing flow object.   We don't want everything to stay with the containing fo...
        pico.SetProperties_ZOrder_Parent(attrs, context, true);
        pico.getBlockLevelAspect().SetProperties_ZOrder_Parent(attrs, context, true);
        // The numbered properties are cleared on the inline side, and borders removed, so they
        // apply only through the block-level aspect and are not drawn twice.
        pico.setPropertyToNull(Ids.MARGIN_LEFT)
            .setPropertyToNull(Ids.MARGIN_RIGHT)
            .setPropertyToNull(Ids.MARGIN_TOP)
            .setPropertyToNull(Ids.MARGIN_BOTTOM)
            .setPropertyToNull(Ids.PADDING_LEFT)
            .setPropertyToNull(Ids.PADDING_RIGHT)
            .setPropertyToNull(Ids.PADDING_TOP)
            .setPropertyToNull(Ids.PADDING_BOTTOM)
            .clearBorders();
        appendInlineToCurrentTextDestination(context, pico);
        //push both the inline-container and its block-level aspect
        //Props to be interrogated first (e.g. text-align) should be pushed last
        context.push(pico);
        // Push order matters: the block-level aspect is on top so its properties are looked up
        // first, and end pops both in reverse.
        context.push(pico.getBlockLevelAspect());
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        // Two pops match the two pushes in start.
        context.pop();
        context.pop();
    }
}
