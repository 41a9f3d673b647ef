/*
 * PDF dictionary, numbered 0 until assigned, that carries the resource Name built from the given
 * string.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.renderer;

namespace ibex4.destinations.pdf
{
  class PatternDictionary : PDFDictionary
  {
    Name _name;

    public PatternDictionary(string name) : base(new FPDFObjectNum(0))
    {
      _name = new Name(name);
    }

    public Name getName()
    {
      return _name;
    }
  }
}
