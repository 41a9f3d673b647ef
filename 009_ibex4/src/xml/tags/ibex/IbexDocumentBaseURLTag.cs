/*
 * Sets the value attribute of this element as the document's PDF base URL. An absent or empty
 * value leaves the URL unchanged.
 */
using ibex4.collections;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags.ibex;

internal class IbexDocumentBaseURLTag :Tag
{
    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        if (context.document != null)
        {
            string? value = attrs.get("value");
            if (value != null && value.Length > 0)
            {
                context.document.setPDFBaseURL(value);
            }
        }
    }

    /// <summary>
    /// Empty because start pushes nothing, so there is nothing to pop.
    /// </summary>
    public override void end(FRenderingContext rc, XMLContext context)
    {
        // no-op
    }
}
