/*
 * Handles a repeatable-page-master-reference start tag. The master-reference attribute is checked
 * first, and the enclosing element must then be a page-sequence-master. The new
 * FORepeatablePageMasterReference takes its properties from the attributes, is appended to that
 * master's subsequences in document order and is pushed as the current element.
 */
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

class RepeatablePageMasterReferenceEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        String? masterRef = evnt.attrs.get("master-reference");
        if (masterRef == null)
        {
            throw new Exception("repeatable-page-master-reference is missing master-reference");
        }

        /* Add page sequence master */

        if (!(evnt.context.peek() is FOPageSequenceMaster))
        {
            throw new IbexException(evnt.context.getXMLLocation() + " Found repeatable-page-master-reference not contained in a page-sequence-master");

        }

        FOPageSequenceMaster masterSet = (FOPageSequenceMaster)(evnt.context.peek());

        FORepeatablePageMasterReference rep = new FORepeatablePageMasterReference(rc);

        rep.createProperties(evnt.context, evnt.attrs);

        masterSet.addSubsequence(rep);

        evnt.context.push(rep);
    }
}
