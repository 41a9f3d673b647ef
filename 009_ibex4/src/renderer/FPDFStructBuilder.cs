/*
 * Builds the PDF structure-tree dictionaries for a tree of structure nodes. makePDFObjects walks
 * the children depth first and passes each element's own dictionary down as the parent of its
 * child elements. Each element gets /Type, /S, /P, an optional /A, any inline attribute strings
 * and /Lang, then a /K array of kids. Marked-content children become inline MCR dictionaries tied
 * to a page object; link children also add an OBJR entry and may add /Alt text. The artifact class
 * carries no state.
 */
using ibex4.destinations;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;

namespace ibex4.renderer
{
    internal class FStructElem : FStructBaseWithChildren, IStructureTreeParentNode, IStructureTreeChildNode, IStructureStackable
    {
        public const int NO_MCID = -1;

        public string ElementType = "";
        public PDFDictionary Attributes;
        public FInlineNamesMap InlineAttributes;
        /// <summary>
        /// Created up front so that a parent can reference this dictionary in its /K array once the
        /// recursive call has numbered it.
        /// </summary>
        public PDFDictionary CorrespondingPDFObject = new();

        /// <summary>
        /// Key into the context's hyperlink maps; only read when a link child is processed.
        /// </summary>
        public int HyperlinkNumber = -1;

        public FStructElem(string InLang) : base(InLang) { }

