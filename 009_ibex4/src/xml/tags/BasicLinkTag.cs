/*
 * Handles fo:basic-link. It builds an FOBasicLink from the element's attributes and puts it on the
 * wrapper stack only, never the main stack. Through pushWrapper it becomes the prevailing inline
 * while it is open, and end pops it off again.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// Implements 'fo:basic-link' element
/// </summary>

internal class BasicLinkTag : Tag
{

    

    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
        FOBasicLink bl = new FOBasicLink(rc);
		bl.SetProperties_ZOrder_Parent(attrs, context, true);
		// This check only logs a warning. A link with neither destination is still built and
		// pushed.
		if (!bl.GetHasPropertyNotInherited(Ids.EXTERNAL_DESTINATION) && !bl.GetHasPropertyNotInherited(Ids.INTERNAL_DESTINATION))
		{
			Logger.getLogger().warning(context.getXMLLocation() + " a basic-link must have either an external-destination attribute or an internal-destination attribute.");
		}

		context.pushWrapper(bl);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        FOInline last = (FOInline)context.peekWrapperStack();
		context.popWrapper();
    }
}
