/*
 * Writes an object array as a PDF array in square brackets. Each element that implements
 * IWriteableAsPDF writes itself, other elements are skipped, and nothing is inserted between
 * elements.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.interfaces;
	using ibex4.renderer;

	/**
	 * Valid PDF literal
	 */
    class PDFArray : Primitive
	{
		private object[] values;

		public PDFArray( object[] _v)
		{
			values = _v;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.openSquare();
            for (int j = 0; j < this.values.Length; j++)
			{
                object o = this.values[j];
                if (o is IWriteableAsPDF)
				{
                    ((IWriteableAsPDF)o).writeAsPDF(rc);
				}
			}
			rc.closeSquare();
		}
	}
}
