/*
 * Handles fo:change-bar-end. The element's attributes are read into a bare ObjectWithAttributes,
 * which the rendering context uses to remove a prevailing change bar. The context stacks are left
 * untouched.
 */
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// End a prevailing change bar.
/// </summary>
internal class ChangeBarEndTag : Tag
{
	public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
		ObjectWithAttributes simpleArea = new ObjectWithAttributes(rc);
		simpleArea.SetProperties_ZOrder_Parent(attrs, context, false);
		rc.removePrevailingChangeBar(simpleArea);
	}

	public override void end(FRenderingContext rc, XMLContext context)
	{
	}
}
