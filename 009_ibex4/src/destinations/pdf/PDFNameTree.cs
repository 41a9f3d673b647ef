using System;
using System.Collections.Generic;

using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;



	namespace ibex4.destinations.pdf
	{
	/// <summary>
	/// This is a helper class that defines the name tree structures
	/// that are defined as part of the PDF file.  Name trees are used
	/// in at least two places in the PDF file:  at the top of the file
	/// as an entry point to the namespace structures, and in the
	/// Action dictionaries that allow for URLs and namespace references
	/// to names.
	/// </summary>
	class PDFNameTree : PDFDictionary
	{
	    /// <summary>
	    /// A SortedDictionary keeps the names in ordinal key order, which a name tree's /Names
	    /// array requires.
	    /// </summary>
	    private SortedDictionary<string, PDFDictionary> m_names;
	    private PrimitiveArrayExpandable pairs_;
	    private DocumentBase document_;
	
	    public PDFNameTree(DocumentBase doc) : base(new FPDFObjectNum(0))
	    {
            document_ = doc;
		}
	
	    /// <summary>
	    /// This is the method that does all of the real work after
	    /// everything has been added to the name tree.
	    /// </summary>
        public void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
	    {
	        // Write all name dictionaries to list
	        if (m_names != null) {
	            foreach (var elem in m_names) {
	                PDFDictionary dict = elem.Value;
	                dict.setNumberIfZero(rc.getObjectNumberer());
	                objs.push_back(new RenderedObject(rc, dict));
	            }
	        }
	        // Write name tree itself to list
	        objs.push_back(new RenderedObject(rc, this));
	    }
	
	    /// <summary>
	    /// This method adds a named destination array to the tree structure.
	    /// </summary>
	    public void addEntry(string name, PrimitiveArrayExpandable array)
	    {
	        if (m_names == null) {
	            m_names = new SortedDictionary<string, PDFDictionary>(StringComparer.Ordinal);
	        }
	        PDFDictionary dict = new PDFDictionary();
	        dict.addEntry(Names.D, array);
            // Adding a name that already exists replaces its earlier destination.
            m_names[name] = dict;
	    }
	
	    /// <summary>
	    /// This method finalizes the structure and sets all of the entries
	    /// in the tree in a single, complete structure, which means
	    /// that it's best to do this as late in a process as possible.
	    /// </summary>
	    public override void writeAsPDF(FRenderingContext rc)
	    {
	        if (m_names != null) {
                // The pairs array is reused if this method runs again, so a second write would
                // append every pair a second time.
                if (pairs_ == null)
                    pairs_ = new PrimitiveArrayExpandable();
		        addEntry(Names.NAMES, pairs_);
		        foreach (var elem in m_names) {
		            string name = elem.Key;
		            PDFDictionary namesdict = elem.Value;
		            // The name strings are written directly, while each destination dictionary is
		            // written as its own object and linked by an indirect reference.
		            pairs_.add(PrimitiveFactory.makeString(name, document_, this));
		            pairs_.add(new IndirectReference(namesdict));
		        }
	        }
	        base.writeAsPDF(rc);
	    }
	}
	}
