/*
 * Writes a reference to another PDF object in "N 0 R" form, either by asking an IHasReference to
 * write its own reference or from a bare object number. The constructor chosen decides which of
 * the two an instance uses.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.interfaces;
	using ibex4.renderer;

	/**
	 * Represents a reference to another PDF object, such as "4 0 R".
	 * @version $Revision: 1.1.28.4 $
	 */

    class IndirectReference : Primitive
	{
		private IHasReference _contained;
		/// <summary>
		/// The -1 default belongs to the contained-object mode, where the number is never written.
		/// </summary>
		private FPDFObjectNum ObjectNumber = new FPDFObjectNum(-1);
		private bool bJustANumber = false;

		public IndirectReference( IHasReference contained)
		{
			_contained = contained;
		}

        public IndirectReference(FPDFObjectNum InObjectNumber)
        {
            ObjectNumber = InObjectNumber;
            bJustANumber = true;
        }

        public override void writeAsPDF( FRenderingContext rc)
		{
            if (_contained != null)
            {
		    _contained.WriteReferenceIntoStream( rc);
            }
            else if (bJustANumber)
            {
                // Spaces on both sides keep the reference apart from neighbouring tokens; number 4
                // writes " 4 0 R ".
                rc.space();
                rc.write(ObjectNumber.Value);
                rc.write(" 0 R ");
            }
		}

        /// <summary>
        /// Number mode gives "4 0 R" with no spaces, and a contained PDFObject gives its current
        /// number. Any other contained type yields an empty string.
        /// </summary>
        public override string FlattenToString()
        {
            if (bJustANumber)
            {
                return ObjectNumber.Value.ToString() + " 0 R";
            }
            else if (_contained is PDFObject)
            {
                FPDFObjectNum num = (_contained as PDFObject).getNumber();
                return num.Value.ToString() + " 0 R";
            }
            return "";
        }
	}
}
