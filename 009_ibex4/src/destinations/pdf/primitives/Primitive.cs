namespace ibex4.destinations.pdf.primitives
{
	using ibex4.destinations.pdf;
	using ibex4.interfaces;
	using ibex4.renderer;

	/**
	 * Encapsulation of the PDF primitive values - number, string, name, etc.
	 */
	
	abstract class Primitive: IWriteableAsPDF
	{
		/// <summary>
		/// Only the constructor taking a container sets this; otherwise it stays null.
		/// </summary>
		private PDFObject _containingObject;

		protected Primitive()
		{}

		protected Primitive( PDFObject container)
		{
			_containingObject = container;
		}

		public abstract void writeAsPDF(FRenderingContext rc);

		protected PDFObject getContainingObject()
		{
			return _containingObject;
		}

	}
}
