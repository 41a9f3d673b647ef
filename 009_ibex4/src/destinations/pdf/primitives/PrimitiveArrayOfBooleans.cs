/*
 * Holds a bool array and writes it as PDF booleans in square brackets with single spaces between
 * them, so {true, false} becomes "[true false]" and an empty array writes "[]". setValues replaces
 * the held array.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.renderer;

	/**
	 * Valid PDF array containing elements which are each valid PDF primitives
	 */
    class PrimitiveArrayOfBooleans : Primitive
	{
		private bool[] values;

		public PrimitiveArrayOfBooleans( bool[] _v)
		{
			values = _v;
		}

		public override void writeAsPDF( FRenderingContext rc)
		{
			rc.openSquare();

			for (int j = 0; j < values.Length; j++)
			{
				if (j > 0)
				{
					rc.space();
				}

				if (values[j])
				{
					rc.write("true");
				}
				else
				{
					rc.write("false");
				}
			}
			rc.closeSquare();
		}

		public void setValues(bool[] _new)
		{
			values = _new;
		}

		public bool[] getValues()
		{
			return values;
		}
	}
}
