/*
 * Handles fo:change-bar-begin. It builds a ChangeBar from the element's attributes and hands it to
 * the rendering context, which holds prevailing change bars. Nothing goes on the context stacks,
 * so end has nothing to undo.
 */
using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// Start a new prevailing change bar.
/// </summary>
internal class ChangeBarBeginTag : Tag
{
	public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
		ObjectWithAttributes simpleArea = new ObjectWithAttributes(rc);
		simpleArea.SetProperties_ZOrder_Parent(attrs, context, false);

		ChangeBar changeBarNew = new ChangeBar(rc);
		changeBarNew.SetProperties_ZOrder_Parent(attrs, context, false);
		rc.addChangeBar(changeBarNew);
   	}

	public override void end(FRenderingContext rc, XMLContext context)
	{
	}
}
