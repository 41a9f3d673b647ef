/*
 * A PDF dictionary-with-stream object for a transparency group; its resource name is built on
 * first request as GRP followed by its object number, then cached.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.renderer;

namespace ibex4.destinations.pdf.writers;




internal class PDFTransparencyGroup : PDFDictionaryWithStream
{
    private Name _name;
    public PDFTransparencyGroup(FPDFObjectNum number)
        : base(number)
    {
    }
    public Name getUniqueName()
    {
        if (_name == null)
        {
            _name = new Name("GRP" + this.getNumber().ToString());
        }
        return _name;
    }
}
