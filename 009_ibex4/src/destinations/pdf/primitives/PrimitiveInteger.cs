namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * A PDF integer, such as 612 or -20000.
	 */
	class PrimitiveInteger : Primitive
	{
		private long _value;

		public PrimitiveInteger(long value)
		{
			_value = value;
		}

		/// <summary>
		/// PDF integers have no fractional part, so a float is truncated towards zero, e.g. -12.5
		/// is written as -12.
		/// </summary>
		public PrimitiveInteger(float value)
		{
			_value = (long)value;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write(_value);
		}

		public override string FlattenToString()
		{
			return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