        /// <summary>
        /// Returns the rendered objects in depth-first order: descendants and the attribute
        /// dictionary come first, and this element's own dictionary is appended last.
        /// </summary>
        public ExtendedList<object> makePDFObjects(FRenderingContext rc, PDFDictionary ParentObject)
        {
            var Objects = new ExtendedList<object>();

            var Kids = new ListOfIndirectReferences();

            CorrespondingPDFObject.setNumberIfZero(rc);
            CorrespondingPDFObject.addEntry(Names.TYPE, Names.STRUCT_ELEM);
            // The parent is numbered here too, because the /P entry below is an indirect reference
            // to it.
            ParentObject.setNumberIfZero(rc);
            CorrespondingPDFObject.addEntry(Names.S, new Name(ElementType));
            CorrespondingPDFObject.addEntry(Names.P, new IndirectReference(ParentObject));
            if (Attributes != null)
            {
                Attributes.setNumberIfZero(rc);
                CorrespondingPDFObject.addEntry(Names.A, new IndirectReference(Attributes));
                // The attribute dictionary is referenced indirectly, so it must also be emitted as
                // its own rendered object.
                Objects.Add(new RenderedObject(rc, Attributes));
            }
            if (InlineAttributes != null)
            {
                foreach (var KV in InlineAttributes)
                {
                    // Each inline name/value pair becomes a Unicode string entry placed directly
                    // on the element.
                    CorrespondingPDFObject.addEntry(KV.Key, new PrimitiveStringUnicode(CorrespondingPDFObject, KV.Value));
                }
            }

            // With "inherit" or an empty language, no /Lang entry is written.
            if (this.Lang != "inherit" && this.Lang != "")
            {
                CorrespondingPDFObject.addEntry(Names.LANG, new PrimitiveString(CorrespondingPDFObject, this.Lang));
            }

            foreach (var Child in Children)
            {
                if (Child is FStructElem)
                {
                    var Descendant = Child as FStructElem;
                    // This element's dictionary becomes the child's parent, and the recursion
                    // gives the child a number before the /K reference below is built.
                    Objects.add_range(Descendant.makePDFObjects(rc, CorrespondingPDFObject));
                    Kids.add(new IndirectReference(Descendant.CorrespondingPDFObject));
                }
                else if (Child is FLinkReferenceToMCID)
                {
                    var Reference = Child as FLinkReferenceToMCID;
                    var PageObjectNumber = rc.Catalog.getPDFObjectNumberForPhysicalPage(Reference.PhysicalPageNumber);
                    // If a page has no object number, its marked content contributes nothing to
                    // /K.
                    if (PageObjectNumber > 0)
                    {
                        var MCD = new PDFInlineDictionary();
                        MCD.addEntry(Names.TYPE, Names.MCR);
                        MCD.addEntry(Names.MCID, new PrimitiveInteger(Reference.MCIDNumber));
                        MCD.addEntry(Names.PG, new IndirectReference(PageObjectNumber));
                        Kids.add(new PrimitiveInlineObject(CorrespondingPDFObject, MCD));

                        var OBD = new PDFInlineDictionary();
                        OBD.addEntry(Names.TYPE, Names.OBJR);
                        OBD.addEntry(Names.PG, new IndirectReference(PageObjectNumber));
                        var names = rc.HyperlinkObjectNumberToPDFObjectNumber[HyperlinkNumber];
                        // The object reference points at the link annotation by the number stored
                        // on the reference.
                        OBD.addEntry(Names.OBJ, new IndirectReference(Reference.AnnotationObjectNumber));
                        Kids.add(new PrimitiveInlineObject(CorrespondingPDFObject, OBD));

                        // /Alt is only written for hyperlinks that have alt text registered in the
                        // context.
                        if (rc.HyperlinkObjectNumberToAltText.ContainsKey(HyperlinkNumber))
                        {
                            // PDF/UA-1 - must not write /Alt tag multiple times (even though, all multiple entries indicate the same!)
                            if (!rc.Settings.PDFUA_OutputLinkAltTextOnlyOnce)
                            {
                                // Without the once-only setting, every link child of every element
                                // for this hyperlink writes the same alt text.
                                CorrespondingPDFObject.addEntry(Names.ALT, new PrimitiveStringUnicode(CorrespondingPDFObject, rc.HyperlinkObjectNumberToAltText[HyperlinkNumber]));
                            }
                            else
                            {
                                // With the setting on, the first element recorded for a hyperlink
                                // gets the text and later ones get an empty /Alt. For example, if
                                // hyperlink 3 spans two elements, the first gets its text and the
                                // second gets "".
                                if (rc.FirstTimeWritingHyperlinkAltText(HyperlinkNumber))
                                {
                                    CorrespondingPDFObject.addEntry(Names.ALT, new PrimitiveStringUnicode(CorrespondingPDFObject, rc.HyperlinkObjectNumberToAltText[HyperlinkNumber]));
                                    if (rc.Settings.PDFUA_OutputLinkAltTextOnlyOnce)
                                    {
                                        rc.RememberFirstTimeWritingHyperlinkAltText(HyperlinkNumber);
                                    }
                                }
                                else
                                {
                                    CorrespondingPDFObject.addEntry(Names.ALT, new PrimitiveStringUnicode(CorrespondingPDFObject, ""));
                                }
                            }
                        }
                    }
                }
                else if (Child is FReferenceToMCID)
                {
                    var Reference = Child as FReferenceToMCID;
                    var PageObjectNumber = rc.Catalog.getPDFObjectNumberForPhysicalPage(Reference.PhysicalPageNumber);
                    if (PageObjectNumber > 0)
                    {
                        var MCD = new PDFInlineDictionary();
                        MCD.addEntry(Names.TYPE, Names.MCR);
                        MCD.addEntry(Names.MCID, new PrimitiveInteger(Reference.MCIDNumber));
                        MCD.addEntry(Names.PG, new IndirectReference(PageObjectNumber));
                        Kids.add(new PrimitiveInlineObject(CorrespondingPDFObject, MCD));
                    }
                }
            }

            // /K is written even when no kids were collected.
            CorrespondingPDFObject.addEntry(Names.K, Kids);

            Objects.push_back(new RenderedObject(rc, CorrespondingPDFObject));

            return Objects;
        }
    }

    /// <summary>
    /// Marker node for artifact content; it holds no data and only implements the tree-node
    /// interfaces.
    /// </summary>
    internal class FStructArtifact : IStructureTreeChildNode, IStructureStackable
    {
        public FStructArtifact()
        {

        }
    }
}
