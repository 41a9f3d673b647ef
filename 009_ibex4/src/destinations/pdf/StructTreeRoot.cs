/*
 * Stream dictionary for the structure tree root; makePDFObjects adds only this object to the
 * output list, and never_compress passes to the base.
 */
using ibex4.renderer;
using ibex4.formattingobjects;

namespace ibex4.destinations.pdf
{
  class StructTreeRoot : PDFDictionaryWithStream
  {
    public StructTreeRoot(FPDFObjectNum number, bool never_compress) : base(number, never_compress)
    {
    }

    public virtual void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
    {
      objs.push_back(new RenderedObject(rc, this));
    }
  }
}
