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

		/// <summary>
		/// The PDF text of this value, as writeAsPDF writes it (unencrypted), for dictionaries
		/// that are written out as flat text.
		/// </summary>
		public virtual string FlattenToString()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			FRenderingContext rc = new FRenderingContext();
			rc.setDestinationStream(ms);
			writeAsPDF(rc);
			return ibex4.utils.helpers.ByteHelper.getString(ms.ToArray()).Trim();
		}

		protected PDFObject getContainingObject()
		{
			return _containingObject;
		}

	}
}
