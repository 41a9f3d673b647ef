using System;
using System.Text;

using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.destinations;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.utils.helpers;
using ibex4.destinations.pdf.primitives;
using ibex4.renderer;
using ibex4.logical;


	namespace ibex4.destinations.pdf
	{
	/// <summary>
	/// This is the abstract root class of the outline entries.  It provides
	/// the generic services of the object and handling of the PDF structures,
	/// but the details of the object being outlined are left to the subclasses.
	/// </summary>
	abstract class OutlineEntry : PDFDictionary
	{
	    private string _title = null;
	    private PDFObject _target = null;
	    private float _targetX = 0;
	    private float _targetY = 0;
	    private bool _opened = false;
	    private ExtendedList<OutlineEntry> _children = new ExtendedList<OutlineEntry>();

	    /// <summary>
	    /// Adds the /Dest entry, or /A action entry, to the dictionary.
	    /// </summary>
	    protected abstract void appendDetailsOfDestination();

	    /// <summary>
	    /// Adds any further entries specific to the subclass.
	    /// </summary>
	    protected abstract void appendOtherFields();

	    /// <summary>
	    /// The constructor for the class is protected, because this is the abstract
	    /// root of that class heirarchy.
	    /// </summary>
	    public OutlineEntry(FPDFObjectNum number,
		    string title, PDFObject target, float ax, float ay, bool open) : base(number)
	    {
		this._title = title;
		this._target = target;
		this._targetX = ax;
		this._targetY = ay;
		this._opened = open;
	    }
	
	    /// <summary>
	    /// After the OutlineEntry object has been constructed, this method allows the
	    /// receiver to indicate whether the object shold be displayed with a disclosure
	    /// control or fully expanded.
	    /// </summary>
	    public void setOpen(bool b)
	    {
		_opened = b;
	    }

	    /// <summary>
	    /// This function returns the "title" text of the object.
	    /// </summary>
	    public string getTitle()
	    {
		return _title;
	    }

	    /// <summary>
	    /// This function returns the target object to which this object
	    /// refers.  It may be other outline objects, or a page somewhere
	    /// in the middle of the rendered output.
	    /// </summary>
	    public PDFObject getTarget()
	    {
		return _target;
	    }
	
	    /// <summary>
	    /// Once the object is ready to be written out as part of a PDF
	    /// file, this method provides final steps in preparing the output
	    /// ad the transformation process from FO objects to PDF objects
	    /// comes to a close.
	    /// </summary>
	    public virtual void makePDFObjects(FRenderingContext rc,
	        ExtendedList<object> objs, PDFObject parent, PDFObject next, PDFObject prev)
		{
	        // If the title is a null string, replace it with an empty string
	        if (_title == null)
	            _title = "";
	
	        // Construct the basic dictionary entries
	        PrimitiveString ptitle = PrimitiveFactory.makeStringUnicode(_title, rc.getDocument(), this);
	
	        // A PrimitiveString is made even when the title is empty, so /Title is always present.
	        addEntry(Names.TITLE, ptitle);
	        if (prev != null)
	            addEntry(Names.PREV,
	                new IndirectReference(prev));
	        if (next != null)
	            addEntry(Names.NEXT,
	                new IndirectReference(next));
	        // The parent must already carry a nonzero object number, or the reference will point
	        // at object 0.
	        addEntry(Names.PARENT,
	            new IndirectReference(parent));

	        // Let the subclasses construct the appropriate value for the
	        // /Dest entry, or /A action entry
	        appendDetailsOfDestination();
	        appendOtherFields();
	
	        // Create the /Count /First and /Last entries, and if necessary
	        // make recursive calls down through the children of the structure.
	        if (_children.Count > 0) {
	            // A negative /Count makes the entry show closed with its children hidden; a
	            // positive one shows it open. For example, three children on a closed entry give
	            // -3.
	            int c = 1;
	            if (!_opened)
	                c = -1;
	            addEntry(Names.NAME_COUNT,
	                new PrimitiveInteger(c * _children.Count));
	            addEntry(Names.FIRST,
	                new IndirectReference(_children[0]));
	            addEntry(Names.LAST,
	                new IndirectReference(
	                _children[_children.Count - 1]));
	
	            // Each child is linked to its siblings with /Prev and /Next, and this entry
	            // becomes its /Parent. The first child gets no /Prev and the last gets no /Next.
	            PDFObject prev1 = null, next1 = null;
                OutlineEntry[] array = _children.ToArray();
	            for (int i = 0; i < array.Length; i++) {

	                if (i == 0)
	                    prev1 = null;
	                else
	                    prev1 = array[i - 1];

	                if (i + 1 == array.Length)
	                    next1 = null;
	                else
	                    next1 = array[i + 1];

	                // The recursion pushes every descendant into objs before this entry itself is
	                // pushed, so the list ends up ordered children-first.
	                array[i].makePDFObjects(rc, objs, this, next1, prev1);
	            }
	        }
	
	        // Add the completed dictionary to the rendered object list
	        objs.push_back(new RenderedObject(rc, this));
	    }

	    /// <summary>
	    /// This method allows the receiver to add an outline that is subordinate
	    /// to the current object.  This forms the basis of the tree structure that
	    /// represents the outline structure in a PDF file.
	    /// </summary>
	    public void addChild(OutlineEntry e)
	    {
	        // A null child is ignored, so the /Count, /First and /Last of the parent never count
	        // it.
	        if (e == null)
	            return;
	        _children.push_back(e);
	    }

        public float getX() { return this._targetX; }
        public float getY() { return _targetY; }
	}

    /// <summary>
    /// This class is the sub-root of the outline entries and handles the generic
    /// processing of all outline elements that are tied to an FO structure, and
    /// and defines the constructor that these outlines obey.
    /// </summary>
    class FOOutlineEntry : OutlineEntry
    {
        private string m_destinationId;
        private string _color = null;
        private bool _bold;
        private bool _italic;

        /// <summary>
        /// The constructor for the class
        /// </summary>
        public FOOutlineEntry(string destinationId,
            string title, bool open, string color, bool bold, bool italic) :
            base(new FPDFObjectNum(0), title, null, 0, 0, open)
        {
            m_destinationId = destinationId;
            _color = color;
            _bold = bold;
            _italic = italic;
        }
	
	    /// <summary>
	    /// This method adds the /Dest entry to the Outline dictionary and
	    /// populates the value with it.
	    /// </summary>
        protected override void appendDetailsOfDestination()
	    {
	        PrimitiveString p = new PrimitiveString(this, m_destinationId);
	        addEntry(Names.DEST, p);
	    }

	    /// <summary>
	    /// This method appends the /F entry to the dictionary
	    /// for the given object.
	    /// </summary>
        protected override void appendOtherFields()
	    {
	        // Per the PDF outline /F flags, bit 1 means italic and bit 2 means bold, so bold
	        // italic gives 3. When neither is set, /F is left out. The colour value is stored but
	        // never written.
	        int fValue = 0;
	
	        if (_bold)
	            fValue |= 2;
	        if (_italic)
	            fValue |= 1;
	        if (fValue != 0) {
	            addEntry(Names.F, new PrimitiveInteger(fValue));
	        }
	    }
    }

    /// <summary>
    /// This is the root of the entire outlining manager, which handles the
    /// insertion of objects into the structure, and gets the stage ready
    /// to write the small data structure out to the PDF file.
    /// </summary>
    class OutlineTree : PDFDictionary
    {
        private FRenderingContext m_rc;
        private ExtendedList<OutlineEntry> m_entries = new ExtendedList<OutlineEntry>();
        private ExtendedMap<object, object> _entriesByKey = new ExtendedMap<object, object>();
	
        /// <summary>
        /// The class constructor
        /// </summary>
        public OutlineTree(FRenderingContext rc) : base(rc.getNext())
        {
            m_rc = rc;
        }
	
	    /// <summary>
	    /// This method adds an outline element to the tree structure.
	    /// </summary>
        public void addOutlineEntry(
            ExtendedList<int> stack,
	        string destinationId, string title,
            bool open, string color, bool bold, bool italic)
        {
		    // An entry with a null or empty title is skipped entirely, so no key is reserved for
		    // it.
		    if (StringHelper.empty(title))
	            return;
	
	        StringBuilder key_sb = new StringBuilder();
	        string parent_key = null;
	        int i;
	        // The loop leaves parent_key holding the key of every element except the last. With a
	        // stack of [1,5,2] that gives "1.5." while key becomes "1.5.2.".
	        for (i = 0; i < stack.Count; i++) {
	            parent_key = key_sb.ToString();
	            key_sb.Append(stack[i]).Append(".");
	        }

	        // at this point, the key is suitable for uniquely identifying a
	        // specific outline element by the order in which the elements were
	        // created.  For example, the second child of the fifth child of the
	        // first root outline object will always look like "1.5.2." once the
	        // stack is complete.  The parent_key variable will always point to
	        // the entry for "1.5."
	        string key = key_sb.ToString();
	
	        // Check to see if this is what we need to add at all.  If
	        // this key already exists, skip the entry
	        if (_entriesByKey[key] != null)
	            return;

	        // The stack should contain at least (1) element - the outline entry number
	        // which uniquely identifies the object as a root object.  Deeper outlines
	        // have more elements in the stack.
	        int len = stack.Count;
	
	        // Create the new outline entry for this element.
	        OutlineEntry entry = new FOOutlineEntry(destinationId, title, open, color, bold, italic);
	
	        // Add the outline entry to the map and set up the tree structure if necessary.
	        if (len == 1) {
	            // Only accepted entries take a number from the numberer, so a skipped or orphaned
	            // entry wastes none.
	            entry.setNumberIfZero(m_rc.getObjectNumberer());
	            m_entries.push_back(entry);
	            _entriesByKey[key] = entry;
	        }
	        else {
	       
	            // Find the parent of this entry
	            OutlineEntry parent = (OutlineEntry)(_entriesByKey[parent_key]);
	            // If the parent key was never registered, for example because the parent had an
	            // empty title, the entry and its whole subtree are silently dropped.
	            if (parent != null) {
	                entry.setNumberIfZero(m_rc.getObjectNumberer());
	                parent.addChild(entry);
	                _entriesByKey[key] = entry;
	            }
	        }
	    }

        /// <summary>
        /// This method controls the finalization of the structure and
        /// transformation of the FO objects into PDF objects that can be
        /// written out to the PDF file.
        /// </summary>
        public void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
	    {
	        // insert overhead relative values for the outline root object,
	        // including the myriad linkages that identify the way that these
	        // objects fit together.
	        if (m_entries.Count > 0) {
	            // The root /Count counts only the top-level entries, not their descendants.
	            addEntry(Names.NAME_COUNT,
	                new PrimitiveInteger(m_entries.Count));
	            addEntry(Names.FIRST,
	                new IndirectReference(
	            		(m_entries.getAt(0))));
	            addEntry(Names.LAST,
	                new IndirectReference(
	            		(m_entries.getAt(m_entries.Count - 1))));
	        }
	        // The root goes into objs ahead of its entries, which is the reverse of the
	        // children-first order that OutlineEntry uses.
	        objs.push_back(new RenderedObject(rc, this));
	
	        // The PDF figures out the remaining linkages, not including the prev and
	        // next followed through recursively the outline entry objects.
	        if (m_entries.Count > 0) {
	            PDFObject prev = null, next = null;
                OutlineEntry[] array = m_entries.ToArray();
	            for (int i = 0; i < array.Length; i++) {
	                if (i == 0)
	                    prev = null;
	                else
	                    prev = array[i - 1];

	                if (i + 1 == array.Length)
	                    next = null;
	                else
	                    next = array[i + 1];
	
	                array[i].makePDFObjects(rc, objs, this, next, prev);
	            }
	        }
	    }
	
	    /// <summary>
	    /// This method tells the calling object whether this structure
	    /// defines any outline entries or not.
	    /// </summary>
	    public bool isEmpty()
	    {
	        return m_entries.Count == 0;
	    }
    }
	}
