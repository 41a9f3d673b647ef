/*
 * Handles the properties element. A PropertiesNode is stored on rc and pushed. When a document
 * exists, the same attributes are also applied to the document's properties and page mode, and a
 * producer attribute marks IbexProperties as the producer source.
 */
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.properties;

/// <summary>
/// Handle properties
/// <ibex:properties>
/// </summary>
internal class PropertiesEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        PropertiesNode node = new PropertiesNode(rc);
        rc.setPropertiesNode(node);

        node.createProperties(evnt.context, evnt.attrs);
        evnt.context.push(node);

        if (evnt.context.document != null)
        {
            evnt.context.document.createProperties(evnt.context, evnt.attrs);
            evnt.context.document.setPageMode(evnt.attrs);

            if (evnt.attrs != null && evnt.attrs.ContainsKey("producer"))
            {
                rc.ProducerSource = EProducerSource.IbexProperties;
            }
        }
    }
}
