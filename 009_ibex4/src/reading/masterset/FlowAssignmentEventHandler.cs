/*
 * Creates an fo:flow-assignment and appends it to the enclosing fo:flow-map. A wrong parent only
 * logs a warning and leaves the assignment unattached. It is still pushed onto the context, so the
 * following child elements see it as their parent.
 */
using ibex4.formattingobjects.flowmaps;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.reading.masterset;

internal class FlowAssignmentEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    FOFlowAssignment flowAssignment = new FOFlowAssignment(rc);
    flowAssignment.SetProperties_ZOrder_Parent(evnt.attrs, evnt.context, true);

    object parent = evnt.context.peek();
    if (parent is FOFlowMap flowMap)
    {
      flowMap.push_back(flowAssignment);
    }
    else
    {
      Logger.getLogger()
        .warning(flowAssignment.getXMLLocation() +
                 " found an fo:flow-assignment but its immediate parent is not an fo:flow-map element");
    }

    evnt.context.push(flowAssignment);
  }
}
