using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.destinations;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.logical;


	namespace ibex4.destinations.pdf
	{
	/// <summary>
	/// This is the PDFPageTree object, which is the description of the individual
	/// PDF pages, which are written out serially as other streams and fonts are
	/// are necessary, and these objects handle the overhead of managing the
	/// hierarchical structure of the file.
	/// </summary>
	class FPageTree : PDFDictionary
	{
	    /// <summary>
	    /// The maximum number of pages held by a single intermediate
	    /// node of the page tree.
	    /// </summary>
	    private static int PAGES_PER_NODE_IN_PAGE_TREE = 33;
	
	    private FPageTree _subnode = null;
	    private FPageTree _tocSubnode = null;
	    private int _pageCount = 0;
	    private ExtendedList<object> _objects = new ExtendedList<object>();
        private ListOfIndirectReferences _kids = new ListOfIndirectReferences();
	
	    /// <summary>
	    /// The class constructor
	    /// </summary>
	    public FPageTree(FPDFObjectNum anumber) : base(anumber)
	    {
	        // Fill in some values -- yes it's this simple.
	        addEntry(Names.TYPE, Names.NAME_PAGES);
	    }
	
	    /// <summary>
	    /// This is the biggie - this is what does a large lot of the work in
	    /// generating a PDF object.  Not only does this tell how to construct
	    /// an elemental page from the pages beneath it, but it also lays the
	    /// foundation for the rest of the work that happens in the savePages()
	    /// method that is called from the catalog object as the job is wrapping
	    /// up.
	    /// </summary>
	    public void addPage(FRenderingContext rc, PDFPage page)
	    {
	        if (_subnode == null)
		        _subnode = new FPageTree(rc.getNext());
	
	        // Once a node holds 33 pages it is closed and a fresh one is started, so the tree
	        // never has more than 33 pages under one intermediate node.
	        if (_subnode._kids.size() >= PAGES_PER_NODE_IN_PAGE_TREE)
		        renderSubNode(rc);
	
	        // This check is needed because renderSubNode sets _subnode to null.
	        if (_subnode == null)
		        _subnode = new FPageTree(rc.getNext());
	
	        _subnode._kids.add(new IndirectReferenceStub(page));
	
	        // The page takes the current subnode as its parent, so that subnode must be chosen
	        // before this call.
	        page.makePDFObjects(rc, _objects, _subnode);
	
	        _pageCount++;
	
            ExtendedMap<object, object> xherkimerMap = rc.getImageToXObjectMap();
	        if (!ExtendedMap<object, object>.empty(xherkimerMap))
	        {
	            // The catalog is an object that is capable of translating a PDF
	            // object into a rendered object that can be written to a file,
	            // and it is specifically looking for XObject objects, even though
	            // we are passing it FRenderedObject as the arguments.
	            ExtendedList<object> unwrittenObjects = rc.getCatalog().GetUnwrittenObjects();

	            foreach (var elem in xherkimerMap) {
	                // This is necessary to write XObjects earlier in the document that
	                // are referenced by a page
	                XObject xobject = (XObject)elem.Value;
	                // XObjects that were already flushed are skipped. Writing an object also frees
	                // it, so each image is written only once.
	                if (xobject != null && !xobject.getHasBeenWrittenToFile())
	                {
	                    writeUnwrittenImageOrTransparencyGroup(rc, unwrittenObjects, xobject);
	                    // The dependent object, which may be null, is written together with its
	                    // XObject so the reference from the page resolves.
	                    writeUnwrittenImageOrTransparencyGroup(rc, unwrittenObjects, xobject.getDependendentObject());
	                }
	            }
	        }
	    }
	
	    /// <summary>
	    /// This method adds the rendered objects of an image or transparency
	    /// group that has not been written yet to the list of unwritten objects,
	    /// marks it as written and frees its space.
	    /// </summary>
	    public static void writeUnwrittenImageOrTransparencyGroup(FRenderingContext rc, ExtendedList<object> unwrittenObjects, XObject xobject)
	    {
	        if (xobject == null || xobject.getHasBeenWrittenToFile())
		        return;
	
	        unwrittenObjects.add_range(xobject.getRenderedObjects(rc));
            xobject.setWrittenToFile(true);
    	    xobject.freeSpace();
	    }

	    /// <summary>
	    /// This method returns the current batch of complete PDF
	    /// objects, and clears the list of items for the next batch
	    /// to be computed.
	    /// </summary>
	    public ExtendedList<object> getAndClearUnrenderedPages()
	    {
	        ExtendedList<object> temp = _objects;
	        _objects = new ExtendedList<object>();
	        return temp;
	    }

	    /// <summary>
	    /// This method finalizes the objects from this point on, after
	    /// any values necessary have been added to the dictionary as it
	    /// was initially constructed.
	    /// </summary>
	    public ExtendedList<object> makePDFObjects(FRenderingContext rc)
	    {
	        // The open subnode is closed first so that its reference is added to /Kids before
	        // /Kids goes into the root dictionary.
	        renderSubNode(rc);
	        renderTOCSubNode(rc);
	        // The root /Count is the running total of pages, not the number of /Kids.
	        addEntry(Names.NAME_COUNT, new PrimitiveInteger(_pageCount));
	        addEntry(Names.KIDS, _kids);
	        _objects.push_back(new RenderedObject(rc, this));
	        return _objects;
	    }

	    /// <summary>
	    /// This method returns the total number of pages that are in this
	    /// tree, assuming that the objects in the list have been completely
	    /// set up.
	    /// </summary>
	    public int getPageCount()
	    {
	        return _pageCount;
	    }
	
	    /// <summary>
	    /// This method returns the highest page number that is used in the
	    /// renderer, in terms of the relationship of the rendered objects
	    /// to the document page structure, that is, one higher than the page
	    /// count, as one might expect.
	    /// </summary>
	    public int getHighestPageNumber()
	    {
	        // This returns the page count plus one, so it is the next unused page number rather
	        // than the last one in use.
	        return getPageCount() + 1;
	    }
	
	    /// <summary>
	    /// This method renders out the current node of the tree structure, whether
	    /// that's a subnode or the root of the system. It completes the dictionary
	    /// that is necessary for one to be able to work with the pages layed out
	    /// in this tree.
	    /// </summary>
	    private void renderSubNode(FRenderingContext rc)
	    {
	        if (_subnode == null)
		        return;
	
	        // Add pages to the PDF objects list.  The pages aren't actually rendered out yet.
	        _subnode.addEntry(Names.NAME_COUNT, new PrimitiveInteger(_subnode._kids.size()));
	        _subnode.addEntry(Names.KIDS, _subnode._kids);
	        // The subnode dictionary is only queued at this point. It is written later, when the
	        // list is flushed.
	        _subnode.addEntry(Names.PARENT, new IndirectReference(this));
	        _objects.push_back(new RenderedObject(rc, _subnode));
	        _kids.add(new IndirectReferenceStub(_subnode));
	        _subnode = null;
	    }
	
	    /// <summary>
	    /// This method renders out the final object in the FOTree, and adds it to the
	    /// list that is being kept for this purpose, so that when the catalog is
	    /// ready to close out this rendering job, the objects are accounted for.
	    /// </summary>
	    private void renderTOCSubNode(FRenderingContext rc)
	    {
	        if (_tocSubnode == null)
		        return;
	
	        _tocSubnode.addEntry(Names.NAME_COUNT, new PrimitiveInteger(_tocSubnode._kids.size()));
	        _tocSubnode.addEntry(Names.KIDS, _tocSubnode._kids);
	        _tocSubnode.addEntry(Names.PARENT, new IndirectReference(this));
	        // The TOC subnode's reference was added to /Kids in setTOCLocation, so it is not added
	        // again here.
	        _objects.push_back(new RenderedObject(rc, _tocSubnode));
	    }
	
	    /// <summary>
	    /// This method handles the boundary condition between the first non-front material
	    /// page and the rest of the document sequence, which would all be part of the
	    /// same intermediate node, which is the TOC subnode.
	    /// </summary>
	    public void setTOCLocation(FRenderingContext rc)
	    {
	        renderSubNode(rc);
	        // The first call creates the TOC subnode; repeat calls only close the current regular
	        // subnode.
	        if (_tocSubnode == null) {
		        _tocSubnode = new FPageTree(rc.getNext());
		        _kids.add(new IndirectReferenceStub(_tocSubnode));
	        }
	    }
	
	    /// <summary>
	    /// This method returns an update list of objects that can be written out to
	    /// the file immediately, through the recovery of memory space, so that the
	    /// memory space available for computation doesn't need to use the entire
	    /// job potential to render itself.
	    /// </summary>
        public ExtendedList<object> getFlushableRenderedObjects()
	    {
            // The list is copied before _objects is cleared, so rendered objects that cannot be
            // written yet can be put back.
            ExtendedList<object> objs = new ExtendedList<object>(_objects);
	        if (objs == null || objs.empty())
		        return null;
	
	        // Clear out the _objects list, since we have all of the data we need in 
	        // the local variable pointer at this point.
	        _objects.clear();
	
            ExtendedList<object> returnMe = new ExtendedList<object>();
	        foreach (RenderedObject ro in objs) {
		        if (ro.getCanBeWrittenToFileBeforeEndOfJob())
			        returnMe.push_back(ro);
		        else
			        _objects.push_back(ro);
	        }
	
	        return returnMe;
	    }
	}
	}
