namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * A PDF text string in UTF-16BE with its byte order mark, written in hex (encrypted with the
	 * key of its containing object when the document is encrypted).
	 */
	class PrimitiveStringUnicode : PrimitiveString
	{
		public PrimitiveStringUnicode(PDFObject container, string value)
			: base(container, value)
		{
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.writePotentiallyEncryptedStringAsUnicode(getContainingObject(), _value);
		}
	}
}
