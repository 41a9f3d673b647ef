/*
 * Handles a rolemap-entry element by pushing a RoleMapEventReaderNode for every entry. The role
 * and map-to pair, such as Div to LBody, reaches the context's role map only when both attributes
 * are present and non-empty.
 */
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.pdfx;

/// <summary>
/// Handle role mapping elements.
/// </summary>
class RolemapEntryEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        evnt.context.push(new RoleMapEventReaderNode(rc));
        if (evnt.attrs.ContainsKey("role") && evnt.attrs.ContainsKey("map-to"))
        {
            String customFromType = evnt.attrs["role"];
            String standardToType = evnt.attrs["map-to"];
            if (customFromType != null && customFromType.Length > 0 && standardToType != null && standardToType.Length > 0)
            {
                rc.AddRoleMapEntry(customFromType, standardToType);
            }
        }
    }
}
