/*
 * Handles a repeatable-page-master-alternatives start tag, which is accepted only directly inside
 * a page-sequence-master. It builds an FORepeatablePageMasterAlternatives, records its XML
 * location and appends it as that master's next subsequence. It then pushes it so that nested
 * conditional references can find it.
 */
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

class RepeatablePageMasterAlternativesEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        if (!(evnt.context.peek() is FOPageSequenceMaster))
        {
            throw new IbexException(evnt.context.getXMLLocation() + " Found repeatable-page-master-alternatives not contained in a page-sequence-master");
        }

        FOPageSequenceMaster masterSet = (FOPageSequenceMaster)(evnt.context.peek());

        FORepeatablePageMasterAlternatives rep = new FORepeatablePageMasterAlternatives(rc);

        rep.createProperties(evnt.context, evnt.attrs);
        rep.setXMLLocation(evnt.context);

        masterSet.addSubsequence(rep);
        evnt.context.push(rep);
    }
}
