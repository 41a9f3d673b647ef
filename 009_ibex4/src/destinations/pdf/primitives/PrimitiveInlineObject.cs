namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * A dictionary written directly in place, such as a marked-content reference in a
	 * structure element's K array.
	 */
	class PrimitiveInlineObject : Primitive
	{
		private PDFInlineDictionary _dictionary;

		public PrimitiveInlineObject(PDFObject container, PDFInlineDictionary dictionary)
			: base(container)
		{
			_dictionary = dictionary;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write(_dictionary.FlattenToString());
		}
	}
}
