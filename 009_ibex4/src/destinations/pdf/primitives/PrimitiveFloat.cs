namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * A PDF real number, written in positional form such as 0.5.
	 */
	class PrimitiveFloat : Primitive
	{
		private float _value;

		public PrimitiveFloat(double value)
		{
			_value = (float)value;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write(_value);
		}
	}
}
