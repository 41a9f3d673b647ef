/*
 * Builds the PDF page dictionary for one logical page, together with its content stream, resources
 * and annotation array. Drawing items, text runs, clip pushes and pops, and marked-content markers
 * are queued per z-index through the add methods. Clip pushes are copied into every list open at
 * the time and into lists created later. makePDFObjects runs the region writers, then writes the
 * lists in ascending z-index into one content stream, batching sorted text runs that share font,
 * size and y into single text objects. The same lists supply the resources, and the page goes into
 * the output list after its content objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.imageloaders;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf
{
    /// <summary>
    /// Derives from PDFDictionary, so the page's own entries (Type, Tabs, Resources, MediaBox,
    /// Contents, Parent and the rest) are added straight onto this object with addEntry. The page
    /// itself is pushed onto the output list as a RenderedObject.
    /// </summary>
    internal class PDFPage : PDFDictionary
    {
        /// <summary>
        /// Set of ids for which addEmptyTextObject has queued a run. It is created on first use, so
        /// it stays null on pages without such runs, and emptyTextObjectExistsForId has to allow
        /// for that.
        /// </summary>
        ExtendedMap<object, object> _emptyTextObjectsById;
        /// <summary>
        /// Created only by populateResourcesDictionary when rendering PDF/X. While it is null,
        /// makePDFObjects and addExtendedGraphicsStateToUnwritten emit nothing for it.
        /// </summary>
        private ExtendedGraphicsState _extendedGraphicsState;
        private readonly FRenderingContext _rc;

        /// <summary>
        /// Sets only the fixed entries of the page. The context is kept because addFields reads the
        /// digital signature field from it. The source page is not stored: makePDFObjects reads the
        /// logical page from the context it is given.
        /// </summary>
        public PDFPage(FLogicalPage source, FRenderingContext rc)
        {
            _rc = rc;
            addEntry(Names.TYPE, Names.PAGE);
            if (rc.CreatingPDFUA())
            {
                addEntry(Names.TABS, Names.S); // logical struct order
            }
        }

        /// <summary>
        /// Clip pushes that are currently open, in push order. getWriteablesForZIndex seeds each
        /// list it creates from this stack, and a PDFClippingRectPop removes the top entry.
        /// </summary>
        System.Collections.Stack _clipping_region_stack = new System.Collections.Stack();

        // management of resources dictionary
        private ResourcesDictionary _resourcesDictionary = new ResourcesDictionary();
        /// <summary>
        /// Maps XObject names to indirect references for bitmap, vector, nested and
        /// transparency-group XObjects. Each of the dictionaries here goes into the resources under
        /// its key only when it is not empty.
        /// </summary>
        private FPrimitiveDictionary _xobject_dictionary = new FPrimitiveDictionary();
        /// <summary>
        /// Pattern and shading names come from vector images' XObjects, and each one is numbered
        /// before it is referenced.
        /// </summary>
        private FPrimitiveDictionary _patternResources = new FPrimitiveDictionary();
        private FPrimitiveDictionary _shadingDictionary = new FPrimitiveDictionary();
        /// <summary>
        /// Holds the PDF/X overprint graphics state and any named graphics states attached to
        /// bitmap images.
        /// </summary>
        private FPrimitiveDictionary _gstateDictionary = new FPrimitiveDictionary();

        public ResourcesDictionary getResourcesDictionary()
        {
            return _resourcesDictionary; // used to write link and jump actions to formatting object links
        }

        public FRenderingContext getRC()
        {
            return _rc; // used to write link and jump actions to formatting object links
        }

        /// <summary>
        /// Make PDF objects corresponding to the logical objects (e.g. AreaTrees objects) on a page
        /// </summary>
        /// <param name="rc">renderer context</param>
        /// <param name="objs">list to add PDF objects corresponding to logical ones</param>
        /// <param name="parent">PDFObject which is the parent of this page in the PDF document tree</param>
        public void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs, PDFObject parent)
        {
            // The adapter is built from the context and this page, and it is handed to every
            // writer call below. Each of those calls passes pass1 = true and EPassType.Normal.
            WriterAdapter w = new WriterAdapter(rc, this);

            FLogicalPage page = rc.GetLogicalPage();
            PageReferenceArea pra = page.getPageReferenceArea();
            DocumentBase doc = rc.getDocument();
            AreaStack astack = new AreaStack();
            // The area stack starts with the page and is popped once the regions are written, so
            // the page is the outermost area while the writers run.
            astack.push(page);

            // transforms
            TransformationStack ts = new TransformationStack();
            ts.pushIdentity(page); // Identify of page
            bool pass1 = true;
            // Ids and index keys of the page reference area are collected only when that area has
            // its own ID property, not an inherited one.
            if (pra != null && pra.GetHasPropertyNotInherited(Ids.ID))
            {
                RegionWriter rw = new RegionWriter();
                rw.CollectIdsAndIndexKeys(w, astack, ts, pra, pass1);
            }

            // Collect named destinations for doc root
            if (doc != null)
            {
                // Runs before the early return below, so named destinations for the document root
                // are gathered even for a page with no viewport or reference area.
                PDFRootWriter rw = new PDFRootWriter();
                rw.Write(w, astack, ts, doc, pass1, EPassType.Normal);
            }

            PageViewportArea pva = page.getPageViewportArea();

            // Without both areas the method returns before any content stream, resources or page
            // dictionary is made, and nothing is added to objs.
            if (pva == null || pra == null)
            {
                return;
            }
            

            // Transforms are pushed outermost first: page viewport allocation, then region
            // allocation, then region content. Each one is built with the current stack passed in.
            // The three pops after region writing mirror these pushes, which leaves only the
            // identity on ts.
            FTransform allocation_transform = TransformationHelper.makeAllocationTransform(ts, pva);
            ts.push(allocation_transform);

            // page background goes on each page
            if (page.GetHasPropertyNotInherited(Ids.BACKGROUND_COLOR))
            {
                page.calcBackgroundTraits();
                bool only_the_MCID_of_the_topmost_block = false; // whole background is single structure element
                // The viewport's allocation and content sizes are copied onto the page before
                // WriteBackground. The background is written under the page allocation transform
                // only, before the region transforms are pushed.
                page.allocation_block_progression_dimension = pva.allocation_block_progression_dimension;
                page.allocation_ipd = pva.allocation_ipd;
                page.content_block_progression_dimension = pva.content_block_progression_dimension;
                page.content_ipd = pva.content_ipd;
                w.WriteBackground(astack, ts, page, only_the_MCID_of_the_topmost_block, pass1);
            }

            FTransform region_allocation_transform = TransformationHelper.makeAllocationTransform(ts, pra);
            ts.push(region_allocation_transform);
            FTransform region_content_transform = TransformationHelper.makeContentTransform(ts, pra);
            ts.push(region_content_transform);
            ExtendedList<object> usedRegions = page.getUsedRegions();
            WriterFactory.WriteEnumerable(w, astack, ts, usedRegions, pass1, EPassType.Normal);
            ts.pop(); // Remove transform for content within region viewport area
            ts.pop(); // Remove transform for region viewport area
            ts.pop(); // Remove transform that contains allocation area of page
            astack.pop();

            // Annotation corners are fixed from their placement records after all regions are
            // written and before makePDFObjectsForAnnotations references the annotations.
            ReleaseWordsHeldByTextObjectPlacementRecords(rc);

            ProcSet procset = new ProcSet(); // procset indicates which resources are used on this page

            // The content is written from WriteablesByZIndex before populateResourcesDictionary
            // gathers fonts and XObjects from the same lists.
            PDFDictionaryWithStream contentObject = makePageContent(rc, procset);

            // One collection gathers the fonts used across all z-index lists and then writes those
            // not yet written.
            UsedFontCollection usedFonts = new UsedFontCollection();

            populateResourcesDictionary(rc, procset, usedFonts);

            if (procset.size() > 0)
            {
                _resourcesDictionary.addEntry(Names.PROCSET, procset);
            }

            // An empty resources dictionary is left off the page. For example, a page with no
            // fonts, images, patterns, shadings or graphics states that is not PDF/X and has no
            // default ICC color space.
            if (!_resourcesDictionary.getIsEmpty())
            {
                addEntry(Names.RESOURCES, _resourcesDictionary);
            }

            // Order in objs: the PDF/X graphics state if one was made, then the content stream,
            // then the annotation array, and the page dictionary last.
            if (_extendedGraphicsState != null)
            {
                objs.push_back(new RenderedObject(rc, _extendedGraphicsState));
            }

            objs.push_back(new RenderedObject(rc, contentObject));

            // annotations immediately follow theit page
            makePDFObjectsForAnnotations(rc, objs);

            writeUnwrittenFontsToObjectList(rc, usedFonts);

            // Create a "MediaBox" entry for Page (http://partners.adobe.com/public/developer/en/pdf/PDFReference16.pdf, Table 3.27)
            float[] box_dimension = new float[4];
            // The origin is fixed at 0,0, and the stored width and height are divided by 1000. For
            // example, 595000 by 842000 gives [0 0 595 842].
            box_dimension[0] = 0;
            box_dimension[1] = 0;
            box_dimension[2] = page.nonrotateablearea.width / 1000f;
            box_dimension[3] = page.nonrotateablearea.height / 1000f;
            this.addEntry(Names.MEDIABOX, new PrimitiveArrayOfFloats(box_dimension));

            if (rc.CreatingPDFUA())
            {
                // A PDF/UA page gets a StructParents key from the catalog's parent tree, looked up
                // by physical page number. Because the branches are exclusive, such a page gets no
                // BleedBox, TrimBox or transparency group.
                int StructParentsKey = rc.Catalog.ParentTree.GetKeyForPhysPageNumber(rc.getPageNumberPhysical());
                this.addEntry(Names.STRUCTPARENTS, new PrimitiveInteger(StructParentsKey));
            }
            else if (rc.CreatingPDFX() || rc.CreatingPDFA())
            {
                // PDF X  http://www.pdfa.org/userfiles/file/PDFX_1-3/PDF_X-1_2000_(ISO_15930-1_2001).pdf
                //   page 148
                // XMP
                // http://partners.adobe.com/public/developer/xmp/sdk/XMPspecification.pdf or http://www.prepressure.com/pdf/specifications/xmp-spec.htm
                //  Part 3, Storage in Files

                // Create a "BleedBox" entry for Page (http://partners.adobe.com/public/developer/en/pdf/PDFReference16.pdf, Table 3.27)
                float[] bleed_box_dimension = (float[])box_dimension.Clone();
                // Bleed widths move edges of the MediaBox copy inward: left raises x0, right
                // lowers x1, top lowers y1, bottom raises y0. On a 595 x 842 MediaBox with 3000 on
                // every side, the BleedBox is [3 3 592 839]. A zero width leaves that edge where
                // it is.
                int lhs = page.get(Ids.IBEX_BLEED_LEFT_WIDTH).getMps(page);
                int rhs = page.get(Ids.IBEX_BLEED_RIGHT_WIDTH).getMps(page);
                int top = page.get(Ids.IBEX_BLEED_TOP_WIDTH).getMps(page);
                int bottom = page.get(Ids.IBEX_BLEED_BOTTOM_WIDTH).getMps(page);

                if (lhs != 0)
                {
                    float bleedinset = lhs / 1000.0f;
                    bleed_box_dimension[0] += bleedinset;
                }

                if (rhs != 0)
                {
                    float bleedinset = rhs / 1000.0f;
                    bleed_box_dimension[2] -= bleedinset;
                }

                if (top != 0)
                {
                    float bleedinset = top / 1000.0f;
                    bleed_box_dimension[3] -= bleedinset;
                }

                if (bottom != 0)
                {
                    float bleedinset = bottom / 1000.0f;
                    // Index 1 is the lower y coordinate, so the "bottom" value moves y1 up. Likewise
                    // "top" is subtracted from index 3, the upper y.
                    bleed_box_dimension[1] += bleedinset;
                }

                this.addEntry(Names.BLEED_BOX, new PrimitiveArrayOfFloats(bleed_box_dimension));

                // Create a "TrimBox" entry for Page (http://partners.adobe.com/public/developer/en/pdf/PDFReference16.pdf, Table 3.27)
                float[] trim_box_dimension = (float[])bleed_box_dimension.Clone();
                // The TrimBox starts from the BleedBox, not the MediaBox, so trim widths are
                // measured from the bleed edges. Continuing the example, a left trim of 2000 gives
                // x0 = 3 + 2 = 5.
                lhs = page.get(Ids.IBEX_TRIM_LEFT_WIDTH).getMps(page);
                rhs = page.get(Ids.IBEX_TRIM_RIGHT_WIDTH).getMps(page);
                top = page.get(Ids.IBEX_TRIM_TOP_WIDTH).getMps(page);
                bottom = page.get(Ids.IBEX_TRIM_BOTTOM_WIDTH).getMps(page);

                if (lhs != 0)
                {
                    float trimbox = lhs / 1000.0f;
                    trim_box_dimension[0] += trimbox;
                }

                if (rhs != 0)
                {
                    float trimbox = rhs / 1000.0f;
                    trim_box_dimension[2] -= trimbox;
                }

                if (top != 0)
                {
                    float trimbox = top / 1000.0f;
                    trim_box_dimension[3] -= trimbox;
                }

                if (bottom != 0)
                {
                    float trimbox = bottom / 1000.0f;
                    trim_box_dimension[1] += trimbox;
                }

                this.addEntry(Names.TRIM_BOX, new PrimitiveArrayOfFloats(trim_box_dimension));
            }
            else if (rc.getTransparentImagesUsed())
            {
                // Reached only when the page is not PDF/UA, PDF/X or PDF/A and the context reports
                // transparent images. The page then gets a transparency group that references the
                // context's default color space, with isolation set.
                PDFGroupEntry pdfGroupEntry = new PDFGroupEntry();
                pdfGroupEntry.addEntry(Names.S, Names.TRANSPARENCY).addEntry(Names.CS, new IndirectReference(rc.getDefaultColorSpace())).addEntry(Names.I, PrimitiveBoolean.True).addEntry(Names.K, PrimitiveBoolean.True);
                pdfGroupEntry.addEntry(Names.K, PrimitiveBoolean.False);
                this.addEntry(Names.GROUP, pdfGroupEntry);
            }

            // The parent is the caller's page-tree node. Both entries are set just before the page
            // is pushed into objs.
            this.addEntry(Names.CONTENTS, new IndirectReference(contentObject));
            this.addEntry(Names.PARENT, new IndirectReference(parent));

            //  It is ACTUALLY important to write the child items BEFORE the page, otherwise
            // /StructParent indexes are allocated after the start of the structure tree so there are gaps in the structure
            //  IDs
            objs.push_back(new RenderedObject(rc, this));
            usedFonts.writeUnwrittenFontsToObjectList(rc);
        }

        /// <summary>
        /// Fills _resourcesDictionary from the PDF/X or color-space settings and from everything in
        /// the z-index lists. makePDFObjects calls it after the content stream is written. In PDF/X
        /// mode it also creates _extendedGraphicsState, which makePDFObjects then pushes into objs.
        /// </summary>
        public void populateResourcesDictionary(FRenderingContext rc, PrimitiveArrayExpandable procset, UsedFontCollection usedFonts)
        {
            if (rc.CreatingPDFX())
            {
                // The PDF/X state is numbered from the context and records whether overprint is on
                // for stroking and non-stroking operations, read from the page's properties. It is
                // referenced under the GS_PDFX name.
                _extendedGraphicsState = new ExtendedGraphicsState();
                _extendedGraphicsState.setNumber(rc.getNext());
                if (this.pdfxOverprintStroking(rc))
                {
                    _extendedGraphicsState.addEntry(Names.OVERPRINT_STROKING, PrimitiveBoolean.True);
                }
                else
                {
                    _extendedGraphicsState.addEntry(Names.OVERPRINT_STROKING, PrimitiveBoolean.False);
                }

                if (this.pdfxOverprintNonStroking(rc))
                {
                    _extendedGraphicsState.addEntry(Names.OVERPRINT_NON_STROKING, PrimitiveBoolean.True);
                }
                else
                {
                    _extendedGraphicsState.addEntry(Names.OVERPRINT_NON_STROKING, PrimitiveBoolean.False);
                }

                if (rc.CreatingPDFX())
                {
                    _gstateDictionary.addEntry(Names.GS_PDFX, new IndirectReference(_extendedGraphicsState));
                }

                _resourcesDictionary.addEntry(Names.EXTGSTATE, _gstateDictionary);
            }
            else
            {
                // Outside PDF/X, a default ICC color space from the catalog, when present, is
                // mapped under DefaultRGB. Without one, no ColorSpace entry is added.
                FPrimitiveDictionary colorSpaceResources = new FPrimitiveDictionary();
                PDFObject iccProfileObject = rc.getCatalog().getDefaultICCColorSpace();
                if (iccProfileObject != null)
                {
                    Name colorSpaceName = new Name("CS" + iccProfileObject.getNumber().Value.ToString());
                    colorSpaceName = Names.DEFAULTRGB;
                    colorSpaceResources.addEntry(colorSpaceName, new IndirectReference(iccProfileObject));
                    _resourcesDictionary.addEntry(Names.COLORSPACE, colorSpaceResources);
                }
            }
            // Fonts are gathered from every z-index list, so a font used only at one z-index is
            // still listed.
            foreach (KeyValuePair<int, ListOfWritables> pair in WriteablesByZIndex)
            {
                usedFonts.addFontsUsedByObjects(rc, pair.Value);
            }

            addImageReferencesToXObjectDictionary(rc, procset);

            if (!usedFonts.isEmpty())
            {
                // Dictionary of of Font and References to Font Info and Descriptor Objects

                _resourcesDictionary.addEntry(Names.FONT, usedFonts.makeDictionary(rc));
            }

            if (!_xobject_dictionary.getIsEmpty())
            {
                _resourcesDictionary.addEntry(Names.NAME_XOBJECT, _xobject_dictionary);
            }

            if (!_gstateDictionary.getIsEmpty())
            {
                _resourcesDictionary.addEntry(Names.EXTGSTATE, _gstateDictionary);
            }

            if (!_patternResources.getIsEmpty())
            {
                _resourcesDictionary.addEntry(Names.PATTERN, _patternResources);
            }

            if (!_shadingDictionary.getIsEmpty())
            {
                _resourcesDictionary.addEntry(Names.SHADING, _shadingDictionary);
            }

            // NB this must be after font, so that the procset used indicates fonts are used
            if (!procset.isEmpty())
            {
                _resourcesDictionary.addEntry(Names.PROCSET, procset);
            }
        }

        /// <summary>
        /// Make the content object as PDFStream, containing PDF operators for all objects and followed by q Q ops if
        /// count of saving and restoring graphic state does not match
        /// </summary>
        /// <param name="rc">FRenderingContext</param>
        /// <param name="procset">list of objects that inditcates which kinds of elements appear in this page's content </param>
        /// <returns></returns>
        public PDFDictionaryWithStream makePageContent(FRenderingContext rc, ProcSet procset)
        {
            // The stream object takes the next object number from the context immediately. The
            // document's color space is read and passed on to the writer.
            PDFDictionaryWithStream contentObject = new PDFDictionaryWithStream(rc.getNext());
            EDocumentColorSpace color_space = rc.getDocument().getDocumentColorSpace();

            WritePageContentOntoStream(rc, contentObject, procset, color_space);

            return contentObject;
        }

        /// <summary>
        /// Make annotation objects and annotation list for this page
        /// </summary>
        /// <param name="rc">FRenderingContext object</param>
        /// <param name="objs">list of objects</param>
        public void makePDFObjectsForAnnotations(FRenderingContext rc, ExtendedList<object> objs)
        {
            // Produces an Annots array only when the page has annotations or a digital signature
            // is enabled. Otherwise it returns without touching objs or the page.
            FLogicalPage page = rc.GetLogicalPage();
            ExtendedMap<int, FAnnotation> annotations = page.GetAnnotations();
            bool hasAnnotations = annotations != null && (annotations.Count > 0);
            bool isDigitalSignatureEnabled = page.isDigitalSignatureEnabled();
            if (!isDigitalSignatureEnabled && !hasAnnotations)
            {
                return;
            }
            // The array is numbered before use so that objs and the page's Annots entry can
            // reference it indirectly.
            PDFArrayExpandable anList = new PDFArrayExpandable();
            anList.setNumber(rc.getNext());

            if (hasAnnotations)
            {
                // copy the possible out of order entries
                ExtendedList<FAnnotation> copy_the_order = new ExtendedList<FAnnotation>();
                foreach (KeyValuePair<int, FAnnotation> pair in annotations)
                {
                    copy_the_order.push_back(pair.Value);
                }
                // sort on Id, which is the SAX order of the input.
                copy_the_order.Sort(new AnnotationComparer());
                foreach (FAnnotation annotation in copy_the_order)
                {
                    // Each annotation is numbered if it has no number yet, handed to the catalog
                    // to be written later, and referenced from the array in sorted order.
                    annotation.setNumberIfZero(rc);
                    rc.Catalog.addAnnotationForWritingAfterDeferredLines(annotation);
                    anList.add(new IndirectReference(annotation));
                }
            }

            // The signature field is appended after all annotations.
            if (isDigitalSignatureEnabled)
            {
                addFields(anList);
            }

            objs.push_back(new RenderedObject(rc, anList));

            // annotations are added to page dictionary
            this.addEntry(Names.ANNOTS, new IndirectReference(anList));
        }

        private void addFields(PDFArrayExpandable anList)
        {
            // Points the signature field's P entry back at this page and appends a reference built
            // from the field's number. The field itself is not pushed into objs here.
            PDFSignatureField pDFSignatureField = this._rc.getDigitalSignatureField();
            pDFSignatureField.addEntry(Names.P, new IndirectReference(this));
            anList.add(new NonZeroIndirectReference(pDFSignatureField.getNumber()));
        }

        /// <summary>
        /// Adds nothing when either argument is null or when no PDF/X graphics state exists. That
        /// is the case before populateResourcesDictionary has run, or on output that is not PDF/X.
        /// </summary>
        public void addExtendedGraphicsStateToUnwritten(FRenderingContext rc, ExtendedList<object> unwritten)
        {
            if (rc == null || unwritten == null)
            {
                return;
            }

            if (_extendedGraphicsState == null)
            {
                return;
            }

            unwritten.push_back(new RenderedObject(rc, _extendedGraphicsState));
        }

        public void writeUnwrittenFontsToObjectList(FRenderingContext rc, UsedFontCollection _usedFonts)
        {
            _usedFonts.writeUnwrittenFontsToObjectList(rc);
        }

        public FPrimitiveDictionary getXObjectDictionary()
        {
            return _xobject_dictionary;
        }

        /// <summary>
        /// Scans every z-index list for image invocations that have an XObject and registers each
        /// resource they use. Bitmaps add their XObject, extra objects and group wrapper. Vector
        /// images add their XObject, nested image XObjects, patterns, shadings and group wrapper.
        /// An invocation whose XObject is null is skipped entirely.
        /// </summary>
        private void addImageReferencesToXObjectDictionary(
            FRenderingContext rc,
            PrimitiveArrayExpandable procset)
        {
            // The flags make ImageC, ImageB and ImageI appear once in procset however many images
            // there are. All three are added together on the first image, bitmap or vector, that
            // has an XObject.
            bool procsetimagec = false;
            bool procsetimageb = false;
            bool procsetimagei = false;
            foreach (KeyValuePair<int, ListOfWritables> pair in WriteablesByZIndex)
            {
                ListOfWritables loRootWriteables = pair.Value;
                for (int i = 0; i < loRootWriteables.Count; i++)
                {
                    object o = loRootWriteables.getAt(i);
                    if (o is BitmapInvocation)
                    {
                        BitmapInvocation ii = (BitmapInvocation)o;
                        BitmapImageXObject bitmapImageXObject = (BitmapImageXObject)ii.getImageXObject();
                        if (bitmapImageXObject != null)
                        {
                            if (!procsetimagec)
                            {
                                procsetimagec = true;
                                procset.add(Names.IMAGEC);
                            }

                            if (!procsetimageb)
                            {
                                procsetimageb = true;
                                procset.add(Names.IMAGEB);
                            }

                            if (!procsetimagei)
                            {
                                procsetimagei = true;
                                procset.add(Names.IMAGEI);
                            }

                            _xobject_dictionary.addEntry(
                                bitmapImageXObject.getName(),
                                new IndirectReference(bitmapImageXObject));

                            // support for BitmapImageXObject wrapping the ImageXObject as well as SMask, ImageMask etc,
                            ExtendedList<object> additional_xobj_objects = bitmapImageXObject.getAdditionalObjects();
                            // Extra objects that are neither BitmapImageXObject nor
                            // NamedExtendedGraphicsState are ignored. Named graphics states go
                            // into the ExtGState resources under their own names, not into the
                            // XObject resources.
                            if (!ExtendedList<object>.empty(additional_xobj_objects))
                            {
                                foreach (object additional_xobj_object in additional_xobj_objects)
                                {
                                    if (additional_xobj_object is BitmapImageXObject)
                                    {
                                        BitmapImageXObject bmap_xobj = (BitmapImageXObject)additional_xobj_object;
                                        _xobject_dictionary.addEntry(
                                            bmap_xobj.getName(),
                                            new IndirectReference(bmap_xobj));
                                    }
                                    else if (additional_xobj_object is NamedExtendedGraphicsState)
                                    {
                                        NamedExtendedGraphicsState enxb_state = (NamedExtendedGraphicsState)additional_xobj_object;
                                        _gstateDictionary.addEntry(
                                            new Name(enxb_state.getNamedPDFObjectName()),
                                            new IndirectReference(enxb_state));
                                    }
                                }
                            }

                            PDFTransparencyGroupXObject groupWrapper = ii.getTransparencyGroupWrapper();

                            if (groupWrapper != null)
                            {
                                _xobject_dictionary.addEntry(groupWrapper.getName(), new IndirectReference(groupWrapper));
                            }
                        }
                    }
                    else if (o is VectorImageInvocation)
                    {
                        VectorImageInvocation vectorImageInvocation = (VectorImageInvocation)o;
                        XObject xobj = vectorImageInvocation.getImageXObject();
                        if (xobj != null)
                        {
                            if (!procsetimagec)
                            {
                                procsetimagec = true;
                                procset.add(Names.IMAGEC);
                            }

                            if (!procsetimageb)
                            {
                                procsetimageb = true;
                                procset.add(Names.IMAGEB);
                            }

                            if (!procsetimagei)
                            {
                                procsetimagei = true;
                                procset.add(Names.IMAGEI);
                            }

                            _xobject_dictionary.addEntry(xobj.getName(), new IndirectReference(xobj));

                            // Nested images without an XObject are skipped. The cast needs every
                            // nested entry to be a LogicalImage.
                            VectorImage vecimg = (VectorImage)vectorImageInvocation.getLogicalImage();
                            if (vecimg != null)
                            {
                                ExtendedList<object> logi_list = vecimg.getNestedImages();
                                if (!ExtendedList<object>.empty(logi_list))
                                {
                                    foreach (object obj in logi_list)
                                    {
                                        XObject ocb = ((LogicalImage)obj).getXObject();
                                        if (ocb != null)
                                        {
                                            _xobject_dictionary.addEntry(ocb.getName(), new IndirectReference(ocb));
                                        }
                                    }
                                }
                            }

                            ExtendedList<object> patterns = xobj.getPatternPDFObjects();
                            if (patterns != null && patterns.size() > 0)
                            {
                                // Each pattern, and likewise each shading below, gets an object
                                // number first if it has none, so the indirect reference added
                                // here points to a numbered object.
                                foreach (PatternDictionary o2 in patterns)
                                {
                                    if (o2.getNumber() == 0)
                                    {
                                        o2.setNumberIfZero(rc);
                                    }
                                    _patternResources.addEntry(o2.getName(), new IndirectReference(o2));
                                }
                            }

                            ExtendedList<object> shaders = xobj.getShadingPDFObjects();
                            if (shaders != null && shaders.size() > 0)
                            {
                                foreach (ShadingDictionary o2 in shaders)
                                {
                                    if (o2.getNumber() == 0)
                                    {
                                        o2.setNumberIfZero(rc);
                                    }
                                    _shadingDictionary.addEntry(o2.getName(), new IndirectReference(o2));
                                }
                            }

                            PDFTransparencyGroupXObject groupWrapper = vectorImageInvocation.getTransparencyGroupWrapper();

                            if (groupWrapper != null)
                            {
                                _xobject_dictionary.addEntry(groupWrapper.getName(), new IndirectReference(groupWrapper));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redirects output to the stream's content with pushStream and writes every z-index list
        /// in ascending order. Consecutive FRun items are collected and flushed as text batches.
        /// Before any other item, pending text is flushed and the text object is ended. PopStream
        /// restores the outer output once all lists are written.
        /// </summary>
        public void WritePageContentOntoStream(
            FRenderingContext rcContainer,
            PDFDictionaryWithStream stream,
            ProcSet procset,
            EDocumentColorSpace colorSpace)
        {
            FRenderingContext rc = rcContainer.pushStream(stream.getContent());

            FTextState page_text_state = new FTextState(); // register current font, character size, colour, alignment increment

            // Open pending text objects
            ExtendedList<FRun> Runs = new ExtendedList<FRun>();
            foreach (KeyValuePair<int, ListOfWritables> pair in WriteablesByZIndex)
            {
                ListOfWritables loRootWriteables = pair.Value;
                if (loRootWriteables != null)
                {
                    foreach (object item in loRootWriteables)
                    {
                        // Example: for the list [run A, run B, rect, run C], A and B are flushed
                        // together before the rect is written, and C is flushed when the list
                        // ends.
                        if (item is FRun)
                        {
                            Runs.push_back(item as FRun);
                        }
                        else
                        {
                            // flush any pending words
                            if (Runs.size() > 0)
                            {
                                FlushPendingText(rc,
                                 page_text_state, Runs);
                            }

                            page_text_state.EndTextIfRequired(rc);

                            if (item is IWriteable_NeedsPageState)
                            {
                                ((IWriteable_NeedsPageState)item).writeAsPDF(rc, page_text_state);
                            }

                            if (item is IWriteableAsPDF)
                            {
                                ((IWriteableAsPDF)item).writeAsPDF(rc);
                            }
                        }
                    }
                }

                // Runs are flushed at the end of each list, so a text batch never spans two
                // z-indexes and Runs is empty when the next list starts.
                if (Runs.Count > 0)
                {
                    FlushPendingText(rc, page_text_state, Runs);
                }
                // makes sure ET exists if needed, ie last item is text, otherwise none
                page_text_state.EndTextIfRequired(rc);
            }

            rcContainer.PopStream();
        }

        /// <summary>
        /// Overprint is on only for the exact, case-sensitive string "true". Any other value, such
        /// as "True" or null, turns it off. The non-stroking check below works the same way.
        /// </summary>
        private bool pdfxOverprintStroking(FRenderingContext rc)
        {
            FLogicalPage fpage = rc.GetLogicalPage();
            string pdfxos = fpage.get(Ids.IBEX_OVERPRINT_STROKING).getString(fpage);
            return "true".Equals(pdfxos);
        }

        private bool pdfxOverprintNonStroking(FRenderingContext rc)
        {
            FLogicalPage fpage = rc.GetLogicalPage();
            string pdfxos = fpage.get(Ids.IBEX_OVERPRINT_NONSTROKING).getString(fpage);
            return "true".Equals(pdfxos);
        }

        /// <summary>
        /// Make a batch of words on identical lines with identical fonts into a single PDF output command
        /// on a page and wipe original words
        /// </summary>
        /// <param name="rc"></param>
        /// <param name="page_text_state">current character spacing, word spacing, font size, horizintal sacling and leading</param>
        /// <param name="Runs">list of FRun objects to start and end the text object</param>
        private void flushPendingList(FRenderingContext rc, FTextState page_text_state, ExtendedList<FRun> Runs, int start_of_pending_list, int pending_list_size)
        {

            // Writes Runs from start_of_pending_list for pending_list_size entries as one text
            // object. Underlines and strike-throughs for the whole batch are written first, before
            // the graphics state is saved and the text begins. firstRun ends up as the run at the
            // start of the range, and its start transform positions the text.
            FRun firstRun = null;
            // find first visible
            for (int i = start_of_pending_list; i < start_of_pending_list + pending_list_size; ++i)
            {
                FRun run = Runs[i];
                if (firstRun == null)
                {
                    firstRun = run;
                }
                run.writeUnderlinesAndStrikeThrough(rc, page_text_state);
            }


            FRun last_visible = null;

            bool shimmed = false;
            bool ctm_modified = false;
            page_text_state.pushGraphicsState(rc); // create temporary scope for translate and scale
            if (firstRun != null)
            {
                FTransform ft = firstRun.TransformToStartOfRun;
                page_text_state.translate(rc, ft);
            }

            page_text_state.beginTextIfRequired(rc);
            for (int i = start_of_pending_list; i < start_of_pending_list + pending_list_size; ++i)
            {
                bool first = (i == start_of_pending_list);
                bool last = (i == start_of_pending_list + pending_list_size - 1);
                FRun run = Runs[i];
                if (first)
                {
                    // Only the first run sets color and font, and the rest of the batch matched it
                    // on font and size when it was grouped. The returned flags record whether
                    // color or a shim font changed, so both can be undone below.
                    ctm_modified = run.establishColor(rc, page_text_state);
                    shimmed = run.establishFont(rc, page_text_state);
                }

                bool writingUpdatesCM = false;
                // last_visible is the latest run in this batch that reported itself visible, and
                // it is null for the first. A run that reports invisible does not replace it.
                bool visible = run.writeAsPDF(rc, page_text_state, first, last, last_visible, writingUpdatesCM);
                string uid = run.getUid();
                // A run whose uid is neither empty nor "#id" becomes a named destination on this
                // page at its start offsets scaled by 0.001. For example, dx 72000 and dy 700000
                // give (72, 700). A run with no start transform gives (0, 0).
                if (!StringHelper.empty(uid) && !"#id".Equals(uid))
                {

                    FCatalog cat = rc.getCatalog();

                    float cX = 0f;
                    float cY = 0f;

                    FTransform startOfRun = run.TransformToStartOfRun;
                    if (startOfRun != null)
                    {
                        cX = startOfRun.dx * 0.001f; // X location, relative to CropBox
                        cY = startOfRun.dy * 0.001f; // Y location, relative to CropBox
                    }

                    cat.addNamedDestination(
                         uid,
                         this,
                         cX,
                         cY,
                          run.getSourceWasRoot());
                }

                if (visible)
                {
                    last_visible = run;
                }
            }

            // Color and shim font are restored while the text object is still open, before it ends
            // and before the saved graphics state is popped.
            if (ctm_modified | shimmed)
            {
                page_text_state.setNonStrokingColor(rc, FRun.BLACK);
            }

            if (shimmed)
            {
                page_text_state.popShimFont(rc); // ideally we should not restore the font till scope ends and ET occurs.
            }

            // The text object is closed before the graphics state pushed above is popped, so the
            // text sits wholly inside that saved state.
            page_text_state.EndTextIfRequired(rc); // this calculates the absolute position from the relative one

            page_text_state.popGraphicsState(rc);

        }

        private void FlushPendingText(FRenderingContext rc, FTextState pageTextState, ExtendedList<FRun> Runs)
        {
            // The sort works in place on the caller's list, so batches follow
            // TextSequenceComparer's order, not the order in which runs were queued.
            Runs.Sort(new TextSequenceComparer()); // fix only works within a block container

            int start_of_pending_list = 0;
            int pending_list_size = 0;
            FRun pending_list_first = null;
            int folio = 0;
            // A batch grows while each run matches the batch's first run on font, font size, y and
            // zero rotation. A mismatch flushes the batch and starts a new one at the current
            // index, folio. Example: four runs in one font at y 100, 100, 90, 90 are flushed as
            // ranges 0..1 and 2..3.
            foreach (FRun run in Runs)
            {
                if (pending_list_size == 0)
                {
                    pending_list_first = run;
                    start_of_pending_list = folio;
                    pending_list_size = 1;
                }
                else
                {
                    if (pending_list_first.GetHasSameFontandFontSizeandYAndHasZeroRotation(run))
                    {
                        pending_list_size++;
                    }
                    else
                    {
                        flushPendingList(rc, pageTextState, Runs, start_of_pending_list, pending_list_size);
                        pending_list_first = run;
                        start_of_pending_list = folio;
                        pending_list_size = 1;
                    }
                }

                folio++;
            }

            // The last batch is flushed after the loop, and Runs is cleared so the caller can keep
            // collecting into it.
            if (pending_list_size > 0)
            {
                flushPendingList(rc, pageTextState, Runs, start_of_pending_list, pending_list_size);
            }

            Runs.clear();
        }

        /// <summary>
        /// Returns the list for a z-index, creating it on first use. A new list is seeded with
        /// every clip push still on the stack. Example: push C while only list 0 exists, then queue
        /// at z 5: list 5 starts with C, and the next pop is appended to both lists 0 and 5.
        /// </summary>
        private ListOfWritables getWriteablesForZIndex(
            int zindex)
        {
            ListOfWritables listOfWritables = null;
            if (WriteablesByZIndex.ContainsKey(zindex))
            {
                listOfWritables = WriteablesByZIndex[zindex];
            }
            else
            {
                listOfWritables = new ListOfWritables();
                WriteablesByZIndex[zindex] = listOfWritables;
                // create a new list
                // insert clip regions
                if (_clipping_region_stack.Count > 0)
                {
                    foreach (object z in _clipping_region_stack)
                    {
                        listOfWritables.push_back(z);
                    }
                }
            }
            return listOfWritables;
        }

        /// <summary>
        /// Sorted by key, so every walk over it (content, fonts, images, clip broadcasts) runs from
        /// lowest to highest z-index. Lower z-indexes are therefore written earlier in the content
        /// stream.
        /// </summary>
        private SortedDictionary<int, ListOfWritables> WriteablesByZIndex = new SortedDictionary<int, ListOfWritables>();

        /// <summary>
        /// Same as the addObject overload for ForwardReferenceObject. In each add method,
        /// add_objects = false still sets the transform but queues nothing, so the object adds
        /// nothing to the content stream or the resources.
        /// </summary>
        public void AddForwardReferenceObject(FTransform transform, ForwardReferenceObject forward_reference, int zindex, bool add_objects)
        {

            forward_reference.setTransform(transform);

            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(forward_reference);
            }
        }

        public void addObject(FTransform transform,
                              AbstractImageInvocation invocation, int zindex, bool add_objects)
        {
            invocation.setTransform(transform);
            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(invocation);
            }
        }

        public void addObject(FTransform transform,
                              PDFRect rect, int zindex, bool add_objects)
        {
            rect.setTransform(transform);
            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(rect);
            }
        }

        public void addObject(FTransform transform,
                              PDFClippingRectPush clipping_element, int zindex, bool add_objects)
        {
            clipping_element.setTransform(transform);

            if (add_objects)
            {
                // ensures we have a LOO for this new region (we add our new region into other ZIndex based LOO at the same time)
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);

                // notice that we add the clipping region into all the current z-index order lists as well so every
                // new block within blocks can clip back ...
                // this will need to be fixed up to use an arrayexpandable for regions to save space as currently the large
                // number of empty LOOs each with a single clip region in consumes more than the entire rest of a document ......

                foreach (KeyValuePair<int, ListOfWritables> pair in WriteablesByZIndex)
                {
                    ListOfWritables catch_all = pair.Value;
                    catch_all.push_back(clipping_element);
                }

                // Kept on the stack so that lists created later start with this push.
                _clipping_region_stack.Push(clipping_element);
            }
        }

        public void addObject(FTransform transform,
                              PDFBlockContainerClippingRectPush clipping_element,
                              int zindex, bool add_objects)
        {
            // Handled exactly like the PDFClippingRectPush overload: the push goes into every
            // existing list and onto the stack.
            clipping_element.setTransform(transform);

            if (add_objects)
            {
                // ensures we have a LOO for this new region
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);

                foreach (KeyValuePair<int, ListOfWritables> pair in WriteablesByZIndex)
                {
                    ListOfWritables catch_all = pair.Value;
                    catch_all.push_back(clipping_element);
                }

                _clipping_region_stack.Push(clipping_element);
            }
        }

        public void addObject(PDFClippingRectPop pop, int zindex, bool add_objects)
        {
            if (add_objects)
            {
                // The pop goes to every existing list. Lists created after it no longer start with
                // the popped push. With an empty stack the pop is still appended, but the stack is
                // left unchanged.
                foreach (KeyValuePair<int, ListOfWritables> pair in WriteablesByZIndex)
                {
                    ListOfWritables catch_all = pair.Value;
                    catch_all.push_back(pop);
                }

                if (_clipping_region_stack.Count > 0)
                {
                    _clipping_region_stack.Pop();
                }
            }
        }

        public void addObject(FTransform transform, PDFPath path, int zindex, bool add_objects)
        {
            path.setTransform(transform);
            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(path);
            }
        }

        public void addObject(FTransform transform, StraightLine line, int zindex, bool add_objects)
        {
            line.setTransform(transform);

            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(line);
            }
        }

        public void addObject(FTransform transform, ForwardReferenceObject forward_reference, int zindex, bool add_objects)
        {
            forward_reference.setTransform(transform);

            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(forward_reference);
            }
        }

        public void addTextRun(FTransform transform, FRun run, int zindex, bool add_objects)
        {
            // The transform becomes the run's start transform, which flushPendingList translates
            // to and uses for named destination coordinates.
            run.TransformToStartOfRun = transform;

            if (add_objects)
            {
                ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
                loRootWriteables.push_back(run);
            }
        }

        public void addObject(BeginTextContent BDC, int zindex)
        {
            // Marked-content markers take no transform or add_objects flag and are always queued.
            // They are not FRun items, so when content is written each one flushes pending text
            // and ends the text object.
            ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
            loRootWriteables.push_back(BDC);
        }

        public void addObject(EndMarkedContent BDC, int zindex)
        {
            ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
            loRootWriteables.push_back(BDC);
        }

        public void addObject(ArtifactBeginMarkedContent BDC, int zindex)
        {
            ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
            loRootWriteables.push_back(BDC);
        }

        public void addObject(ArtifactEndMarkedContent BDC, int zindex)
        {
            ListOfWritables loRootWriteables = getWriteablesForZIndex(zindex);
            loRootWriteables.push_back(BDC);
        }

        public bool emptyTextObjectExistsForId(string id)
        {
            // False until addEmptyTextObject has created the map.
            return _emptyTextObjectsById != null && _emptyTextObjectsById.ContainsKey(id);
        }

        public void addEmptyTextObject(FTransform transform, string id, FRun textObject, int zindex, bool add_objects)
        {
            if (_emptyTextObjectsById == null)
            {
                _emptyTextObjectsById = new ExtendedMap<object, object>();
            }

            // The id is recorded even when add_objects is false and the run is not queued.
            _emptyTextObjectsById.Add(id, id);

            addTextRun(transform, textObject, zindex, add_objects);
        }

        /// <summary>
        /// Does nothing when there is no logical page or no annotations. For each annotation,
        /// placement records are updated from transforms, corners are then computed from those
        /// records, and the records are cleared, in that order.
        /// </summary>
        private void ReleaseWordsHeldByTextObjectPlacementRecords(FRenderingContext rc)
        {
            FLogicalPage page = rc.GetLogicalPage();
            if (page == null)
            {
                return;
            }

            ExtendedMap<int, FAnnotation> annotations = page.GetAnnotations();
            if (annotations == null || annotations.Count < 1)
            {
                return;
            }

            foreach (KeyValuePair<int, FAnnotation> pair in annotations)
            {
                FAnnotation annotation = pair.Value;
                if (annotation != null)
                {
                    annotation.UpdatePlacementRecordsFromTransforms();
                    annotation.UpdateCornersFromPlacementRecords();
                    annotation.ClearPlacementRecords();
                }
            }
        }
    }
}
