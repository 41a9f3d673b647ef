namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.renderer;

	/**
	 * Represents a reference to another PDF object, such as "4 0 R".
	 * @version $Revision: 1.1.28.4 $
	 */

	class IndirectForwardReference : Primitive
	{
		private XObjectPlaceHolder _contained;

		public IndirectForwardReference( XObjectPlaceHolder contained)
		{
			_contained = contained;
		}

		/// <summary>
		/// Writes the placeholder's number as a reference; with no placeholder nothing is written.
		/// </summary>
		public override void writeAsPDF(FRenderingContext rc)
		{
			if (_contained != null)
			{
				_contained.getReference( rc);
			}
		}
	}
}
