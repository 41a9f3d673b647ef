/*
 * Holds a float array and writes each value through the context's float writer, separated by
 * spaces inside square brackets; an empty array writes "[]". The array is held by reference:
 * setValues replaces it and getValues returns it.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.renderer;

	/**
	 * Valid PDF array containing elements which are each valid PDF primitives
	 */
    class PrimitiveArrayOfFloats : Primitive
	{
		private float[] values;

		public PrimitiveArrayOfFloats( float[] _v)
		{
			values = _v;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.openSquare();
            for (int j = 0; j < this.values.Length; j++)
			{
                if (j > 0)
				{
                    rc.space();
				}
                rc.write(this.values[j]);
			}
			rc.closeSquare();
		}

		public void setValues( float[] _new)
		{
			values = _new;
		}

		public float[] getValues()
		{
			return values;
		}
    }
}
