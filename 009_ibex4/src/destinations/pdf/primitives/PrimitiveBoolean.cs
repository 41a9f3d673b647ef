namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * The PDF keywords true and false; the two values are shared instances.
	 */
	class PrimitiveBoolean : Primitive
	{
		public static readonly PrimitiveBoolean True = new PrimitiveBoolean(true);
		public static readonly PrimitiveBoolean False = new PrimitiveBoolean(false);

		private bool _value;

		private PrimitiveBoolean(bool value)
		{
			_value = value;
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write(_value ? "true" : "false");
		}

		public override string FlattenToString()
		{
			return _value ? "true" : "false";
		}
	}
}
