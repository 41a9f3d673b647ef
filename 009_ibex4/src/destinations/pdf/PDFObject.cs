using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.formattingobjects;


	namespace ibex4.destinations.pdf
	{
	/// <summary>
	/// This is the base class for all PDF objects, which allows them to be
	/// identified, seeded with object numbers, and written out to a text
	/// PDF file.
	/// </summary>
	abstract class PDFObject : IWriteableAsPDF, IHasReference
	{
	    /// <summary>
	    /// Specifically allows beckpointing to the point in the trace system
	    /// when a new PDF object has been created.
	    /// </summary>
	    public static FPDFObjectNum BreakOnCreation = new FPDFObjectNum(-1);
	    
	    private FPDFObjectNum _number;

	    /// <summary>
	    /// The class constructor
	    /// </summary>
	    public PDFObject(FPDFObjectNum InNumber)
	    {
	        this._number = InNumber;
	    }

	    /// <summary>
	    /// This is a setter for the object number property
	    /// </summary>
	    public void setNumber(FPDFObjectNum n)
	    {
	        _number = n;
	    }

	    /// <summary>
	    /// This method allows the receiving object to set the
	    /// object number property if the object hasn't been
	    /// assigned one yet.
	    /// </summary>
	    public PDFObject setNumberIfZero(ObjectNumberer on)
	    {
	        // The object is renumbered only while it still has number 0. An object with a number
	        // keeps it, and a null numberer leaves the number unchanged.
	        if (on != null && _number == 0)
	            setNumber(on.getNext());
	        return this;
	    }

	    /// <summary>
	    /// This method allows the receiving object to set the
	    /// object number property if the object hasn't been
	    /// assigned one yet.
	    /// </summary>
	    public virtual PDFObject setNumberIfZero(FRenderingContext rc)
	    {
	        if (_number == 0) {
	            ObjectNumberer on = rc.getObjectNumberer();
	            if (on != null)
		        setNumber(on.getNext());
	        }
	        return this;
	    }

	    /// <summary>
	    /// This is a getter for the object number property.
	    /// </summary>
	    public FPDFObjectNum getNumber()
	    {
	        return _number;
	    }

	    /// <summary>
	    /// This method produces the reference to an existing
	    /// object in a PDF file, which consists of the object
	    /// number, a space, zero, then " R " to indicate
	    /// "reference".
	    /// </summary>
	    public void WriteReferenceIntoStream(FRenderingContext rc)
	    {
	        // Generation is always 0, so a reference reads like "12 0 R ".
	        rc.write(_number.Value);
	        rc.write(" 0 R ");
	    }
	
	    /// <summary>
	    /// This method is called to get an ExtendedList of all rendered objects
	    /// that are part of the transformed PDF structure.  The default
	    /// implementation is suitable for many classes that do need special
	    /// handling in this regard.
	    /// </summary>
	    public virtual ExtendedList<object> getRenderedObjects(FRenderingContext rc)
	    {
	        ExtendedList<object> objs = new ExtendedList<object>();
	        // The object receives a number before it is wrapped, so references to it resolve when
	        // it is written.
	        this.setNumberIfZero(rc);
	        objs.push_back(new RenderedObject(rc, this));
	        return objs;
	    }

	    /// <summary>
	    /// This method is overridden in the concrete classes that actually write
	    /// themselves out to the output text file.
	    /// </summary>
	    public abstract void writeAsPDF(FRenderingContext rc);

	    /// <summary>
	    /// This method gives subsclasses a chance to free up other objects if the state
	    /// of something else changes dynamically, like if an Xobject is written to file
	    /// because space is running low, then we need to let the next processing batch
	    /// know that we don't exist and need to be rewritten into the stream.
	    /// </summary>
	    public virtual void freeSpace() { }
	}

	/// <summary>
	/// This structure defines a C# list of PDF objects, for debugging purposes
	/// </summary>
	class ListOfWritables : ExtendedList<object>
	{
	}
	}
