/*
 * Creates an fo:flow-name-specifier and appends it to the enclosing fo:flow-source-list. Under any
 * other parent it logs a warning and stays unattached, but it is pushed onto the context anyway,
 * so the following child elements see it as their parent.
 */
using ibex4.formattingobjects.flowmaps;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.reading.masterset;

internal class FlowNameSpecifierEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    FOFlowNameSpecifier flowNameSpecifier = new FOFlowNameSpecifier(rc);
    flowNameSpecifier.SetProperties_ZOrder_Parent(evnt.attrs, evnt.context, true);

    object parent = evnt.context.peek();
    if (parent is FOFlowSourceList flowSourceList)
    {
      flowSourceList.push_back(flowNameSpecifier);
    }
    else
    {
      Logger.getLogger()
        .warning(flowNameSpecifier.getXMLLocation() +
                 " found an fo:flow-name-specifier but its immediate parent is not an fo:flow-source-list element");
    }

    evnt.context.push(flowNameSpecifier);
  }
}
