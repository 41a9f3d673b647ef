using ibex4.collections;
using ibex4.color;
using ibex4.config;
using ibex4.constants;
using ibex4.destinations.pdf.fonts;
using ibex4.destinations.pdf.maths.functions;
using ibex4.destinations.pdf.maths.patterns;
using ibex4.destinations.pdf.maths.shading;
using ibex4.destinations.pdf.primitives;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.imageloaders;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.properties;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.utils.metadata;
using ibex4.utils;
using ibex4.xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ibex4.destinations.pdf
{
  /// <summary>
  /// /Root An indirect reference (§7.3.10, “Indirect Objects”) to the document catalog dictionary 
  /// (§7.7.2, “Document Catalog”) for the PDF document. 
  /// See also §3.4, “File Trailer.” (Required)
  /// The PDF document representation shall contain exactly one document catalogue.
  /// </summary>
  internal class FCatalog : PDFDictionary
  {
    private PDFDictionary m_viewer_preferences_dict;
    private ExtendedMap<object, object>? _existingDestinations;
    private PDFNameTree? _named_destinations_dictionary;
    private PDFDictionary? _embedded_file_dictionary;
    private ExtendedMap<object, object>? _fontsInDocument;
    private FPageTree PageTree;
    private OutlineTree? _outlineTree;
    private Metadata? _metadata;
    private FRenderingContext rc;
    private PDFArrayExpandable? _default_icc_colorspace;
    private PDFICCProfileStream? _default_icc_profile_stream;
    private ExtendedList<FDeferredLine> DeferredLines = new ExtendedList<FDeferredLine>();
    private ExtendedList<ExtendedMap<int, Property>> _saved_property_maps = new ExtendedList<ExtendedMap<int, Property>>();
    public ExtendedList<FAnnotation> AnnnotationsForWritingAfterDeferredLines = new ExtendedList<FAnnotation>();
    private ExtendedMap<FLogicalPageNum, FPDFObjectNum> LogicalPageNumToObjectNumberMap = new ExtendedMap<FLogicalPageNum, FPDFObjectNum>();
    private ExtendedMap<FPhysicalPageNum, FPDFObjectNum> PhysicalPageNumToPhysicalPageObjectNumberMap = new ExtendedMap<FPhysicalPageNum, FPDFObjectNum>();
    private ExtendedList<object> _mathObjects = new ExtendedList<object>();
    public FParentTree ParentTree = new FParentTree();
    /// <summary>
    /// Notes: They can be converted to RenderedObjects and stored either here or in root FPDF.
    /// </summary>
    private ExtendedList<object> m_unwrittenObjects = new ExtendedList<object>();
    private ExtendedList<object> m_writtenObjects = new ExtendedList<object>();

    public FCatalog(FRenderingContext InRC) : base()
    {
      this.rc = InRC;
      setNumber(rc.getNext());
      PageTree = new FPageTree(rc.getNext());
      _outlineTree = new OutlineTree(rc);

      addEntry(Names.TYPE, Names.CATALOG);
      addEntry(Names.NAME_PAGES, new IndirectReference(PageTree));
      addEntry(Names.OUTLINES, new IndirectReference(_outlineTree));

      _default_icc_colorspace = new PDFArrayExpandable();
      _default_icc_colorspace.setNumberIfZero(rc);
      _default_icc_profile_stream = new PDFICCProfileStream();
      _default_icc_profile_stream.setNumberIfZero(rc);
    }

    public PDFObject? getDefaultICCColorSpace()
    {
      return _default_icc_colorspace;
    }

    public PDFObject? getDefaultColorSpaceStream()
    {
      return _default_icc_profile_stream;
    }

    private void writeFonts(FRenderingContext rc)
    {
      // Fonts are collected only through addFont; with none registered there is nothing to subset
      // or render.
      if (_fontsInDocument == null)
      {
        return;
      }
      ExtendedMap<string, FPDFObjectNum> unique_font_name_to_object_number_map = new ExtendedMap<string, FPDFObjectNum>();
      foreach (KeyValuePair<object, object> p in _fontsInDocument)
      {
        IPhysicalFont physical_font = (IPhysicalFont)p.Value;

        // Composite fonts are subset here so that only the glyphs actually used are emitted; the
        // subset needs the object numberer because it may allocate new object numbers for its
        // parts.
        if (physical_font is CompositeFont)
        {
          ((CompositeFont)physical_font).subset(rc.getObjectNumberer());
        }
        else if (physical_font is Type1Font font)
        {
          (font).nosubset();
        }

        // Two distinct font objects may carry the same unique name; the first object number seen
        // is kept and later ones are only logged, but every font is still rendered below.
        if (unique_font_name_to_object_number_map.ContainsKey(physical_font.getUniqueName()))
        {
          FPDFObjectNum fpdf_object_num = unique_font_name_to_object_number_map.get(physical_font.getUniqueName());
          Logger.getLogger().warning("font " + physical_font.getUniqueName() + " is duplicated, with object numbers " + physical_font.getNumber().ToString() + " and " + fpdf_object_num.Value.ToString());
        }
        else
        {
          unique_font_name_to_object_number_map[physical_font.getUniqueName()] = physical_font.getNumber();
        }

        // Rendered font objects go to the unwritten list, so they are written only when that list
        // is flushed at the end of the file.
        m_unwrittenObjects.add_range(physical_font.render(rc));
      }
    }

    public bool getHasOutlines()
    {
      return !_outlineTree.isEmpty();
    }

    public FPDFObjectNum getPDFObjectNumberForLogicalPage(FLogicalPageNum pageNumber)
    {
      // A missing logical page is logged and object number 0 is returned instead of throwing, so
      // callers must treat 0 as "no page".
      if (!LogicalPageNumToObjectNumberMap.ContainsKey(pageNumber))
      {
        Logger.getLogger().severe("no page object found for logical page number " + pageNumber);
        return new FPDFObjectNum(0);
      }
      return LogicalPageNumToObjectNumberMap[pageNumber];
    }

    public void addLogicalPage(ibex4.logical.FLogicalPage Logical)
    {
      // The page gets its object number as soon as it is added, so links and destinations can
      // refer to it before the page itself is written.
      PDFPage thePage = new PDFPage(Logical, rc);
      thePage.setNumberIfZero(rc);
      FPDFObjectNum fpdfObjectNum = thePage.getNumber();
      FLogicalPageNum logicalPageNum = Logical.getPageNumberLogical();
      FPhysicalPageNum physicalPageNum = Logical.getPageNumberPhysical();
      // Both maps point at the same page object; adding the same page number twice overwrites the
      // earlier entry.
      LogicalPageNumToObjectNumberMap[logicalPageNum] = fpdfObjectNum;
      PhysicalPageNumToPhysicalPageObjectNumberMap[physicalPageNum] = fpdfObjectNum;

      PageTree.addPage(rc, thePage);
      // Writing pending objects after each page keeps memory bounded instead of holding every page
      // until the end of the job.
      rc.writeUnwrittenObjects();
    }

    public ExtendedList<object> GetUnwrittenObjects()
    {
      return m_unwrittenObjects;
    }

    public ExtendedList<object> getWrittenObjects()
    {
      return m_writtenObjects;
    }

    public int addUnwrittenObject(RenderedObject? obj)
    {
      m_unwrittenObjects.push_back(obj);
      // The return value is the size of the unwritten list, not an index or object number.
      return m_unwrittenObjects.size();
    }

    /// <summary>
    /// Adds a new rendered object to the unwritten objects or store it in the
    /// all written objects list.
    /// Rendered objects that are stored in the PDOM cannot be written immediately, only
    /// at the end. Therefore test to see whether they can be written immediately. If so
    /// then they are flushed to disk. They are also remembered anyway.
    /// If it cannot be written at the end then leave it in the unwritten objects list
    /// as they will be written at the end.
    /// </summary>
    /// <param name="ro"></param>
    /// <returns></returns>
    public int addUnwrittenObjectAndFlush(RenderedObject? ro)
    {
      // A null object is ignored, but the current size of the unwritten list is still returned.
      if (ro != null)
      {
        // Objects that must wait for the end of the job stay in the unwritten list; the rest are
        // written at once and then kept in the written list.
        if (ro.getCanBeWrittenToFileBeforeEndOfJob())
        {
          this.flushRenderedObjectToDisk(ro);
          m_writtenObjects.push_back(ro);
        }
        else
        {
          m_unwrittenObjects.push_back(ro);
        }
      }
      return m_unwrittenObjects.size();
    }

    public void addUnwrittenObjects(ExtendedList<object> list)
    {
      // Every element of the list is cast to RenderedObject, so any other element type throws
      // InvalidCastException.
      foreach (RenderedObject ro in list)
      {
        addUnwrittenObjectAndFlush(ro);
      }
    }

    /// <summary>
    /// writes out as much as possible at any time and appends the
    /// pdf objects to the outstanding list (so that the outlines
    /// etc can be written at the end of the file)
    /// </summary>
    /// <param name="rc"></param>
    /// <returns></returns>
    public void makeSomePDFObjects(FRenderingContext rc)
    {
      // Pages are taken out of the page tree as they are rendered, so a later call does not return
      // the same page twice.
      var res = PageTree.getAndClearUnrenderedPages();
      m_unwrittenObjects.add_range(res);
    }

    public void makePDFObjects(FRenderingContext rc)
    {
      // Only the none and default cases look at whether outlines exist, and they open the outline
      // panel only when there is something to show in it.
      switch (rc.getDocument().getPageMode())
      {
        case ePageMode.fullscreen:
          {
            addEntry(Names.PAGE_MODE, Names.FULLSCREEN);
            break;
          }
        case ePageMode.outlines:
          {
            addEntry(Names.PAGE_MODE, Names.USEOUTLINES);
            break;
          }
        case ePageMode.thumbs:
          {
            addEntry(Names.PAGE_MODE, Names.USETHUMBS);
            break;
          }
        case ePageMode.none:
        default:
          {
            if (this.getHasOutlines())
            {
              addEntry(Names.PAGE_MODE, Names.USEOUTLINES);
            }
            else
            {
              addEntry(Names.PAGE_MODE, Names.USENONE);
            }
            break;
          }
      }

      string document_base_url = rc.getDocument().getPDFBaseURL();
      // The URI dictionary is emitted only for a non-empty base URL, so an empty string leaves the
      // catalogue without a URI entry.
      if (document_base_url != null && document_base_url.Length > 0)
      {
        PDFDictionary uri_dictionary = new PDFDictionary();
        uri_dictionary.setNumberIfZero(rc);
        uri_dictionary.addEntry(Names.BASE, new PrimitiveString(uri_dictionary, document_base_url));
        addEntry(Names.URI, new IndirectReference(uri_dictionary));
        m_unwrittenObjects.push_back(new RenderedObject(rc, uri_dictionary));
      }

      /// Create viewer preferences object with its own object number
      m_viewer_preferences_dict = new PDFDictionary();
      // The viewer preferences dictionary is always created and referenced, even when no
      // preference is set, so the catalogue always has this entry.
      m_viewer_preferences_dict.setNumberIfZero(rc);
      ViewerPreferencesNode? viewer_preferences_node = rc.getViewerPreferencesNode();
      // For PDF/UA the document title is shown in the viewer and a language is always written,
      // falling back to en-US when the document specifies none.
      if (rc.CreatingPDFUA())
      {
        m_viewer_preferences_dict.addEntry(Names.DISPLAY_DOC_TITLE, PrimitiveBoolean.True);
        ibex4.logical.DocumentBase dl = this.getDocument();
        string lang = "en-US";
        if (dl != null)
        {
          string? tmp_xml_lang = dl.get(Ids.XML_LANG).getSpecifiedWithUnits();
          if (tmp_xml_lang != null && tmp_xml_lang.Length > 0)
          {
            lang = tmp_xml_lang;
          }
        }
        addEntry(Names.LANG, new PrimitiveString(this, lang));

        Dictionary<string, FPDFObjectNum> map_string_to_fpdfonjnum = rc.GetIDTreeMap();
        // The limits are the first and last keys in ordinal key order, which is also the order of
        // the Names array, as a name tree requires.
        if (map_string_to_fpdfonjnum.Count > 0)
        {
          List<KeyValuePair<string, FPDFObjectNum>> sorted_ids = map_string_to_fpdfonjnum.OrderBy(k => k.Key, StringComparer.Ordinal).ToList();
          string id1 = sorted_ids.First().Key;
          string id2 = sorted_ids.Last().Key;
          PDFDictionary id_tree_dict = new PDFDictionary();
          PrimitiveArrayExpandable limits = new PrimitiveArrayExpandable();
          limits.add(new PrimitiveString(this, id1));
          limits.add(new PrimitiveString(this, id2));
          PrimitiveArrayExpandable names = new PrimitiveArrayExpandable();
          foreach (KeyValuePair<string, FPDFObjectNum> kvp in sorted_ids)
          {
            names.add(new PrimitiveString(this, kvp.Key));
            names.add(new IndirectReference(kvp.Value));
          }
          // The number is assigned before the reference is built so that the IndirectReference
          // points at a real object number.
          id_tree_dict.setNumberIfZero(rc);
          id_tree_dict.addEntry(Names.LIMITS, limits);
          id_tree_dict.addEntry(Names.NAMES, names);
          this.addEntry(Names.IDTREE, new IndirectReference(id_tree_dict));
          m_unwrittenObjects.push_back(new RenderedObject(rc, id_tree_dict));
        }
      }

      /// If either of these paramaters is true then we will add entry to the viewer preferences
      if (viewer_preferences_node != null)
      {
        // Only the exact string "true" enables each flag; any other value, including a different
        // letter case, leaves the entry out.
        if ("true".Equals(viewer_preferences_node.get(Ids.HIDE_TOOLBAR).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.HIDE_TOOLBAR, PrimitiveBoolean.True);
        }
        if ("true".Equals(viewer_preferences_node.get(Ids.HIDE_MENUBAR).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.HIDE_MENUBAR, PrimitiveBoolean.True);
        }
        if ("true".Equals(viewer_preferences_node.get(Ids.HIDE_WINDOW_UI).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.HIDE_WINDOW_UI, PrimitiveBoolean.True);
        }
        if ("true".Equals(viewer_preferences_node.get(Ids.FIT_WINDOW).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.FIT_WINDOW, PrimitiveBoolean.True);
        }
        if ("true".Equals(viewer_preferences_node.get(Ids.CENTER_WINDOW).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.CENTER_WINDOW, PrimitiveBoolean.True);
        }
        if ("true".Equals(viewer_preferences_node.get(Ids.DISPLAY_DOC_TITLE).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.DISPLAY_DOC_TITLE, PrimitiveBoolean.True);
        }
        // Print scaling is written only for the value "none"; every other value leaves the
        // viewer's default in place.
        if ("none".Equals(viewer_preferences_node.get(Ids.PRINT_SCALING).getSpecifiedWithUnits()))
        {
          m_viewer_preferences_dict.addEntry(Names.PRINT_SCALING, Names.NONE);
        }
      }

      /// Add the reference to the viewer preferences dict to the catalog - NB not dictRef object number - this is the
      /// object number of the actual dictionary
      addEntry(Names.VIEWER_PREFERENCES, new IndirectReference(m_viewer_preferences_dict));
      /// and finally add the viewer preferences dictionary as an object to be rendered
      m_unwrittenObjects.push_back(new RenderedObject(rc, m_viewer_preferences_dict));
      // GeneratePDFUAMetadata must run before _metadata is used, because it is what creates that
      // object.
      if (rc.CreatingPDFUA())
      {
        PDFDictionary mark_info = this.GeneratePDFUAMetadata();
        this._metadata.makePDFObjects(rc, m_unwrittenObjects);
        this.addEntry(Names.METADATA, new IndirectReference(this._metadata));
        m_unwrittenObjects.add_range(mark_info.getRenderedObjects(rc));
        this.addEntry(Names.MARKINFO, new IndirectReference(mark_info));
        // The parent tree needs its object number before the structure tree is built, because the
        // structure tree refers to it.
        ParentTree.CorrespondingPDFObject.setNumberIfZero(rc);
        m_unwrittenObjects.add_range(rc.StructRootTree.makePDFObjects(rc, null, ParentTree, this));
        m_unwrittenObjects.add_range(ParentTree.makePDFObjects(rc));
      }
      /// and then the pagetree and all the pages too
      m_unwrittenObjects.add_range(PageTree.makePDFObjects(rc));
      // Deferred lines are written after the page tree so that page numbers used in citations are
      // already known.
      if (rc.UseDeferredLines())
      {
        this.GenerateDeferredObjects(rc);
      }
      // Annotations that depend on deferred lines are produced only after those lines, whether or
      // not deferred lines were used.
      this.generateDeferredHyperlinks(rc);

      /// named destinations dictionary
      PDFDictionary? names_dictionary = null;
      // A Names dictionary is created only when there are named destinations or attachments, so an
      // empty one is never written.
      if (_named_destinations_dictionary != null || _embedded_file_dictionary != null)
      {
        names_dictionary = new PDFDictionary();
        // generateEmbeddedFiles must already have run, since _embedded_file_dictionary is only set
        // there.
        names_dictionary.setNumberIfZero(rc.getObjectNumberer());
        addEntry(Names.NAMES, new IndirectReference(names_dictionary));
      }

      if (names_dictionary != null)
      {
        if (_named_destinations_dictionary != null)
        {
          names_dictionary.addEntry(Names.DESTS, new IndirectReference(_named_destinations_dictionary));
          _named_destinations_dictionary.makePDFObjects(rc, m_unwrittenObjects);
        }
        if (_embedded_file_dictionary != null)
        {
          names_dictionary.addEntry(Names.EMBEDDEDFILES, new IndirectReference(_embedded_file_dictionary));
        }

        /// Add the names dictionary to the objects that must be rendered
        m_unwrittenObjects.push_back(new RenderedObject(rc, names_dictionary));
      }

      this.generateOpenActionObject(rc);

      // When PDF/UA and PDF/A are both requested, these entries replace the Metadata and MarkInfo
      // set in the PDF/UA block above, and a second metadata object is created.
      if (rc.CreatingPDFA())
      {
        PDFDictionary mark_info = this.GeneratePDFAMetadata();
        this._metadata.makePDFObjects(rc, m_unwrittenObjects);
        this.addEntry(Names.METADATA, new IndirectReference(this._metadata));
        // The null check has no effect, because GeneratePDFAMetadata always returns a dictionary.
        if (mark_info != null)
        {
          m_unwrittenObjects.add_range(mark_info.getRenderedObjects(rc));
          this.addEntry(Names.MARKINFO, new IndirectReference(mark_info));
        }
        StructTreeRoot root_node = new StructTreeRoot(rc.getNext(), never_compress: false);
        root_node.addEntry(Names.TYPE, Names.STRUCTREEROOT);
        this.addEntry(Names.STRUCTREEROOT, new IndirectReference(root_node));
        root_node.makePDFObjects(rc, m_unwrittenObjects);
      }

      // The catalogue is queued after all of its entries have been added, and only then are the
      // outlines built.
      m_unwrittenObjects.push_back(new RenderedObject(rc, this));
      this.generateFOOutlineEntries(rc);

      /// Add the ICC colorspace
      m_unwrittenObjects.push_back(new RenderedObject(rc, _default_icc_colorspace));
      m_unwrittenObjects.push_back(new RenderedObject(rc, _default_icc_profile_stream));

      // The outline tree is created in the constructor, so this test only matters if the field is
      // later set to null.
      if (_outlineTree != null)
      {
        _outlineTree.makePDFObjects(rc, m_unwrittenObjects);
      }


      /// fonts used in pages in XObjects are not added to pages... probably should be...
      /// but must not create duplicates with other fonts
      ListHelper.addAll(m_unwrittenObjects, generateFontsForXObjects(rc));

      /// Now take all the fonts that are used in this document and make sure that they
      /// are written out (as the engine may have only created a suggestion to use a
      /// particular set of glyphs in a font rather than making a complete document in
      /// one go.
      writeFonts(rc);
    }

    /// <summary>
    /// This method always returns an empty list.
    /// </summary>
    public ExtendedList<object> generateFontsForXObjects(FRenderingContext rc)
    {
      ExtendedList<object> result = new ExtendedList<object>();
      return result;
    }

    public void addFont(IPhysicalFont font)
    {
      if (_fontsInDocument == null)
      {
        _fontsInDocument = new ExtendedMap<object, object>();
      }
      // The font object is its own key, so duplicates are found by reference or Equals, not by
      // font name.
      if (!_fontsInDocument.ContainsKey(font))
      {
        _fontsInDocument[font] = font;
      }
    }

    public void addNamedDestination(string name, PDFPage page, float x, float y, bool source_is_root)
    {
      addNamedDestination(name, page.getNumber(), x, y, source_is_root);
    }

    public FPDFObjectNum getPDFObjectNumberForPhysicalPage(FPhysicalPageNum PhysicalPageNumber)
    {
      // A missing physical page is logged and object number 0 is returned; callers must handle
      // that value.
      if (!PhysicalPageNumToPhysicalPageObjectNumberMap.ContainsKey(PhysicalPageNumber))
      {
        Logger.getLogger().severe("no page object found for PhysicalPageNumber " + PhysicalPageNumber);
        return new FPDFObjectNum(0);
      }
      return PhysicalPageNumToPhysicalPageObjectNumberMap[PhysicalPageNumber];
    }

    public void addNamedDestination(string name, FPDFObjectNum pageObjectNumber, float x, float y, bool source_is_root)
    {
      // A null name is ignored; an empty name is still stored.
      if (name == null)
      {
        return;
      }

      if (_named_destinations_dictionary == null)
      {
        _named_destinations_dictionary = new PDFNameTree(rc.getDocument());
      }

      // In this mode the first useful destination for a name wins, so later calls must not
      // overwrite an entry that has a real location.
      if (UA2.LinkToFirstPageOfIDBlockNotLast)
      {
        if (entryExistsForNameAndHasNonZeroLocation(name))
        {
          /// do not overwrite, as we want the first
          return;
        }
      }

      PrimitiveArrayExpandable page_specific_xyx_arr = new PrimitiveArrayExpandable();
      page_specific_xyx_arr.add(new NonZeroIndirectReference(pageObjectNumber));
      page_specific_xyx_arr.add(Names.XYZ);
      page_specific_xyx_arr.add(new PrimitiveInteger(x));
      // The y coordinate is raised by 50 so the target appears a little below the top of the
      // viewer window; for example, y = 700 is stored as 750.
      page_specific_xyx_arr.add(new PrimitiveInteger(y + 50));
      // A null zoom in an XYZ destination keeps the viewer's current zoom.
      page_specific_xyx_arr.add(PrimitiveNull.Instance);
      _named_destinations_dictionary.addEntry(name, page_specific_xyx_arr);

      if (UA2.LinkToFirstPageOfIDBlockNotLast)
      {
        // A name is locked only when both coordinates are non-zero or the source is the root; a
        // location of 0,0 can still be replaced. The non-short-circuit | makes no difference here.
        if ((x != 0 && y != 0) | source_is_root)
        {
          if (_existingDestinations == null)
          {
            _existingDestinations = new ExtendedMap<object, object>();
          }
          // Add throws on a duplicate key; the early return above prevents a locked name from
          // reaching this line twice.
          _existingDestinations.Add(name, name);
        }
      }
    }

    public bool entryExistsForNameAndHasNonZeroLocation(string name)
    {
      if (_existingDestinations == null)
      {
        return false;
      }

      return _existingDestinations.ContainsKey(name);
    }

    public ibex4.logical.DocumentBase getDocument()
    {
      return rc.getDocument();
    }

    public void setTOCLocation()
    {
      PageTree.setTOCLocation(rc);
    }

    private void generateFOOutlineEntries(FRenderingContext rc)
    {
      if (rc.getDocument() == null)
      {
        return;
      }
      FOBookmarkTree bookmark_tree = rc.getBookmarkTree();
      if (bookmark_tree == null)
      {
        return;
      }
      ExtendedList<object> bookmarks = bookmark_tree.getBookmarks();
      if (ExtendedList<object>.empty(bookmarks))
      {
        return;
      }

      // The stack holds each bookmark's position at every nesting level and is passed to the
      // outline tree to place each entry.
      ExtendedList<int> outlines_stack = new ExtendedList<int>();

      addBookmarks(outlines_stack, bookmarks);
    }

    private void addBookmarks(ExtendedList<int> stack, ExtendedList<object> bookmarks)
    {
      // Positions start at 1 and go up only for bookmarks that actually produce an outline entry.
      int count = 1;
      foreach (FOBookmark bookmark in bookmarks)
      {
        // The position is pushed for every bookmark and popped on every path, whether or not an
        // entry is added.
        stack.push_back(count);
        string? internal_destination = bookmark.get(Ids.INTERNAL_DESTINATION).getString(bookmark);
        string? external_destination = bookmark.get(Ids.EXTERNAL_DESTINATION).getString(bookmark);
        // An external destination alone is reported as unsupported; a bookmark with both kinds of
        // destination is handled as an internal one.
        if (StringHelper.empty(internal_destination) && StringHelper.empty(external_destination))
        {
          Logger.getLogger().warning("bookmark at " + bookmark.getXMLLocationLine() + "," + bookmark.getXMLLocationPos() + " has no internal-destination attribute");
          stack.remove_at(stack.Count - 1);
        }
        else
        if (StringHelper.empty(internal_destination) && !StringHelper.empty(external_destination))
        {
          Logger.getLogger().warning("bookmark at " + bookmark.getXMLLocationLine() + "," + bookmark.getXMLLocationPos() + " - external-destination is not currently supported");
          stack.remove_at(stack.Count - 1);
        }
        else
        {
            bool bBold = false;
            bool bItalic = false;
            string colour_value = "black";
            bool bShow = false;

            FOBookmarkTitle title_node = bookmark.getTitle();
            if (title_node == null)
            {
                Logger.getLogger().info("bookmark is missing bookmark-title element");
                stack.remove_at(stack.Count - 1);
            }
            else
            {
                string title_text = title_node.extractTextFromChildElements();
                // Colour, weight and style are taken only when set directly on the bookmark, so
                // values inherited from ancestors do not apply to outline entries.
                if (bookmark.GetHasPropertyNotInherited(Ids.COLOR))
                {
                    colour_value = bookmark.get(Ids.COLOR).getString(bookmark);
                }
                if (bookmark.GetHasPropertyNotInherited(Ids.FONT_WEIGHT))
                {
                    string? font_weight = bookmark.get(Ids.FONT_WEIGHT).getString(bookmark);
                    if ("bold".Equals(font_weight))
                    {
                        bBold = true;
                    }
                }
                if (bookmark.GetHasPropertyNotInherited(Ids.FONT_STYLE))
                {
                    string? font_style = bookmark.get(Ids.FONT_STYLE).getString(bookmark);
                    if ("italic".Equals(font_style))
                    {
                        bItalic = true;
                    }
                }
                // Bookmarks start closed unless starting-state is exactly "show".
                string? starting_state = bookmark.get(Ids.STARTING_STATE).getSpecifiedWithUnits();
                if ("show".Equals(starting_state))
                {
                    bShow = true;
                }

                _outlineTree.addOutlineEntry(stack, internal_destination, title_text,
                    open: bShow, colour_value, bBold, bItalic);

                // Children are added while the parent's position is still on the stack, then it is
                // popped so the next sibling sits at the same depth.
                addBookmarks(stack, bookmark.getBookmarks());
                stack.remove_at(stack.Count - 1);
                count++;
            }
        }
      }
    }

    /// <summary>
    /// Creates a new gstate resource which is a wrapper around an existing stroking or filling
    /// alpha value. These wrappers can be cached or not since a new one is created and compressed
    /// each time a change is written.
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="alphaValue"></param>
    /// <param name="stroking"></param>
    /// <returns></returns>
    public NamedExtendedGraphicsState createNewGState(FRenderingContext rc, int alphaValue, bool stroking)
    {
      // The object number is fixed before construction, so setNumberIfZero in
      // addObjectForLaterRendering leaves it unchanged.
      FPDFObjectNum gstateObjectNum = rc.getNext();
      GStateForSettingAlpha result = new GStateForSettingAlpha(gstateObjectNum, alphaValue, stroking);
      result.setNumber(gstateObjectNum);
      addObjectForLaterRendering(result);
      return result;
    }

    public ComplexPattern createNewRadialGradient(ResourceUsage resources,
        ExtendedList<object> colors, ExtendedList<float> bounds, RadialCoordinates coords, ExtendedList<float> positions,
        FPDFObjectNum opacity_gstate_number)
    {
      /// need a pdf exponential function between each colour and perhaps a stitching function
      /// need to know the output colorspace to test whether the incoming colors are in the same space
      /// start of easy test case of only two colors....


      AbstractFunction f, fInterp;

      float[]? c_array1 = null, c_array2 = null;
      double e_value = 1.0f;

      int i;
      /// if test_size is 1 then there are two functions - fpos and fupright
      /// if test_size is 2 then there are three functions - fpos, fmid, and fpos etc.
      int test_size = colors.size() - 1;
      ExtendedList<object> everyCombinedFunctionTogether = new ExtendedList<object>();
      for (i = 0; i < test_size; i++)
      {
        FOColour color1 = (FOColour)colors.getAt(i);
        FOColour color2 = (FOColour)colors.getAt(i + 1);
        c_array1 = PDFColorFactory.getColorVector(rc, color1);
        c_array2 = PDFColorFactory.getColorVector(rc, color2);

        // An exponent of 1 makes the interpolation linear between the two colour vectors.
        fInterp = new ExponentialInterpolationFunction(null, null, c_array1, c_array2, e_value);
        addObjectForLaterRendering(fInterp);
        /// this function is one of the elements to stitch together
        everyCombinedFunctionTogether.push_back(fInterp);
      }

      // For the stitching function to be valid, bounds must hold one fewer entry than the number
      // of functions.
      f = new StitchingFunction(null, null, everyCombinedFunctionTogether, bounds, null);
      addObjectForLaterRendering(f);

      /// Create appropriate radial shading using the stitched function
      RadialShadingPattern gradient = new RadialShadingPattern(null, null, false, coords, null, f, null);

      addObjectForLaterRendering(gradient);
      resources.add("Shading", gradient);

      /// Create the appropriate pattern
      ComplexPattern complex_pattern = new SmoothShadingPattern(gradient, null, null, null);
      // A gstate number of 0 means no opacity, so no ExtGState is attached.
      if (opacity_gstate_number != 0)
      {
        complex_pattern.addEntry(Names.EXTGSTATE, new IndirectReferenceStub(opacity_gstate_number));
      }

      resources.add("Pattern", complex_pattern);
      addObjectForLaterRendering(complex_pattern);
      return complex_pattern;
    }

    public ComplexPattern createNewLinearGradient(ResourceUsage resources, ExtendedList<object> colors, ExtendedList<float> bounds,
        AxialCoordinates coords, ExtendedList<float> positions, FPDFObjectNum opacity_gstate_number)
    {
      /// need a pdf exponential function between each colour and perhaps a stitching function
      /// need to know the output colorspace to test whether the incoming colors are in the same space
      /// start of easy test case of only two colors....
      AbstractFunction f, fInterp;
      float[]? c_array1 = null, c_array2 = null;
      double e_value = 1.0f;
      int i;
      /// if test_size is 1 then there are two functions - fpos and fupright
      /// if test_size is 2 then there are three functions - fpos, fmid, and fpos etc.
      int test_size = colors.size() - 1;
      ExtendedList<object> everyCombinedFunctionTogether = new ExtendedList<object>();
      for (i = 0; i < test_size; i++)
      {
        FOColour color1 = (FOColour)colors.getAt(i);
        FOColour color2 = (FOColour)colors.getAt(i + 1);
        c_array1 = PDFColorFactory.getColorVector(rc, color1);
        c_array2 = PDFColorFactory.getColorVector(rc, color2);

        fInterp = new ExponentialInterpolationFunction(null, null, c_array1, c_array2, e_value);
        addObjectForLaterRendering(fInterp);
        /// this function is one of the elements to stitch together
        everyCombinedFunctionTogether.push_back(fInterp);
      }

      f = new StitchingFunction(null, null, everyCombinedFunctionTogether, bounds, null);
      addObjectForLaterRendering(f);

      /// Create appropriate axial shading using the stitched function
      float leftStop = 0f, rightStop = 0f;
      if (positions != null)
      {
        if (positions.size() > 0)
        {
          leftStop = positions.getAt(0);
        }
        if (positions.size() > 1)
        {
          rightStop = 1f - positions.getAt(1);
        }
      }
      // Both stops are reset to zero here, so the position-based changes to the axis below never
      // run.
      leftStop = 0f;
      rightStop = 0f;
      float x2 = coords.x2;
      if (Math.Abs(leftStop) > 0.001f)
      {
        coords.x1 += x2 * leftStop;
      }
      if (Math.Abs(rightStop) > 0.001f)
      {
        coords.x2 -= x2 * rightStop;
      }

      AxialShadingPattern gradient = new AxialShadingPattern(null, null, false, coords, null, f, null);
      // Only the axial shading is given the document colour space; the radial one is built without
      // it.
      gradient.setColorSpace(rc.getDocumentColorSpace());
      addObjectForLaterRendering(gradient);
      resources.add("Shading", gradient);

      /// Create the appropriate pattern
      ComplexPattern complex_pattern = new SmoothShadingPattern(gradient, null, null, null);
      if (opacity_gstate_number != 0)
      {
        complex_pattern.addEntry(Names.EXTGSTATE, new IndirectReferenceStub(opacity_gstate_number));
      }

      resources.add("Pattern", complex_pattern);
      addObjectForLaterRendering(complex_pattern);
      return complex_pattern;
    }

    private void addObjectForLaterRendering(PDFObject? obj)
    {
      // Objects get a number here if they do not have one yet, and are written later from the list
      // returned by getMathObjects.
      if (obj != null)
      {
        obj.setNumberIfZero(rc);
        _mathObjects.push_back(obj);
      }
    }

    public ExtendedList<object> getMathObjects()
    {
      return _mathObjects;
    }

    public void addAnnotationForWritingAfterDeferredLines(FAnnotation annotation)
    {
      AnnnotationsForWritingAfterDeferredLines.Add(annotation);
    }

    private void generateDeferredHyperlinks(FRenderingContext rc)
    {
      if (AnnnotationsForWritingAfterDeferredLines == null)
      {
        return;
      }

      foreach (FAnnotation annotation in AnnnotationsForWritingAfterDeferredLines)
      {
        annotation.makePDFObjects(rc, m_unwrittenObjects);
      }
    }

    private void generateOpenActionObject(FRenderingContext rc)
    {
      JavascriptCodeBlock js_block = rc.getJavascriptCodeBlock();
      // A null or empty script produces no OpenAction entry.
      if (js_block == null || js_block.code == null || js_block.code.Length < 1)
      {
        return;
      }

      PDFDictionary open_action_object = new PDFDictionary();
      open_action_object.setNumberIfZero(rc.getObjectNumberer());
      addEntry(Names.OPENACTION, new IndirectReference(open_action_object));
      open_action_object.addEntry(Names.S, Names.JAVASCRIPT);
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < js_block.code.Length; i++)
      {
        char ch = js_block.code[i];
        // Each parenthesis is appended unchanged, so the script string passes through exactly as
        // given.
        if (ch == '(')
        {
          sb.Append("(");
        }
        else if (ch == ')')
        {
          sb.Append(")");
        }
        else
        {
          sb.Append(ch);
        }
      }
      string js = sb.ToString();
      open_action_object.addEntry(Names.JS, new PrimitiveString(open_action_object, js));
      m_unwrittenObjects.push_back(new RenderedObject(rc, open_action_object));
    }

    public void writeUnwrittenObjects(bool endOfFile)
    {
      ExtendedList<object> candidates = null;
      if (endOfFile)
      {
        /// The to-be-written-object list should now be empty anyway - 
        candidates = new ExtendedList<object>(this.m_unwrittenObjects);
        m_unwrittenObjects.clear();
      }
      else
      {
        // During the job only objects the page tree reports as ready are written; the rest wait
        // for the end of the file.
        candidates = this.PageTree.getFlushableRenderedObjects();
      }

      /// should always write something or there is no point in calling this
      if (!ExtendedList<object>.empty(candidates))
      {
        /// Now both sets of things have got to be written out.
        /// Also write them out if the catalog is written out as that means that the
        /// entire file must be written out - note that the catalog should always be
        /// written at the end as it has the pagetree in it

        foreach (RenderedObject ro in candidates)
        {
          this.flushRenderedObjectToDisk(ro);
        }

        /// Remember all the written objects
        {
          // The map stops objects that were already written from being added to the written list a
          // second time, although they are still written to the output again above.
          ExtendedMap<object, object> written = new ExtendedMap<object, object>();
          foreach (RenderedObject already_written in this.m_writtenObjects)
          {
            written.Add(already_written, already_written);
          }
          foreach (RenderedObject candidate in candidates)
          {
            if (!written.ContainsKey(candidate))
            {
              this.m_writtenObjects.push_back(candidate);
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes the rendered objects and remembers them until the end of the file has been written.
    /// The objects that are written are those that can be written at any time.
    /// Wrappers e.g. the catalog that wrap objects that cannot be written yet are not written although
    /// can also be treated as rendered objects.
    /// Then we can call the top level object for rendering e.g. for the document it is the catalog,
    /// and then the renderer will not re-write these things.
    /// </summary>
    /// <param name="candidates"></param>
    public void writeRenderedObjectsAndRememberThem(ExtendedList<object> candidates)
    {
      if (candidates == null)
      {
        return;
      }
      foreach (RenderedObject candidate in candidates)
      {
        this.flushRenderedObjectToDisk(candidate);
        m_writtenObjects.push_back(candidate);
      }
    }

    private void flushRenderedObjectToDisk(RenderedObject? ro)
    {
      if (ro == null)
      {
        return;
      }
      // The offset has to be recorded before the bytes are written, because the cross-reference
      // table needs the position where each object starts.
      ro.setOffset(rc.getOffset());
      byte[] result = ro.getContent();
      // An object with no content is not written and is not freed, but its offset is still set.
      if (result != null && result.Length > 0)
      {
        rc.write(result);
        ro.free();              // will clean up dependencies
      }
    }

    public NamedExtendedGraphicsState createGStateToWrapImage(FRenderingContext rc,
            ResourceUsage resources, int alphaValue, bool stroking)
    {
      // Behaves the same as createNewGState; the resources argument is not used.
      FPDFObjectNum gstateObjectNum = rc.getNext();
      GStateForSettingAlpha result = new GStateForSettingAlpha(gstateObjectNum, alphaValue, stroking);
      result.setNumber(gstateObjectNum);
      this.addObjectForLaterRendering(result);
      return result;
    }

    public void setupDefaultICCColorSpace(FRenderingContext rc)
    {
      /// The default ICC Colorspace dictionary
      _default_icc_colorspace.add(Names.ICCBASED);
      _default_icc_colorspace.add(new IndirectReference(_default_icc_profile_stream));
      /// And the stream dictionary
      _default_icc_profile_stream.addEntry(Names.N, new PrimitiveInteger(3));  /// RGB
      /// try to get color profile from assembly resource
      MemoryStream arr = new MemoryStream();
      byte[] buffer = new byte[10240];
      Assembly? assy = this.GetType().Assembly;
      // The resource name depends on the assembly's default namespace, so each known build name is
      // tried in turn.
      Stream? st = assy.GetManifestResourceStream("xslfo.sRGB_Color_Space_Profile.icm");
      if (st == null)
      {
        st = assy.GetManifestResourceStream("sRGB_Color_Space_Profile.icm");
      }
      if (st == null)
      {
        st = assy.GetManifestResourceStream("IbexDotnetCore.sRGB_Color_Space_Profile.icm");
      }
      if (st == null)
      {
        st = assy.GetManifestResourceStream("IbexLibNet6.sRGB_Color_Space_Profile.icm");
      }
      if (st == null)
      {
        st = assy.GetManifestResourceStream("ibexlibnet6.sRGB_Color_Space_Profile.icm");
      }
      if (st == null)
      {
        st = assy.GetManifestResourceStream("IbexLibNet480.sRGB_Color_Space_Profile.icm");
      }
      if (st == null)
      {
        st = assy.GetManifestResourceStream("ibexlibnet480.sRGB_Color_Space_Profile.icm");
      }
      // If no profile is found, the colour space array is already filled but the stream stays
      // empty and no object numbers are passed to the rendering context.
      if (st == null)
      {
        Logger.getLogger().severe("cannot load resource sRGB_Color_Space_Profile.icm");
        return;
      }

      int bytesRead;
      while ((bytesRead = st.Read(buffer, 0, buffer.Length)) > 0)
      {
        arr.Write(buffer, 0, bytesRead);
      }

      st.Close();

      byte[] color_profile_as_binary_array = arr.ToArray();
      if (color_profile_as_binary_array != null)
      {
        if (rc.Settings.Verbose)
        {
          Logger.getLogger().info("uncompressed size of color profile file is " + color_profile_as_binary_array.Length);
        }
      }

      _default_icc_profile_stream.append(color_profile_as_binary_array);

      rc.setColorSpaceMainObjectNumber(_default_icc_colorspace.getNumber())
          .setColorSpaceStreamObjectNumber(_default_icc_profile_stream.getNumber());
    }

    private bool UpdateProducerIsTrue()
    {
      FPDFANode? pdfa_node = this.rc.getPDFANode();
      if (pdfa_node == null)
      {
        return false;
      }
      // The producer is updated only when update-producer is set directly on the node with the
      // exact value "true".
      if (!pdfa_node.GetHasPropertyNotInherited(Ids.XMP_UPDATE_PRODUCER))
      {
        return false;
      }
      string candidate = pdfa_node.get(Ids.XMP_UPDATE_PRODUCER).getSpecifiedWithUnits();
      if ("true".Equals(candidate))
      {
        return true;
      }
      return false;
    }

    private PDFDictionary? GeneratePDFAMetadata()
    {
      /// Generate the metadata stream containing XMP PDF-A information
      this._metadata = new Metadata(rc.getNext(), never_compress: true);

      /*
        <?xpacket begin="\uFEFF" id="W5M0MpCehiHzreSzNTczkc9d"?>
        <?xpacket end="w"?>
      */
      StringBuilder sb = new StringBuilder();
      sb.Append("<?xpacket ");
      sb.Append("begin=\"\uFEFF\"");
      // The xpacket begin attribute holds a byte order mark, and the id is the fixed value that
      // XMP packet headers use.
      sb.Append(" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>");

      FPDFANode? pdfa_node = this.rc.getPDFANode();
      if (pdfa_node != null)
      {
        /// Missing then XML part is not added - likely also embedding PDFUA data
        string? pdfa_metadata = pdfa_node.GetPDFAMetadata();
        // Without PDF/A metadata text, only the packet wrapper and padding are written.
        if (!StringHelper.empty(pdfa_metadata))
        {
          MetadataHelper dh = new MetadataHelper(rc);
          dh.setContent(pdfa_metadata);
          dh.initialiseDOM();
          {
            bool update_creation_date = true;
            /// But can be suppressed by the ibex:pdfa property
            if (pdfa_node.GetHasPropertyNotInherited(Ids.XMP_UPDATE_CREATION_DATE))
            {
              string? update_creation_date_value = pdfa_node.get(Ids.XMP_UPDATE_CREATION_DATE).getSpecifiedWithUnits();
              if ("false".Equals(update_creation_date_value))
              {
                update_creation_date = false;
              }
            }
            if (update_creation_date)
            {
              dh.updateCreationDate();
            }
          }
          {
            bool update_modification_date = true;
            /// But can be suppressed by the ibex:pdfa property
            if (pdfa_node.GetHasPropertyNotInherited(Ids.XMP_UPDATE_MODIFICATION_DATE))
            {
              string? update_modification_date_value = pdfa_node.get(Ids.XMP_UPDATE_MODIFICATION_DATE).getSpecifiedWithUnits();
              if ("false".Equals(update_modification_date_value))
              {
                update_modification_date = false;
              }
            }
            if (update_modification_date)
            {
              dh.updateModificationDate();
            }
          }

          /// Conditionally update producer
          bool update_producer_to_be_true = this.UpdateProducerIsTrue();
          bool metadata_file_contained_pdf_producer_element = dh.PDFProducerElementExists();
          // An explicit request always rewrites the producer; otherwise a producer already in the
          // XMP is kept and used as the source, and when there is none the default producer is
          // written.
          if (update_producer_to_be_true)
          {
            dh.updateProducer();
            this.rc.ProducerSource = EProducerSource.Default;
          }
          else if (metadata_file_contained_pdf_producer_element)
          {
            this.rc.ProducerSource = EProducerSource.XMP;
          }
          else
          {
            dh.updateProducer();
            this.rc.ProducerSource = EProducerSource.Default;
          }

          (bool bTitleExists, string Title) = dh.getTitleFromMetadataXML();
          this.rc.bTitleExistsInMetadata = bTitleExists;
          this.rc.TitleFromMetadata = Title;

          /// Get the author from the metadata for incorporation in the Producer string later
          if (dh.getIsAuthorInXML())
          {
            this.rc.setAuthorLoadedFromMetadata(true);
          }
          /// Get the subject from the metadata for incorporation in the Producer string later
          if (dh.getSubjectIsInXML())
          {
            this.rc.setSubjectLoadedFromMetadata(true);
          }

          string result = dh.getContent();

          sb.Append(result);
        }
      }

      // The padding lets the XMP be edited in place later without moving the rest of the file.
      sb.Append(' ', 4096); /// Padding - not 2040 because Ghostscript fix for PDIT70 would fail to find rdf:RDF
      sb.Append('\n');
      sb.Append("<?xpacket end=\"w\"?>");

      byte[] content = ByteHelper.getBytesUTF8(sb.ToString());
      this._metadata.append(content);

      // MarkInfo with Marked set to true declares that the document is tagged.
      PDFDictionary mark_info = new PDFDictionary(this.rc.getNext());
      mark_info.addEntry(Names.MARKED, PrimitiveBoolean.True);

      return mark_info;
    }

    public void generateEmbeddedFiles()
    {
      ExtendedList<object> embedded_files = rc.getEmbeddedFiles();
      if (ExtendedList<object>.empty(embedded_files))
      {
        return;
      }

      // A sorted list is used because the entries of a name tree's Names array must be in key
      // order.
      IbexSortedList embedded_names_dictionary = new IbexSortedList();

      foreach (EmbeddedFileNode fonode in embedded_files)
      {
        // Attachments without a src are logged and skipped, so the loop continues with the next
        // one.
        if (!fonode.GetHasPropertyNotInherited(Ids.SRC))
        {
          Logger.getLogger().severe("ibex:attach element has no src attribute");
          continue;
        }
        string path = fonode.get(Ids.SRC).getSpecifiedWithUnits();
        byte[] content = null;
        try
        {
          DataLoader loader = new DataLoader();
          content = loader.getAnyDataFromURL(rc, path);
          // A null result or an empty file is skipped silently, without any log message.
          if (content == null)
          {
            continue;
          }
        }
        catch (Exception e)
        {
          Logger.getLogger().severe("ibex:attach element: exception opening file \"" + path + "\"" + e.Message);
          continue;
        }

        if (content == null || content.Length < 1)
        {
          continue;
        }

        /// Stream dictionary
        PDFDictionaryWithStream streamdict = new PDFDictionaryWithStream(rc.getNext());
        bool compress = true; // can never be false
        // DL and Params Size record the original length before compression, while Length records
        // the compressed size.
        int dl = content.Length;
        if (compress)
        {
          content = Flate.compress(content);
          streamdict.addEntry(Names.FILTER, Names.FLATEDECODE);
        }
        if (fonode.GetHasPropertyNotInherited(Ids.MIME_TYPE))
        {
          string mime_type = fonode.get(Ids.MIME_TYPE).getSpecifiedWithUnits();
          // The MIME type is written as a PDF name in the stream's Subtype.
          streamdict.addEntry(Names.SUBTYPE, new Name(mime_type));
        }
        streamdict.append(content);

        /// The Params dictionary 
        streamdict.addEntry(Names.DL, new PrimitiveInteger(dl));
        streamdict.addEntry(Names.LENGTH, new PrimitiveInteger(content.Length));
        FPrimitiveDictionary args = new FPrimitiveDictionary();
        args.addEntry(Names.SIZE, new PrimitiveInteger(dl));
        streamdict.addEntry(Names.PARAMS, args);

        m_unwrittenObjects.push_back(new RenderedObject(rc, streamdict));

        /// F is intended to be used with DOS
        PDFDictionary embedded_file_stream_dictionary = new PDFDictionary(rc.getNext());
        embedded_file_stream_dictionary.addEntry(Names.TYPE, Names.FILESPEC);
        FPrimitiveDictionary ef = new FPrimitiveDictionary();
        ef.addEntry(Names.F, new IndirectReference(streamdict));
        embedded_file_stream_dictionary.addEntry(Names.EF, ef);
        string filename = path;
        // The display file name comes from dc-title when it is set; otherwise the source path is
        // used as the name.
        if (fonode.GetHasPropertyNotInherited(Ids.TITLE))
        {
          filename = fonode.get(Ids.TITLE).getSpecifiedWithUnits();
        }
        PrimitiveString filename_as_string = PrimitiveFactory.makeString(filename, rc.getDocument(), this);
        embedded_file_stream_dictionary.addEntry(Names.F, filename_as_string);
        embedded_file_stream_dictionary.addEntry(Names.UF, filename_as_string);
        string description = path;  /// in case we do not have a description
        if (!fonode.GetHasPropertyNotInherited(Ids.DESCRIPTION))
        {
          description = "";
        }
        else
        {
          description = fonode.get(Ids.DESCRIPTION).getSpecifiedWithUnits();
        }
        embedded_file_stream_dictionary.addEntry(Names.DESC, PrimitiveFactory.makeString(
            description, rc.getDocument(), this));
        m_unwrittenObjects.push_back(new RenderedObject(rc, embedded_file_stream_dictionary));

        /// Map of name to object in the names dictionary of the catalog
        IndirectReference ir = new IndirectReference(embedded_file_stream_dictionary);
        // The file name is the key in the sorted list, so two attachments with the same name clash
        // there.
        embedded_names_dictionary.Add(filename, ir);
        if (fonode.GetHasPropertyNotInherited(Ids.ID))
        {
          string attach_id = fonode.id();
          this.rc.storeEmbeddedFileId(attach_id, embedded_file_stream_dictionary);
        }
      }
      // This dictionary is created even if every attachment was skipped, in which case its Names
      // array is empty.
      this._embedded_file_dictionary = new PDFDictionary(rc.getNext());
      PrimitiveArrayExpandable names = new PrimitiveArrayExpandable();
      foreach (KeyValuePair<object, object> kvp in embedded_names_dictionary)
      {
        PrimitiveString ps = PrimitiveFactory.makeStringUnicode((string)kvp.Key, rc.getDocument(), this);
        IndirectReference ir = (IndirectReference)kvp.Value;
        names.add(ps);
        names.add(ir);
      }
      this._embedded_file_dictionary.addEntry(Names.NAMES, names);
      /// Add the embedded file dictionary to the things that must be rendered
      m_unwrittenObjects.push_back(new RenderedObject(rc, this._embedded_file_dictionary));
    }

    private PDFDictionary GeneratePDFUAMetadata()
    {
      /// Generate the metadata stream containing XMP PDF-UA-1 information
      this._metadata = new Metadata(rc.getNext(), never_compress: true); /// imported to avoid compression
      /// Key in dictionary
      this._metadata.addEntry(Names.SUBTYPE, Names.XML);
      /*
        <?xpacket begin="\uFEFF" id="W5M0MpCehiHzreSzNTczkc9d"?>
        <?xpacket end="w"?>
      */
      StringBuilder sb = new StringBuilder();
      sb.Append("<?xpacket ");
      sb.Append("begin=\"\uFEFF\"");
      sb.Append(" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n");

      FPDFUANode? pdfua_node = this.rc.PDFUANode;
      if (pdfua_node != null && !StringHelper.empty(pdfua_node.Metadata))
      {
        MetadataHelper dh = new MetadataHelper(rc);
        dh.setContent(pdfua_node.Metadata);
        dh.initialiseDOM();
        // The empty branch means that an explicit "false" suppresses the date update; any other
        // case updates it.
        if (pdfua_node.GetHasPropertyNotInherited(Ids.XMP_UPDATE_CREATION_DATE) &&
            "false".Equals(pdfua_node.get(Ids.XMP_UPDATE_CREATION_DATE).getSpecifiedWithUnits()))
        {
        }
        else
        {
          dh.updateCreationDate();
        }
        if (pdfua_node.GetHasPropertyNotInherited(Ids.XMP_UPDATE_MODIFICATION_DATE) &&
            "false".Equals(pdfua_node.get(Ids.XMP_UPDATE_MODIFICATION_DATE).getSpecifiedWithUnits()))
        {
        }
        else
        {
          dh.updateModificationDate();
        }

        (bool bTitleExists, string Title) = dh.getTitleFromMetadataXML();
        this.rc.bTitleExistsInMetadata = bTitleExists;
        this.rc.TitleFromMetadata = Title;

        string result = dh.getContent();

        sb.Append(result);
      }

      sb.Append(' ', 4096); /// Padding - not 2040 because Ghostscript fix for PDIT70 would fail to find rdf:RDF
      sb.Append('\n');
      sb.Append("<?xpacket end=\"w\"?>");

      byte[] content = ByteHelper.getBytesUTF8(sb.ToString());
      this._metadata.append(content);

      PDFDictionary dictionary = new PDFDictionary(rc.getNext());
      dictionary.addEntry(Names.MARKED, PrimitiveBoolean.True);

      return dictionary;
    }

    /// <summary>
    /// Generate the deferred lines in a save and restore graphics state block.
    /// Creates an XObject for each line.
    /// We must apply all the transformations ourselves as deferred lines are, by their
    /// very definition, rendered in a second pass perpendicular to the current transformations.
    /// Deferred lines are created for headers and footers, floats and footnotes.
    /// </summary>
    /// <param name="rc"></param>
    public void GenerateDeferredObjects(FRenderingContext rc)
    {
      if (DeferredLines == null || DeferredLines.Count == 0)
      {
        return;
      }
      // This flag tells the rest of the renderer that the second pass for deferred lines has
      // started.
      rc.bHaveStartedRenderingDeferredLines = true;

      /// these two stacks are not assured - do not write anything for which there is 
      /// not a correct area and transformation in the stacks
      AreaStack aa = new AreaStack();
      TransformationStack t = new TransformationStack();
      // Deferred lines bring their own transforms, so the stack starts from the identity rather
      // than from any page state.
      t.pushIdentity(null);

      /// Each line is an XObject
      DeferredLineXObjectWriter lw = new DeferredLineXObjectWriter();

      /// Write out each line. Any txt attribute elements will now have their contents replaced with
      /// the actual link text - which may only be known AFTER the referenced pages have been rendered

      // pass 1 : update all FOcustompagenumbercitation objects that we can
      foreach (FDeferredLine dl in DeferredLines)
      {
        FFOLine fol = dl.getLine();
        foreach (FInlineLevelNode ilcn in fol)
        {
          if (ilcn is FOCustomPageNumberCitation_InsertCurrentValue)
          {
            ilcn.setParent(fol);
            FOCustomPageNumberCitation_InsertCurrentValue fx =
                (FOCustomPageNumberCitation_InsertCurrentValue)ilcn;
            fx.setHasDynamicContent(true);
            fx.UpdateDynamicContent(rc);
          }
        }
      }

      // pass 2 : replace page max values
      foreach (FDeferredLine dl in DeferredLines)
      {
        FFOLine fol = dl.getLine();
        foreach (FInlineLevelNode ilcn in fol)
        {
          if (ilcn is FOCustomPageNumberCitation_InsertMaxValue foxlimit)
          {
            ilcn.setParent(fol);
            foxlimit.setHasDynamicContent(true);
            foxlimit.UpdateDynamicContent(rc);
          }
        }
      }

      foreach (FDeferredLine dl in DeferredLines)
      {
        /// Must not change the transformation matrix for this line, it must be ready for
        /// the start of the deferred line
        t.push(dl.getTransform());

        bool related_link_was_resolved = true;
        lw.write(rc, aa, t, dl, related_link_was_resolved);
        /// and must be restored for
        t.pop();

        /// Make free all the contents of the lines (the glyphblocks) now that they
        /// will never be needed again. Remove at end of each page?
        dl.clearLine();
      }
    }

    public void addDeferredLine(FDeferredLine deferred_line)
    {
      DeferredLines.Add(deferred_line);
    }

  }
}
