using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.logical;
using ibex4.utils.helpers;
using ibex4.renderer;
using ibex4.exceptions;
using ibex4.xml;
using ibex4.constants;

namespace ibex4.xml.tags;




/// <summary>
/// The child element of a page sequence element.
/// Any number of block-level-making-objects can go inside this.
/// </summary>
internal class FlowTag : Tag
{
	public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
		ObjectWithAttributes top = context.peek();
        if (!(top is FOPageSequence))
        {
            throw new IbexException(context.getXMLLocation() + " Found a flow element not inside a page-sequence element");
        }
        FOPageSequence ps = (FOPageSequence)top;
        // Later flows in the same page sequence are skipped whole, children included, and never
        // pushed.
        if (ps.getFlowElementCount() > 0)
        {
            Logger.getLogger().warning("A page sequence with master-reference '" + ps.get(Ids.MASTER_REFERENCE).getString(ps) + "' contains more than one fo:flow.  The XSL-FO standard requires that a fo:page-sequence contain exactly one fo:flow. All but the first one are ignored");
			context.current_itr.skipRestOfCurrentElement();
			return;
        }
        ps.incrementFlowElementCount();
        string name = attrs["flow-name"];
        if (StringHelper.empty(name))
        {
            // A missing flow name is fatal, as blocks copy it from the flow.
            throw new IbexException("flow has no flow-name attribute ");
            // throws away the flow but apparently thats what the standard says so cant really go any further.
        }

        FOFlow flw;

        // we dont know if we are going to render the flow or not.
        // but in any case we still need the flow-name attribute applying. So the creation of the flow object where 
        // we pick up these attributes needs to be first.
        flw = new FOFlow(rc);

		flw.SetProperties_ZOrder_Parent(attrs, context, true);
		// warn about usage of non valid properties on fo:flow
		for (int i = 0; i < 351; i++)
		{
			if (i == 180)
			{
				continue;
			}
			if (!Ids.inherited[i]) // must be a formatting property if its not inherited .. so all of these should not be set explicity on an flow
			{
				if (flw.GetHasPropertyNotInherited(i))
				{
					Logger.getLogger().info("property " + Ids.names[i] + " is not applicable to a fo:flow");
				}
			}
		}
	   	context.push(flw);
		// The assembler learns the region name only after the flow is pushed, and only for the
		// first flow.
		context.assembler.setCurrentRegionName(name);
	}


}
