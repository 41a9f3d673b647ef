namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * A PDF string of raw bytes written in hex, such as the document ID and the O and U entries of
	 * the encryption dictionary, which are never encrypted.
	 */
	class PrimitiveUnicodeString : Primitive
	{
		private byte[] _bytes;

		public PrimitiveUnicodeString(byte[] bytes)
		{
			_bytes = bytes ?? new byte[0];
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write("<");
			rc.write(FRenderingContext.toUnicode(_bytes));
			rc.write(">");
		}
	}
}
