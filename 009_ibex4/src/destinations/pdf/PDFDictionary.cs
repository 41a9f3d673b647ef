using System.Text;

using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.formattingobjects;
using ibex4.exceptions;



	namespace ibex4.destinations.pdf
	{
	/// <summary>
	/// This is the generic class for PDF dictionaries, object structures
	/// that have a number of named object slots that can include any
	/// number of other level objects.
	/// </summary>
	class PDFDictionary : PDFObject
	{
	    protected bool bInlineOnly;
	    protected ExtendedMap<Name, Primitive> _map = new ExtendedMap<Name, Primitive>();

        public PDFDictionary()
            :
            base(new FPDFObjectNum(0))
        {
        }

        public PDFDictionary(FPDFObjectNum number) : base(number)
        {
	    }
	
	    /// <summary>
	    /// This method returns the number of entries in the map.
	    /// </summary>
	    public int Count()
	    {
	        return _map.Count;
	    }

	    /// <summary>
	    /// This method returns whether the map contains an entry for the key.
	    /// </summary>
	    public bool contains(Name key)
	    {
	        return _map.ContainsKey(key);
	    }

	    /// <summary>
	    /// This method adds an entry to the dictionary, replacing any existing
	    /// entry with the same key; null keys or values are ignored.
	    /// </summary>
	    public virtual PDFDictionary addEntry(Name key, Primitive obj)
	    {
	        // A null key or value leaves the dictionary unchanged, so callers can pass optional
	        // values without checking them.
	        if (key == null || obj == null)
	            return this;
	        _map[key] = obj;
	        return this;
	    }
	
	    /// <summary>
	    /// This method writes out the dictionary into the PDF file by
	    /// processing the map.
	    /// </summary>
	    protected void writeOutTheEntriesInTheMap(FRenderingContext rc)
	    {
	        // Entries come out in whatever order the map enumerates them, not necessarily the
	        // order in which they were added.
	        foreach (var entry in _map) {
		        IWriteableAsPDF key = entry.Key;
		        IWriteableAsPDF val = entry.Value;
		
		        if (key != null && val != null) {
		            key.writeAsPDF(rc);
		            rc.space();
		            val.writeAsPDF(rc);
		            rc.cr();
		        }
	        }
	    }
	
	    /// <summary>
	    /// This override of the writeAsPDF virtual function is
	    /// more specialized than the writeAsPDF in the PDFObject
	    /// class, that sets up opening and closing the named objects.
	    /// </summary>
	    public override void writeAsPDF(FRenderingContext rc)
	    {
	        rc.openObject(getNumber());
	        rc.startMap();
	        writeOutTheEntriesInTheMap(rc);
	        rc.endMap();
	        rc.closeObject();
	    }
	
	    /// <summary>
	    /// This method runs through any others and adds the entries
	    /// generated to this one.
	    /// </summary>
	    public void addAll(PDFDictionary other)
	    {
	        foreach (var elem in other._map) {
		        Name name = elem.Key;
		        Primitive val = elem.Value;
		        // A key already in this dictionary is overwritten by the value from other.
		        _map[name] = val;
	        }
	    }

	    /// <summary>
	    /// This method gives objects a chance to turn around and
	    /// release anything that looks complex or is no longer needed.
	    /// </summary>
	    public override void freeSpace()
	    {
	        _map.Clear();
	        base.freeSpace();
	    }
	}

	/// <summary>
	/// This class is a dictionary that is only written inline inside
	/// another object, never as a separate numbered PDF object.
	/// </summary>
	class PDFInlineDictionary : PDFDictionary
	{
	    public PDFInlineDictionary() : base()
	    {
	        // An inline dictionary never gets a number. Writing it, rendering it or numbering it
	        // through the rendering context throws an exception.
	        bInlineOnly = true;
	    }
	
	    public override ExtendedList<object> getRenderedObjects(FRenderingContext rc)
	    {
		    throw new IbexException("getRenderedObjects called on inline dictionary");
	    }

	    public override void writeAsPDF(FRenderingContext rc)
	    {
		    throw new IbexException("writeAsPDF called on inline dictionary");
	    }

	    /// <summary>.
	    /// This method is overridden to make it clear that inline
	    /// dictionaries can not be assigned an object number, since
	    /// they are not written as PDF objects that can be referenced later.
	    /// </summary>
	    public override PDFObject setNumberIfZero(FRenderingContext rc)
	    {
		    throw new IbexException("setNumberIfZero called on inline dictionary");
	    }

	    /// <summary>
	    /// This method exists to allow the PDFGraphicsState object
	    /// to flatten the dictionary into its raw text form.
	    /// </summary>
	    public string FlattenToString()
	    {
	        StringBuilder sb = new StringBuilder();
	        sb.Append("<< ");
	        foreach (var entry in _map) {
		        sb.Append(entry.Key.FlattenToString());
		        sb.Append(" ");
		        sb.Append(entry.Value.FlattenToString());
		        sb.Append(" ");
	        }
	        sb.Append(" >>");
	        return sb.ToString();
	    }

	}
	}
