/*
 * Handles a custom element by building an IbexPropertiesCustomNode from its attributes and pushing
 * it. When a document exists and the element itself sets name, the name and value pair is recorded
 * on the document as a custom attribute.
 */
using ibex4.formattingobjects;
using ibex4.properties;
using ibex4.renderer;
using ibex4.xml;
using ibex4.constants;

namespace ibex4.reading.properties;

internal class PropertiesCustomEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        IbexPropertiesCustomNode node = new IbexPropertiesCustomNode(rc);
        node.createProperties(evnt.context, evnt.attrs);
        evnt.context.push(node);

        if (evnt.context.document != null && node.GetHasPropertyNotInherited(Ids.NAME))
        {
            string customAttributeName = node.get(Ids.NAME).getSpecifiedWithUnits();
            string customAttributeValue = node.get(Ids.VALUE).getSpecifiedWithUnits();
            evnt.context.document.addCustomAttribute(customAttributeName, customAttributeValue);
        }
    }
}
