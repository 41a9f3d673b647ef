/*
 * Creates an fo:region-name-specifier and appends it to the enclosing fo:flow-target-list. Under
 * any other parent it logs a warning and stays unattached, but it is pushed onto the context
 * anyway, so the following child elements see it as their parent.
 */
using ibex4.formattingobjects.flowmaps;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.reading.masterset;

internal class RegionNameSpecifierEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    FORegionNameSpecifier regionNameSpecifier = new FORegionNameSpecifier(rc);
    regionNameSpecifier.SetProperties_ZOrder_Parent(evnt.attrs, evnt.context, true);

    object parent = evnt.context.peek();
    if (parent is FOFlowTargetList flowTargetList)
    {
      flowTargetList.push_back(regionNameSpecifier);
    }
    else
    {
      Logger.getLogger()
        .warning(regionNameSpecifier.getXMLLocation() +
                 " found an fo:region-name-specifier but its immediate parent is not an fo:flow-target-list element");
    }

    evnt.context.push(regionNameSpecifier);
  }
}
