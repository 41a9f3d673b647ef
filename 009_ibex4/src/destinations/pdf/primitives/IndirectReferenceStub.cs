/*
 * Writes a fixed "N 0 R" reference. The number is taken when the stub is built, either straight
 * from the caller or from the given PDFObject's getNumber. No spaces are written around it, so
 * callers place their own separators.
 */
using ibex4.destinations.pdf;
using ibex4.renderer;

namespace ibex4.destinations.pdf.primitives
{
	/**
	 * Represents a reference to another PDF object, such as "4 0 R".
	 * @version $Revision: 1.1.28.4 $
	 */

    class IndirectReferenceStub : Primitive
	{
        FPDFObjectNum _number;

		public IndirectReferenceStub( PDFObject obj)
		{
            if (obj != null)
            {
                _number = obj.getNumber();
            }
		}

        public IndirectReferenceStub(FPDFObjectNum objectNumber)
        {
            _number = objectNumber;
        }

		public override void writeAsPDF(FRenderingContext rc)
		{
		    rc.write( _number.Value);
            rc.write(" 0 R");
		}

	}
}
