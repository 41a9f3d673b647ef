namespace ibex4.destinations.pdf
{
	using ibex4.destinations.pdf.primitives;
	using ibex4.renderer;
	using ibex4.utils.helpers;

	/**
	 * A way to reference images whose final name is unknown at the time of
	 * reference.
	 * It should be noted that not every image is referenced exactly once, as there could
	 * be multiple instances of a particular image within the PDF.
	 */
    class XObjectPlaceHolder
	{
		private Name name;
		private int number;

		/**
		 * Set the name for this XObject
		 */
		public void setName( string s)
		{
			name = new Name( s);
		}

		/**
		 * Get the name for this placeholder
		 */
		public Name getName()
		{
			return name;
		}

		/// <summary>
		/// Always false and getObject always null for this placeholder.
		/// </summary>
		public bool getObjectWasCreated()
		{
			return false;
		}

		public FormXObject getObject()
		{
			return null;
		}

		/**
		 * Write the object number into the stream as a PDF indirect reference.
		 */
        public void getReference( FRenderingContext rc)
        {
            rc.write(number);
            rc.space();
            rc.write(0);
            rc.write(Bytes.REF);
        }

		public void setNumber( int n)
		{
			number = n;
		}

		public int getNumber()
		{
			return number;
		}
	}
}
