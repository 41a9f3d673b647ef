/*
 * Handles a security start tag by creating a SecurityNode, registering it with the rendering
 * context, building its properties from the attributes and pushing it; the same attributes also go
 * to the document when one is set.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.reading.security
{
    internal class SecurityEventHandler : XMLEventHandler
    {
        public override void OnStart(FRenderingContext rc, XMLEvent evnt)
        {
            SecurityNode secnode = new SecurityNode(rc);
            rc.setSecurityNode(secnode);
            secnode.createProperties(evnt.context, evnt.attrs);
            evnt.context.push(secnode);

            if (evnt.context.document != null)
            {
                evnt.context.document.setSecurityAttributes(evnt.attrs);
            }
        }
    }
}
