/*
 * A primitive dictionary type that adds nothing to its base class.
 */
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf
{
    class PDFGroupEntry : FPrimitiveDictionary
    {
        public PDFGroupEntry() : base()
        {

        }
    }
}
