/*
 * Holds an int array and writes it as a PDF array of space-separated integers in square brackets,
 * breaking long arrays across lines.
 */
namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.renderer;
	
	/**
	 * Valid PDF array containing elements which are each valid PDF primitives
	 */
    class PrimitiveArrayOfInts : Primitive
	{
		private int[] values;

		public PrimitiveArrayOfInts( int[] v)
		{
			values = v;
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
                // Before index 16, 32 and so on, a line break follows the space, so each line
                // holds 16 values.
                if (j != 0 && (j % 16) == 0)
				{
                    rc.cr();
				}
                rc.write(this.values[j]);
			}
			rc.closeSquare();
		}

		public void setValues( int[] _new)
		{
			values = _new;
		}

		public int[] getValues()
		{
			return values;
		}

	}
}
