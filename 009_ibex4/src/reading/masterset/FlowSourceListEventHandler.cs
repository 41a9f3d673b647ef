/*
 * Creates an fo:flow-source-list and sets it as the source of the enclosing fo:flow-assignment.
 * Under any other parent it only logs a warning, and it is still pushed onto the context so the
 * following children find it as their parent.
 */
using ibex4.formattingobjects.flowmaps;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.reading.masterset;

internal class FlowSourceListEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    FOFlowSourceList flowSourceList = new FOFlowSourceList(rc);
    flowSourceList.SetProperties_ZOrder_Parent(evnt.attrs, evnt.context, true);

    object parent = evnt.context.peek();
    if (parent is FOFlowAssignment assignment)
    {
      assignment.setSource(flowSourceList);
    }
    else
    {
      Logger.getLogger()
        .warning(flowSourceList.getXMLLocation() +
                 " found an fo:flow-source-list but its immediate parent is not an fo:flow-assignment element");
    }

    evnt.context.push(flowSourceList);
  }
}
