/*
 * Turns rendered page content into PDF page objects and, when PDF/UA output is on, wraps that
 * content in marked-content operators tied to a logical structure tree. WriterAdapter sits between
 * the renderers and one PDFPage. Most of its add calls first move a small state machine
 * (Uninitialized, Text, Link, Artifact) by queuing EMC and BDC objects on the page at the object's
 * z-index, and then forward the object. Text, images and forward references become tagged content,
 * with an MCID recorded in the structure element on top of the rendering context's stack.
 * Backgrounds, borders, lines, rectangles, paths and clipping become artifacts. MarkedContentScope
 * and ArtifactMarkedContentScope push and pop structure elements around a using block, and their
 * Dispose closes any marked content left open.
 */
using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using System;
using System.Collections.Generic;
using System.Linq;



namespace ibex4.destinations
{
    /// <summary>
    /// Thin front end that hands logical pages to the catalog. The catalog is read from the
    /// rendering context once, in the constructor, so it must already exist on the context by then.
    /// </summary>
    class Destination_PDF
    {
        FRenderingContext rc;
        protected FRenderingContext getRC()
        {
            return this.rc;
        }
        FCatalog Catalog;
        public Destination_PDF(
            FRenderingContext InRC)
        {
            rc = InRC;
            Catalog = rc.Catalog;
        }
        /// <summary>
        /// Pages go straight to the catalog; nothing is written to output here.
        /// </summary>
        public void addLogicalPage(FLogicalPage page)
        {
            Catalog.addLogicalPage(page);
        }
        /// <summary>
        /// Hook for subclasses to finish output; this base class keeps nothing to flush.
        /// </summary>
        public virtual void terminate()
        {
        }
    }

    /// <summary>
    /// Wraps one PDFPage for one rendering context. The marked-content state persists across calls,
    /// and each mode change is decided by comparing against the state left by the previous call.
    /// Calls for a page must therefore come in drawing order.
    /// </summary>
    class WriterAdapter
    {
        /// <summary>
        /// Z-index at which the most recent BDC, artifact or tagged, was queued. EndMarkedContent
        /// reuses it so the closing EMC is filed under the same z-index as the operator it closes.
        /// </summary>
        public int LastBeginMarkedContentZIndex;
        /// <summary>
        /// Which kind of marked-content sequence is currently open on the page; Uninitialized means
        /// none is open.
        /// </summary>
        public EMarkedContentState MarkedContentState;

        public WriterAdapter(FRenderingContext InRc, PDFPage page)
        {
            rc = InRc;
            _page = page;
        }

        public FRenderingContext rc;

        public FRenderingContext getRC()
        {
            return rc;
        }

        /// <summary>
        /// Opens an artifact sequence unless one is already open. From Uninitialized it queues a
        /// single artifact BDC. From Text or Link it first queues an EMC to close the tagged
        /// sequence and then the artifact BDC, so sequences never nest. When objects are not being
        /// added or PDF/UA is off it returns at once and leaves the state untouched.
        /// </summary>
        private void SetArtifactMode(int ZIndex, bool AddObjects)
        {
            if (!AddObjects)
            {
                return;
            }
            if (!rc.CreatingPDFUA())
            {
                return;
            }
            if (MarkedContentState != EMarkedContentState.Artifact)
            {
                if (MarkedContentState == EMarkedContentState.Uninitialized)
                {
                    ArtifactBeginMarkedContent ibdc = new ArtifactBeginMarkedContent();
                    LastBeginMarkedContentZIndex = ZIndex;
                    _page.addObject(ibdc, ZIndex);
                    MarkedContentState = EMarkedContentState.Artifact;
                }
                else if (MarkedContentState == EMarkedContentState.Text ||
                    MarkedContentState == EMarkedContentState.Link)
                {
                    EndMarkedContent iemc = new EndMarkedContent();
                    _page.addObject(iemc, ZIndex);
                    MarkedContentState = EMarkedContentState.Uninitialized;

                    ArtifactBeginMarkedContent ibdc = new ArtifactBeginMarkedContent();
                    LastBeginMarkedContentZIndex = ZIndex;
                    _page.addObject(ibdc, ZIndex);
                    MarkedContentState = EMarkedContentState.Artifact;
                }
            }
        }

