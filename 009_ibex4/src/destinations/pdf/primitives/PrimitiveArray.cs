/*
 * Writes the held object array inside square brackets, passing the context to each element that
 * implements IWriteableAsPDF and skipping the rest. Nothing is inserted between the elements.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.interfaces;
	using ibex4.renderer;

	/**
	 * Valid PDF literal
	 */
    class PrimitiveArray : Primitive
	{
		private object[] values;

		public PrimitiveArray( object[] _v)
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
