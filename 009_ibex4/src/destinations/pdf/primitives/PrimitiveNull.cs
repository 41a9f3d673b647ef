namespace ibex4.destinations.pdf.primitives
{
	using ibex4.renderer;

	/**
	 * The PDF null object, such as an unset coordinate in a destination array.
	 */
	class PrimitiveNull : Primitive
	{
		public static readonly PrimitiveNull Instance = new PrimitiveNull();

		private PrimitiveNull()
		{
		}

		public override void writeAsPDF(FRenderingContext rc)
		{
			rc.write("null");
		}

		public override string FlattenToString()
		{
			return "null";
		}
	}
}
