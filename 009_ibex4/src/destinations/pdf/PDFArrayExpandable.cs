using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.renderer;


	namespace ibex4.destinations.pdf
	{
	/// <summary>
	/// This subclass of PDFObject is a helper class that allows
	/// a developer to specify any single number of Writeable objects
	/// and have them written out as a list.
	/// </summary>
	class PDFArrayExpandable : PDFObject
	{
	    private PrimitiveArrayExpandable contents;

        public PDFArrayExpandable() : base(new FPDFObjectNum(0)){ }
	
	    /// <summary>
	    /// This is the method that allows the items to be added one at a time.
	    /// </summary>
	    public PDFArrayExpandable add(IWriteableAsPDF w)
	    {
	        // Null items are ignored, and the backing array is only created once the first
	        // non-null item arrives.
	        if (w != null) {
	            if (contents == null)
	                contents = new PrimitiveArrayExpandable();
	            contents.add(w);
	        }
	        return this;
	    }

	    /// <summary>
	    /// This is the final stage of rendering of the PDF
	    /// objects.
	    /// </summary>
	    public override void writeAsPDF(FRenderingContext rc)
	    {
	        rc.openObject(getNumber());
	        // An array with no items is still written as an empty [] so the object is valid.
	        if (contents == null) {
	            rc.openSquare();
	            rc.closeSquare();
	        } else {
	            contents.writeAsPDF(rc);
	        }
	        rc.cr();
	        rc.closeObject();
	    }
	}
	}
