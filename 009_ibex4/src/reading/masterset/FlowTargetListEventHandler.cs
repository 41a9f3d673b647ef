/*
 * Creates an fo:flow-target-list and sets it as the target of the enclosing fo:flow-assignment.
 * Under any other parent it only logs a warning, and it is still pushed onto the context so the
 * following children find it as their parent.
 */
using ibex4.formattingobjects.flowmaps;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.reading.masterset;

internal class FlowTargetListEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    FOFlowTargetList flowTargetList = new FOFlowTargetList(rc);
    flowTargetList.SetProperties_ZOrder_Parent(evnt.attrs, evnt.context, true);

    object parent = evnt.context.peek();
    if (parent is FOFlowAssignment assignment)
    {
      assignment.setTarget(flowTargetList);
    }
    else
    {
      Logger.getLogger()
        .warning(flowTargetList.getXMLLocation() +
                 " found an fo:flow-target-list but its immediate parent is not an fo:flow-assignment element");
    }

    evnt.context.push(flowTargetList);
  }
}
