namespace ibex4.destinations.pdf.primitives
{
	using System;
	using ibex4.logical;

	/**
	 * Makes the string and date values of document-level dictionaries (info, names, actions).
	 */
	static class PrimitiveFactory
	{
		/// <summary>
		/// Text that is all ASCII becomes a literal string; other text becomes a UTF-16 text
		/// string, since the literal form would turn each non-ASCII character into '?'.
		/// </summary>
		public static PrimitiveString makeString(string text, DocumentBase doc, PDFObject container)
		{
			text ??= "";
			foreach (char c in text)
			{
				if (c > 0x7F)
				{
					return new PrimitiveStringUnicode(container, text);
				}
			}
			return new PrimitiveString(container, text);
		}

		public static PrimitiveString makeStringUnicode(string text, DocumentBase doc, PDFObject container)
		{
			return new PrimitiveStringUnicode(container, text);
		}

		public static PrimitiveString makeStringUnicode(string text, PDFObject container)
		{
			return new PrimitiveStringUnicode(container, text);
		}

		public static PrimitiveDate makeDate(DocumentBase doc, PDFObject container, DateTime date)
		{
			return new PrimitiveDate(container, date);
		}
	}
}