        /// <summary>
        /// Hands the line to the catalog. If the context or its catalog is null, the line is
        /// dropped without error.
        /// </summary>
        public void addDeferredLine(FDeferredLine line)
        {
            if (rc != null)
            {
                FCatalog cat = rc.getCatalog();
                if (cat != null)
                {
                    cat.addDeferredLine(line);
                }
            }
        }
        /// <summary>
        /// Opens a tagged sequence for the structure element on top of the stack. An MCID is
        /// allocated from the parent tree for this physical page and the element's object number. A
        /// child reference to that MCID is added to the element; it is a link reference carrying
        /// the annotation's object number when NewAnnotation is given. The BDC is then queued with
        /// the element type and the MCID. If the top is an artifact, or anything other than an
        /// FStructElem, nothing is queued and the state is left as it was.
        /// </summary>
        private void StartNewTextContentAndCreateMCID(int ZIndex, bool AddObjects,
            bool bInsideLink, FAnnotation NewAnnotation)
        {
            if (!AddObjects)
            {
                return;
            }
            if (!rc.CreatingPDFUA())
            {
                return;
            }
            IStructureStackable sselem = rc.PeekStructureElementStack();
            if (sselem is FStructArtifact)
            {
                return;
            }
            if (sselem is FStructElem)
            {
                FStructElem elem = (FStructElem)sselem;
                string Type = elem.ElementType;
                FPhysicalPageNum phys = rc.getPageNumberPhysical();
                // The number is allocated once, so the same value appears in the structure tree
                // child and in the BDC operator queued below.
                int MCID = rc.Catalog.ParentTree.AllocateNextMCID(phys, elem.CorrespondingPDFObject.getNumber());
                if (NewAnnotation == null)
                {
                    FReferenceToMCID rtm = new FReferenceToMCID();
                    rtm.MCIDNumber = MCID;
                    rtm.PhysicalPageNumber = phys;
                    elem.Children.Add(rtm);
                    MarkedContentState = EMarkedContentState.Text;
                }
                else
                {
                    FLinkReferenceToMCID rtm = new FLinkReferenceToMCID();
                    rtm.MCIDNumber = MCID;
                    rtm.PhysicalPageNumber = phys;
                    rtm.AnnotationObjectNumber = NewAnnotation.getNumber();
                    elem.Children.Add(rtm);
                    MarkedContentState = EMarkedContentState.Link;
                }
                BeginTextContent ibdc = new BeginTextContent(Type, MCID);
                LastBeginMarkedContentZIndex = ZIndex;
                _page.addObject(ibdc, ZIndex);
            }
        }
        /// <summary>
        /// Ensures a tagged text sequence is open. From Link or Artifact it queues an EMC and then
        /// starts a new tagged sequence; from Uninitialized it only starts one. When the top of the
        /// structure stack is an artifact, it returns before queuing anything, so an already-open
        /// sequence stays open and the content falls inside it.
        /// </summary>
        private void SetTextMode(int ZIndex, bool AddObjects)
        {
            if (!AddObjects)
			{
				return;
			}
			if(!rc.CreatingPDFUA())
			{
				return;
			}

			if(MarkedContentState != EMarkedContentState.Text)
			{
                if (MarkedContentState == EMarkedContentState.Link)
                {
                    IStructureStackable check_artifact = rc.PeekStructureElementStack();
                    if (check_artifact is FStructArtifact)
                    {
                        return;
                    }
                    EndMarkedContent iemc = new EndMarkedContent();
                    _page.addObject(iemc, ZIndex);
                    StartNewTextContentAndCreateMCID(ZIndex, AddObjects, false, null);
                }
                else if (MarkedContentState == EMarkedContentState.Uninitialized)
                {
                    IStructureStackable check_artifact = rc.PeekStructureElementStack();
                    if (check_artifact is FStructArtifact)
                    {
                        return;
                    }
                    StartNewTextContentAndCreateMCID(ZIndex, AddObjects, false, null);
                }
                else if (MarkedContentState == EMarkedContentState.Artifact)
                {
                    IStructureStackable check_artifact = rc.PeekStructureElementStack();
                    if (check_artifact is FStructArtifact)
                    {
                        return;
                    }
                    EndMarkedContent iemc = new EndMarkedContent();
                    _page.addObject(iemc, ZIndex);
                    StartNewTextContentAndCreateMCID(ZIndex, AddObjects, false, null);
                }
            }
        }
        /// <summary>
        /// Same transitions as SetTextMode, but the new sequence is tied to NewAnnotation and ends
        /// in the Link state when an annotation is given. While a Link sequence is open, further
        /// calls add no new MCID.
        /// </summary>
        private void SetLinkMode(int ZIndex, bool AddObjects, FAnnotation NewAnnotation)
        {
            if (!AddObjects)
            {
                return;
            }
            if (!rc.CreatingPDFUA())
            {
                return;
            }

            if (MarkedContentState != EMarkedContentState.Link)
            {
                if (MarkedContentState == EMarkedContentState.Text)
                {
                    IStructureStackable check_artifact = rc.PeekStructureElementStack();
                    if (check_artifact is FStructArtifact)
                    {
                        return;
                    }
                    EndMarkedContent iemc = new EndMarkedContent();
                    _page.addObject(iemc, ZIndex);
                    StartNewTextContentAndCreateMCID(ZIndex, AddObjects, true, NewAnnotation);
                }
                else if (MarkedContentState == EMarkedContentState.Uninitialized)
                {
                    IStructureStackable check_artifact = rc.PeekStructureElementStack();
                    if (check_artifact is FStructArtifact)
                    {
                        return;
                    }
                    StartNewTextContentAndCreateMCID(ZIndex, AddObjects, true, NewAnnotation);
                }
                else if (MarkedContentState == EMarkedContentState.Artifact)
                {
                    IStructureStackable check_artifact = rc.PeekStructureElementStack();
                    if (check_artifact is FStructArtifact)
                    {
                        return;
                    }
                    EndMarkedContent iemc = new EndMarkedContent();
                    _page.addObject(iemc, ZIndex);
                    StartNewTextContentAndCreateMCID(ZIndex, AddObjects, true, NewAnnotation);
                }
            }
        }
        /// <summary>
        /// Only objects that implement IAnObjectWithBorders and have a background colour or image
        /// are drawn. The artifact sequence is opened at the object's own z-index before drawing is
        /// delegated, so the background never carries an MCID.
        /// </summary>
        public void WriteBackground(
            AreaStack stack,
            TransformationStack tstack,
            ObjectWithAttributes obj,
            bool clip_background_images,
			bool add_objects)
        {
            if (obj!=null && obj is IAnObjectWithBorders && obj.getHasBackgroundColorOrImage())
            {
                if (rc.CreatingPDFUA())
                {
                    SetArtifactMode(obj.z_index, add_objects);
                }
                pdf.writers.CommonBorderWriterImpl.WriteBackground(this, stack, tstack, obj as IAnObjectWithBorders, clip_background_images, add_objects);
            }
        }

