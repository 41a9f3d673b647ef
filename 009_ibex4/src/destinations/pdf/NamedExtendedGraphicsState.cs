/*
 * An extended graphics state dictionary whose resource name is "gstate" followed by the sequence
 * number, so 12 gives "gstate12", and page resources can refer to it by that name.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.renderer;
using System.Text;

namespace ibex4.destinations.pdf
{
    class NamedExtendedGraphicsState : PDFDictionary, ANamedPDFObject
    {
        protected string _name;

        public NamedExtendedGraphicsState(FPDFObjectNum sequenceForName)
            : base()
        {
            StringBuilder buf = new StringBuilder("gstate");
            buf.Append(sequenceForName.Value);

            _name = buf.ToString();
            addEntry(Names.TYPE, Names.EXTGSTATE);
        }

        public string getNamedPDFObjectName()
        {
            return _name;
        }
    }
}
