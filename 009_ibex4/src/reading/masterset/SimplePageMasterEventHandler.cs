/*
 * Handles a simple-page-master start tag. It requires master-name and builds an
 * FFOSimplePageMaster, parenting it to the document rather than to the context stack. It then
 * registers the master on the layout master set and pushes it for its region children.
 */
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

class SimplePageMasterEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        String? masterName = evnt.attrs.get("master-name");
        if (masterName == null)
        {
            throw new Exception("simple-page-master is missing required master-name attribute");
        }

        FFOSimplePageMaster fopage = new FFOSimplePageMaster(rc, masterName);
        fopage.createProperties(evnt.context, evnt.attrs);

        fopage.setParent(rc.getDocument());
        rc.getLayoutMasterSet().addPageMaster(fopage);
        evnt.context.push(fopage);
    }
}
