/*
 * PDF stream dictionary for document metadata; makePDFObjects adds only the object itself to the
 * output list.
 */
using ibex4.renderer;
using ibex4.formattingobjects;

namespace ibex4.destinations.pdf
{
  class Metadata : PDFDictionaryWithStream
  {
    public Metadata(FPDFObjectNum number, bool never_compress) : base(number, never_compress)
    {
    }

    public virtual void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
    {
      objs.push_back(new RenderedObject(rc, this));
    }
  }
}
