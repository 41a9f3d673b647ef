/*
 * Marks this dictionary as an extended graphics state and adds it to the output list as a rendered
 * object.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.destinations.pdf
{
    class ExtendedGraphicsState : PDFDictionary
    {

        public virtual void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
        {
            addEntry(Names.TYPE, Names.EXTGSTATE);
            objs.push_back(new RenderedObject(rc, this));
        }
    }
}