        /// <summary>
        /// Lets callers open an artifact sequence before drawing content they queue themselves.
        /// </summary>
        public void WriteArtifactBeginningToStream(int ZIndex, bool bAddObjects)
        {
            if (bAddObjects)
            {
                if (rc.CreatingPDFUA())
                {
                    SetArtifactMode(ZIndex, bAddObjects);
                }
            }
        }
        /// <summary>
        /// Borders are drawn only when the object has at least one and implements
        /// IAnObjectWithBorders. In PDF/UA they are always written as artifacts at the object's
        /// z-index.
        /// </summary>
        public void WriteBorders(AreaStack stack,
        TransformationStack tstack, ObjectWithAttributes obj, bool add_objects)
        {
            if (obj != null && obj.getHasAnyBorders() && obj is IAnObjectWithBorders)
            {
                if (rc.CreatingPDFUA())
                {
                    SetArtifactMode(obj.z_index, add_objects);
                }
                pdf.writers.CommonBorderWriterImpl.WriteBorders(this, stack, tstack, obj as IAnObjectWithBorders, obj.z_index, add_objects);
            }
        }

        /// <summary>
        /// In PDF/UA the line is always written as an artifact at the object's z-index.
        /// </summary>
        public void writeHorizontalLine(
    AreaStack stack,
    TransformationStack tstack,
    ObjectWithAttributes obj, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(obj.z_index, add_objects);
            }
            pdf.writers.CommonBorderWriterImpl.writeHorizontalLine(
                this,
                stack, tstack, obj, add_objects);
        }
        /// <summary>
        /// In PDF/UA the empty text object is queued inside an artifact sequence.
        /// </summary>
        public void addEmptyTextObject(FTransform transform, string id, FRun textObject,
            int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addEmptyTextObject(transform, id, textObject, zindex, add_objects);
        }
        /// <summary>
        /// Forwards without touching the marked-content state, so the object lands inside whatever
        /// sequence is currently open.
        /// </summary>
        public void addObject(FTransform transform, ForwardReferenceObject forward, int zindex, bool add_objects)
        {
            _page.addObject(transform, forward, zindex, add_objects);
        }
        /// <summary>
        /// Closes the open sequence, if any, and returns the state to Uninitialized. The EMC uses
        /// LastBeginMarkedContentZIndex rather than zindex, so it matches the z-index of its BDC;
        /// zindex is otherwise ignored. Within this class the state leaves Uninitialized only
        /// through the mode setters, and those return early when PDF/UA is off.
        /// </summary>
        public void EndMarkedContent(int zindex, bool add_objects)
        {
            if (add_objects)
            {
                if (MarkedContentState != EMarkedContentState.Uninitialized)
                {
                    EndMarkedContent iemc = new EndMarkedContent();
                    _page.addObject(iemc, this.LastBeginMarkedContentZIndex);
                    MarkedContentState = EMarkedContentState.Uninitialized;
                }
            }
        }


