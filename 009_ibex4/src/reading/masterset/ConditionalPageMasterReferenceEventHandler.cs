/*
 * Handles a conditional-page-master-reference start tag. It requires a master-reference attribute
 * and needs the innermost open element to be a repeatable-page-master-alternatives. It then builds
 * a ConditionalPageMasterReference from the attributes, adds it to those alternatives and pushes
 * it as the current element.
 */
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

class ConditionalPageMasterReferenceEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        String? masterRef = evnt.attrs.get("master-reference");
        if (masterRef == null)
        {
            throw new Exception("conditional-page-master-reference is missing master-reference");
        }

        if (!(evnt.context.peek() is FORepeatablePageMasterAlternatives))
        {
            throw new IbexException(evnt.context.getXMLLocation() + " Found conditional-page-master-reference not contained in a repeatable-page-master-alternatives");
        }

        FORepeatablePageMasterAlternatives masterSet = (FORepeatablePageMasterAlternatives)(evnt.context.peek());

        ConditionalPageMasterReference con = new ConditionalPageMasterReference(rc);

        con.createProperties(evnt.context, evnt.attrs);

        masterSet.add(con);
        evnt.context.push(con);
    }
}
