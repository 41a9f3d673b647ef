/*
 * Handles a viewer-preferences start tag by creating a ViewerPreferencesNode, registering it with
 * the rendering context, building its properties from the attributes and pushing it.
 */
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.reading.viewerpreferences
{
    internal class ViewerPreferencesEventHandler : XMLEventHandler
    {
        public override void OnStart(FRenderingContext rc, XMLEvent evnt)
        {
            ViewerPreferencesNode vpnode = new ViewerPreferencesNode(rc);
            rc.setViewerPreferencesNode(vpnode);
            vpnode.createProperties(evnt.context, evnt.attrs);
            evnt.context.push(vpnode);
        }
    }
}