        /// <summary>
        /// Forward references, and images in the next overload, are tagged content, so they switch
        /// to text mode and get an MCID.
        /// </summary>
        public void AddForwardReferenceObject(FTransform transform, ForwardReferenceObject forward, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetTextMode(zindex, add_objects);
            }
            _page.AddForwardReferenceObject(transform, forward, zindex, add_objects);
        }
        public void addObject(FTransform transform, ibex4.destinations.pdf.AbstractImageInvocation invocation, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetTextMode(zindex, add_objects);
            }
            _page.addObject(transform, invocation, zindex, add_objects);
        }
        /// <summary>
        /// Rectangles, clipping pushes and pops, paths and straight lines in this overload and the
        /// ones below are all written as artifacts.
        /// </summary>
        public void addObject(FTransform transform, PDFRect forward, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addObject(transform, forward, zindex, add_objects);
        }
        public void addObject(FTransform transform, PDFClippingRectPush push, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addObject(transform, push, zindex, add_objects);
        }
        public void addObject(FTransform transform, PDFBlockContainerClippingRectPush push, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addObject(transform, push, zindex, add_objects);
        }
        public void addObject(PDFClippingRectPop pop, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addObject(pop, zindex, add_objects);
        }
        public void addObject(FTransform transform, PDFPath pop, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addObject(transform, pop, zindex, add_objects);
        }

        public void addObject(FTransform transform, StraightLine pop, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                SetArtifactMode(zindex, add_objects);
            }
            _page.addObject(transform, pop, zindex, add_objects);
        }
        /// <summary>
        /// In PDF/UA, a run is not written at all when it is only whitespace, has empty
        /// line-through, overline and underline strings, and PDFUA_OutputSpacesToPDF is off. In
        /// that case artifact mode is entered and the method returns. A run with any non-empty
        /// decoration is kept. Every other run switches to text mode before it is written. Outside
        /// PDF/UA the run is forwarded unchanged.
        /// </summary>
        public void addTextRun(FTransform transform, FRun texto, int zindex, bool add_objects)
        {
            if (rc.CreatingPDFUA())
            {
                if (texto.ContainsOnlyWhitespace() &&
                    texto.decoration_linethrough == "" &&
                    texto.decoration_overline == "" &&
                    texto.decoration_underline == "")
                {
                    if (!rc.Settings.PDFUA_OutputSpacesToPDF)
                    {
                        SetArtifactMode(zindex, add_objects);
                        return;
                    }
                }
                SetTextMode(zindex, add_objects);
                _page.addTextRun(transform, texto, zindex, add_objects);
            }
            else
            {
                _page.addTextRun(transform, texto, zindex, add_objects);
            }
        }
        /// <summary>
        /// SetLinkMode checks PDF/UA and add_objects itself, so no guard is needed here; the run is
        /// always forwarded to the page.
        /// </summary>
        public void addLinkTextRun(FTransform transform, 
            FRun texto, int zindex, bool add_objects, FAnnotation NewAnnotation)
        {
            SetLinkMode(zindex, add_objects, NewAnnotation);
            _page.addTextRun(transform, texto, zindex, add_objects);
        }
        public FPrimitiveDictionary getXObjectDictionary()
        {
            return _page.getXObjectDictionary();
        }
        /// <summary>
        /// False when no page is attached.
        /// </summary>
        public bool getEmptyTextObjectExistsForId(string id)
        {
            return (_page != null && _page.emptyTextObjectExistsForId(id));
        }

        /// <summary>
        /// The page that receives every queued object; it is set once in the constructor.
        /// </summary>
        PDFPage _page;
    }
    /// <summary>
    /// Queued page object that emits a tagged BDC through the page's text state when the page is
    /// written. It carries the structure type, the MCID and optional Alt text, which is empty by
    /// default.
    /// </summary>
    class BeginTextContent : IWriteable_NeedsPageState
    {
        public int MCID;
        public string Type = "";
        public string Alt = "";
        public BeginTextContent(string InType, int InMCID, string InAlt = "")
        {
            Type = InType;
            MCID = InMCID;
            Alt = InAlt;
        }
        public void writeAsPDF(FRenderingContext rc, FTextState pts)
        {
            pts.BDC(rc, Type, MCID, Alt);
        }
    }
    /// <summary>
    /// Queued object that emits EMC, closing either a tagged or an artifact sequence.
    /// </summary>
    class EndMarkedContent : IWriteable_NeedsPageState
    {
        public EndMarkedContent() { }
        public void writeAsPDF(FRenderingContext rc, FTextState pts)
        {
            pts.EMC(rc);
        }
    }
    /// <summary>
    /// Queued object that opens an artifact sequence through the text state's artifact BDC.
    /// </summary>
    class ArtifactBeginMarkedContent : IWriteable_NeedsPageState
    {
        public void writeAsPDF(FRenderingContext rc, FTextState pts)
        {
            pts.BDCForArtifact(rc);
        }
    }
    /// <summary>
    /// Emits EMC in the same way as EndMarkedContent.
    /// </summary>
    class ArtifactEndMarkedContent : IWriteable_NeedsPageState
    {
        public void writeAsPDF(FRenderingContext rc, FTextState pts)
        {
            pts.EMC(rc);
        }
    }
    /// <summary>
    /// Maps attribute names to string values; MarkedContentScope stores it on a new structure
    /// element as that element's inline attributes.
    /// </summary>
    class FInlineNamesMap : Dictionary<pdf.primitives.Name,string>
    {
    }
    /// <summary>
    /// Used around a using block. The constructor adds a new FStructElem of the given type as a
    /// child of the element on top of the structure stack and pushes it, so content written inside
    /// the block is tagged under it. Dispose closes any open marked content and pops the element.
    /// The scope is inactive, and Dispose does nothing, when PDF/UA is off, objects are not being
    /// added, or the top of the stack is an artifact. The top must be an FStructBaseWithChildren,
    /// or the Children call throws.
    /// </summary>
    class MarkedContentScope : IDisposable
    {
        FRenderingContext rc;
        bool bActive;
        int ZIndex;
        WriterAdapter Adapter;
        bool AddObjects;
        /// <summary>
        /// True only when this scope pushed an element that Dispose must pop.
        /// </summary>
        bool bPushedChild;
        /// <summary>
        /// The element this scope created, or null when the scope was inactive from the start.
        /// </summary>
        public FStructElem Child;
        public MarkedContentScope(WriterAdapter InAdapter, 
            string InType, int InZindex, bool InAddObjects, string xmllang,
            PDFDictionary InAttributes = null, FInlineNamesMap InInlineAttributes = null)
        {
            rc = InAdapter.getRC();
            Adapter = InAdapter;
            ZIndex = InZindex;
            AddObjects = InAddObjects;
            Type = InType;
            bActive = rc.CreatingPDFUA() && AddObjects;
            if (bActive)
            {
                IStructureStackable sselem = rc.PeekStructureElementStack();
                if (sselem is FStructArtifact)
                {
                    bActive = false;
                    return;
                }
                FStructElem elem = new FStructElem(xmllang);
                elem.CorrespondingPDFObject.setNumberIfZero(rc);
                elem.ElementType = InType;
                elem.Attributes = InAttributes;
                elem.InlineAttributes = InInlineAttributes;
                if (FRenderingContext.StructureItemsContainingText.Contains(elem.ElementType))
                {
                    elem.CorrespondingPDFObject.setNumberIfZero(rc);
                }
                (sselem as FStructBaseWithChildren).Children.Add(elem);
                rc.PushStructureElementStack(elem);
                bPushedChild = true;
                Child = elem;
            }
        }
        /// <summary>
        /// Builds and pushes the same kind of child element, then marks the scope inactive with
        /// nothing to pop. Dispose therefore does nothing, and the element stays on the structure
        /// stack afterwards. Adapter stays null, and Dispose never reaches it because bActive is
        /// false.
        /// </summary>
        public MarkedContentScope(
            FRenderingContext rc,
            string InType, string InLang)
        {

            Type = InType;
            bActive = rc.CreatingPDFUA();
            if (bActive)
            {
                IStructureStackable sselem = rc.PeekStructureElementStack();
                if (sselem is FStructArtifact)
                {
                    bActive = false;
                    return;
                }
                FStructElem elem = new FStructElem(InLang);
                elem.CorrespondingPDFObject.setNumberIfZero(rc);
                elem.ElementType = InType;
                if (FRenderingContext.StructureItemsContainingText.Contains(elem.ElementType))
                {
                    elem.CorrespondingPDFObject.setNumberIfZero(rc);
                }
                (sselem as FStructBaseWithChildren).Children.Add(elem);
                rc.PushStructureElementStack(elem);
                bPushedChild = false;
                bActive = false;
                Child = elem;
            }
        }


        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Any tagged or artifact sequence opened inside the scope is closed here, so later
            // content starts from Uninitialized.
            if (bActive)
            {
                if (Adapter.MarkedContentState != EMarkedContentState.Uninitialized)
                {
                    Adapter.EndMarkedContent(ZIndex, AddObjects);
                }
                if (bPushedChild)
                {
                    // This guards against popping an empty stack. The peeked element is not
                    // compared with Child, so whatever element is on top is removed.
                    if (rc.CountStructureElementStack() > 0)
                    {
                        IStructureStackable topElement = rc.PeekStructureElementStack();
                        rc.PopStructureElementStack();
                    }
                }
            }
        }
        string Type="";
    }
    /// <summary>
    /// Marks everything written inside a using block as an artifact. It pushes an FStructArtifact
    /// under the current element, which makes SetTextMode, SetLinkMode and new MarkedContentScopes
    /// skip tagging until Dispose pops it. The scope is inactive when PDF/UA is off, objects are
    /// not being added, or an artifact is already on top, so nested artifact scopes push only once.
    /// </summary>
    class ArtifactMarkedContentScope : IDisposable
    {
        bool bActive;
        int ZIndex;
        WriterAdapter Adapter;
        bool AddObjects;
        bool bPushedChild;
        FRenderingContext rc;

        public ArtifactMarkedContentScope(WriterAdapter InAdapter,
            int InZindex, bool InAddObjects)
        {
            rc = InAdapter.getRC();
            Adapter = InAdapter;
            ZIndex = InZindex;
            AddObjects = InAddObjects;
            bActive = rc.CreatingPDFUA() && AddObjects;
            if (bActive)
            {
                IStructureStackable sselem = rc.PeekStructureElementStack();
                if (sselem is FStructArtifact)
                {
                    bActive = false;
                    return;
                }
                FStructBaseWithChildren elem = (sselem as FStructBaseWithChildren);
                FStructArtifact fsa = new FStructArtifact();
                elem.Children.Add(fsa);
                rc.PushStructureElementStack(fsa);
                bPushedChild = true;
            }
        }


        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            if (bActive)
            {
                // Called whenever the scope is active; EndMarkedContent itself does nothing when
                // no sequence is open.
                Adapter.EndMarkedContent(ZIndex, AddObjects);
                if(bPushedChild)
                {
                    rc.PopStructureElementStack();
                }
            }
        }
    }

}
