/*
 * Handles a page-sequence-master start tag. A missing master-name throws with the XML location;
 * otherwise an FOPageSequenceMaster with that name is registered on the layout master set and
 * pushed so child references attach to it.
 */
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

class PageSequenceMasterEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        String? masterName = evnt.attrs.get("master-name");
        if (masterName == null)
        {
            throw new IbexException(evnt.context.getXMLLocation() + " page-sequence-master is missing master-name");
        }

        FOPageSequenceMaster fo = new FOPageSequenceMaster(rc, masterName);
        fo.createProperties(evnt.context, evnt.attrs);
        fo.setXMLLocation(evnt.context);
        rc.getLayoutMasterSet().addPageMaster(fo);
        evnt.context.push(fo);
    }
}
