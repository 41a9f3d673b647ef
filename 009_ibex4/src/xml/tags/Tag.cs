using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Base for element handlers: start pushes onto the context stack and end pops one entry by
/// default, so every start that pushes needs a matching end.
/// </summary>
internal abstract class Tag
{
    /// <summary>
    /// Process an element's start tag.
    /// </summary>
    /// <param name="context">the xml context, which contains
    /// a stack of xml elements, a stack of
    /// fo's with one element for every
    /// tag opened but not yet closed,
    /// and the current document being built
    /// and the reader positioned at
    /// the current xml element.
    /// </param>
    /// <param name="rc">the rendering context.
    /// </param>
    /// <param name="attrs">the attributes of the xml element.
    /// </param>
    public abstract void start(
        FRenderingContext rc /* rendering context */,
        XMLContext context   /* xml context */,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null);

    /// <summary>
    /// Process an element's end tag.
    /// </summary>
    /// <remarks>Typically the <c>end()</c> method of a tag ends with
    /// <c>context.pop</c>.
    /// </remarks>
    public virtual void end(
        FRenderingContext rc,
        XMLContext context)
    {
        context.pop();
    }

    /// <summary>
    /// Adds an inline to the nearest text destination; inside a footnote it uses the destination
    /// above the footnote and marks the footnote anchor as present.
    /// </summary>
    public static void appendInlineToCurrentTextDestination(XMLContext context, FInlineLevelNode inline)
    {
        ITextDestination td = context.peekTextDestination();
        if (td == null)
        {
            object o = context.peek();
            if (o is FOFootnote)
            {
                FOFootnote? fn = o as FOFootnote;
                if (fn != null)
                {
                    fn.setAnchorExists(true);
                }
                td = context.getTextDestinationAbove((ObjectWithAttributes)o);
                // The inline is reparented to that outer destination so its parent matches where
                // it is stored.
                inline.setParent((ObjectWithAttributes)td);
            }
        }

        // With no destination the inline is logged and dropped, never added.
        if (td == null)
        {
            Logger.getLogger().warning(
                "found inline level element at " + inline.getXMLLocation() +
                " not contained in valid parent");
            return;
        }

        td.push_back(inline);
    }
}
