/*
 * Handles a single-page-master-reference start tag. A missing master-reference throws before the
 * context is checked. The element must sit directly inside a page-sequence-master, which gets an
 * FOSinglePageMasterReference built from the attributes appended as its next subsequence; the
 * reference is then pushed.
 */
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

class SimplePageMasterReferenceEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        String? masterRef = evnt.attrs.get("master-reference");
        if (masterRef == null)
        {
            throw new Exception("single-page-master-reference is missing master-reference");
        }
        // Add page sequence master.

        if (!(evnt.context.peek() is FOPageSequenceMaster))
        {
            throw new IbexException(evnt.context.getXMLLocation() + " Found single-page-master-reference not contained in a page-sequence-master");
        }

        FOPageSequenceMaster masterSet = (FOPageSequenceMaster)(evnt.context.peek());

        FOSinglePageMasterReference sing = new FOSinglePageMasterReference(rc);

        sing.createProperties(evnt.context, evnt.attrs);

        masterSet.addSubsequence(sing);

        evnt.context.push(sing);
    }
}
