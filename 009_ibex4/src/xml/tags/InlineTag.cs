using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:inline.
/// </summary>
internal class InlineTag : TagWithBidiFunctions
{
    /// <summary>
    /// An inline directly under fo:footnote becomes the footnote anchor and takes the footnote's
    /// number.
    /// </summary>
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOInline? node = null;
        var parent = context.peekWrapperStack(); //we just started an FOInline... what was above it in the PropertyTreeStack?
        if(parent is FOFootnote footParent)
        {
            node = new FOInlineFootnoteAnchor(rc, footParent.getFootnoteNumber());
            ObjectWithAttributes? fn = context.peekWrapperStack();
            if (fn != null && fn is FOFootnote) //don't increment count until we know it's been appended to a footnote node
            {
                // inlineCount counts anchors attached to this footnote.
                footParent.inlineCount++;
            }
        }
        else
        {
            node = new FOInline(rc);
        }

        node.SetProperties_ZOrder_Parent(attrs, context, true);

        // The wrapper must be pushed before the bidi start mark so the mark is parented inside it.
        context.pushWrapper(node);
        insertBidiStartCharacters(rc, context, node);

        //attach the anchor to the parent or the parent to the anchor when the item is really short.
        //the anchor will not be the direct child of the containingblock this way.
        //Doing it this way, instead of the general-purpose fix offered by inline keep, because
        //the super/subscripts we're so worried about need to be inside an anchor of the correct length for accurate page citations.
        if (node is FOInlineFootnoteAnchor)
        {
            FootnoteAnchor fna = new FootnoteAnchor(rc, node);
            fna.SetProperties_ZOrder_Parent(attrs, context, true);
            appendInlineToCurrentTextDestination(context, fna);
            return;
        }

        ITextDestination? td = context.peekTextDestination();
        // Inside a footnote with no text destination of its own, the one above the footnote is
        // used.
        if (td == null)
        {
            ObjectWithAttributes? pk = context.peek();
            if (pk is FOFootnote)
            {
                FOFootnote? container = (FOFootnote) pk;
                td = context.getTextDestinationAbove(container);
            }
        }

        // A trigger is added only when the destination does not already end with inline elements
        // that will form an inline.
        if (td != null && !td.getEndsWithInlineElementsWhichWillMakeAnInline())
        {
            //Width could be longer than it should if there are multiple lines in the weird case there are multiple lines - painting problem, not IFOP problem, and unlikely
            LineCreationTrigger tr = new LineCreationTrigger(rc);
            // Property 219 is copied to the trigger only when set on this node, not when
            // inherited.
            if (node.GetHasPropertyNotInherited(Ids.ID))
            {
                tr.appendAttributesFrom(node);
            }

            td.push_back(tr);
        }
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        // Relies on start having pushed an FOInline wrapper; the cast fails otherwise.
        FOInline node = (FOInline) context.peekWrapperStack();
        insertBidiEndCharacters(rc, context, node);

        ITextDestination? td = context.getTextDestination();
        if (td != null)
        {
            ObjectWithAttributes? lastChild = td.getLastChild();
            if (lastChild != null)
            {
                // Ties the last child to this inline so a keep can hold the inline's end together.
                lastChild.setKeepOnLastChildOfInline(node);
            }
        }
        context.popWrapper();
    }
}
