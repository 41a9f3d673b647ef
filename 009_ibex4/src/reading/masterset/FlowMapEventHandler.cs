/*
 * Handles a flow-map start tag. A tag without a flow-map-name is rejected; otherwise it builds an
 * FOFlowMap from the attributes, registers it on the layout master set and pushes it.
 */
using ibex4.formattingobjects.flowmaps;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml;

namespace ibex4.reading.masterset;

class FlowMapEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        if (StringHelper.empty(evnt.attrs.get("flow-map-name")))
        {
            throw new Exception("flow-map element is missing flow-map-name");
        }

        FOFlowMap flowMap = new FOFlowMap(rc);

        flowMap.SetProperties_ZOrder_Parent(evnt.attrs, evnt.context, true);
        rc.getLayoutMasterSet().addFlowMap(flowMap);
        evnt.context.push(flowMap);
    }
}
