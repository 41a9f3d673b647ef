/*
 * Handles a bidi-override inline. start builds the node, pushes it on the wrapper stack, emits the
 * opening bidi control character and marks the rendering context as needing bidi processing. end
 * emits the closing character for the node on top of the wrapper stack and then pops it, so each
 * end must pair with a start.
 */
using ibex4.collections;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:bidi-override.
/// </summary>
internal class BidiOverrideTag : TagWithBidiFunctions
{
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOInline node = new FOBidiOverride(rc);
        node.SetProperties_ZOrder_Parent(attrs, context, true);
        context.pushWrapper(node);
        insertBidiStartCharacters(rc, context, node);
        rc.setBidiProcessingOrShapingRequired(true);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        // The node is read from the top of the wrapper stack, so the closing character has to be
        // inserted before popWrapper removes it.
        FOInline node = (FOInline) context.peekWrapperStack();
        insertBidiEndCharacters(rc, context, node);
        context.popWrapper();
    }
}
