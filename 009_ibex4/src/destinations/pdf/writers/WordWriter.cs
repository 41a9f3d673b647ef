/*
 * Writes inline text objects to PDF. Write collects IDs, pushes a transform to the word's top edge
 * and paints the background on right-to-left lines. For PCDATA it splits the letters into FRun
 * runs, each with its own start transform, records them on the word and emits them through the
 * adapter. For PDF/UA the runs go inside a "Link" marked-content scope with an annotation tied to
 * that structure element; otherwise a link annotation may be made afterwards, and borders come
 * last. Static helpers get or create the page's hyperlink or cross-reference annotation and
 * generate its placement records.
 */
using ibex4.color;
using System;
using ibex4.constants;
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.destinations.pdf.writers
{
	/// <summary>
	/// Being an IDCollector gives Write its CollectIdsAndIndexKeys step before any drawing.
	/// </summary>
	class WordWriter : IDCollector, IPDFWriter
	{
        /// <summary>
        /// Possibly create a Hyperlink or CrossReference annotation, and perhaps corresponding PDF
        /// structure element for a hyperlink, and then also create placement records for the annotation.
        /// </summary>
        /// <param name="Adapter"></param>
        /// <param name="LinkStructurePDFNumber">
        /// If non-negative, then this is the object number of a PDF structure element that should get
        /// the annotation added to it if we are creating PDFUA files.
        /// </param>
        /// <param name="Word"></param>
        /// <returns>Returns the created FAnnotation, or null if there is no corresponding FO</returns>
        public static FAnnotation CreateAnnotationAndPlacementRecords(WriterAdapter Adapter, FInlineLevelNode Word, FPDFObjectNum LinkStructurePDFNumber)
        {
            // A null word returns before HyperlinkAnnotationCreated is set, so nothing is recorded
            // for it.
            if (Word == null)
            {
                return null;
            }
            FLogicalPage lpage = Adapter.rc.GetLogicalPage();

            // if we are processing a basic link, then by the end of processing the whole link, we should have set
            // and positioned the destination of the link
            Word.HyperlinkAnnotationCreated = true;
            FAnnotation cross_reference_or_external_hyperlink = null;
            // An internal destination makes a cross-reference annotation; without one an external
            // hyperlink annotation is used.
            var InternalDest = Word.getHyperlinkInternalDestination();
            bool BrandNew = false;
            FAnnotation CrossReferenceOrHyperlink;
            if (InternalDest != null)
            {
                (BrandNew, CrossReferenceOrHyperlink) = lpage.getOrCreateCrossReference(Adapter.rc, Word as WordBase);
                cross_reference_or_external_hyperlink = CrossReferenceOrHyperlink;
            }
            else
            {
                (BrandNew, CrossReferenceOrHyperlink) = lpage.getOrCreateHyperlink(Adapter.rc);
                cross_reference_or_external_hyperlink = CrossReferenceOrHyperlink;
            }
            /*
                12.1(5) …a PDF structure element of type Link shall be used for marked content associated with link annotations. 
            */
            Adapter.rc.CreatingPDFUA();
            // The annotation needs its object number before getNumber is read for the PDF/UA maps
            // below.
            cross_reference_or_external_hyperlink.setNumberIfZero(Adapter.rc);
            // Only a new annotation under PDF/UA is registered, keyed by the containing hyperlink
            // number, together with its alt text.
            if ((Adapter.rc.CreatingPDFUA() && BrandNew))
            {
                Adapter.rc.HyperlinkObjectNumberToPDFObjectNumber[Word.ContainingHyperlinkNumber] = cross_reference_or_external_hyperlink.getNumber();
                Adapter.rc.HyperlinkObjectNumberToAltText[Word.ContainingHyperlinkNumber] = Word.AltOfContainingBasicLink;
                // A negative number, as passed by callers with no Link structure element, skips
                // the parent-tree entry and the StructParent key.
                if (LinkStructurePDFNumber >= 0)
                {
                    // The parent-tree index returned here becomes the annotation's StructParent
                    // value, tying the annotation to the Link structure element.
                    int structParentIndex = Adapter.rc.Catalog.ParentTree.AddKeyForAnnotationHyperlinkNumber(Word.ContainingHyperlinkNumber,  LinkStructurePDFNumber) ;
                    cross_reference_or_external_hyperlink.addEntry(Names.STRUCTPARENT, new PrimitiveInteger(structParentIndex));
                }
            }

            cross_reference_or_external_hyperlink.cachePropertiesOfSourceObject(Adapter.getRC(), Word);

            // Only WordBase objects produce placement records; other inline nodes get the
            // annotation without them.
            if (Word is WordBase wordBase)
            {
                wordBase.GeneratePlacementRecords(cross_reference_or_external_hyperlink);
            }
            return cross_reference_or_external_hyperlink;
        }

        protected void writeBordersOnly(WriterAdapter adapter,
                         AreaStack stack, 
                         TransformationStack tstack,
                         FInlineLevelNode word,
                         bool add_objects)
        {
            // Don't limit these, limits applied as part of block boundaries
            adapter.WriteBorders(stack, tstack, word, add_objects);
        }
        
        protected void writeBackgroundOnly(WriterAdapter adapter,
                         AreaStack stack, 
                         TransformationStack tstack,
                         FInlineLevelNode word,
                         bool add_objects)
		{
			// A missing or transparent background paints nothing and pushes no transform.
			if(word.background_color == null || word.background_color.getIsTransparent() == true)
			{
				return;
			}
			// remember the weird fo:block backgrounds
			// but no need for this limiting -  fo:blocks are the limiting factor.
			tstack.push(TransformationHelper.makeTransform(tstack, word, word.allocation_offset_left_edge, 0));
            adapter.WriteBackground(stack, tstack, word, true, add_objects);
			tstack.pop();
		}

        protected void writeBackgroundOnlyNoTransforms(WriterAdapter adapter,
                                                       AreaStack stack,
                                                       TransformationStack tstack,
                                                       FInlineLevelNode word,
                                                       bool add_objects)
        {
            // Same transparency check as writeBackgroundOnly, but the background is painted in the
            // current transform without the left-edge shift.
            if (word.background_color == null || word.background_color.getIsTransparent() == true)
            {
                return;
            }
            // remember the weird fo:block backgrounds
            // but no need for this limiting -  fo:blocks are the limiting factor.
            adapter.WriteBackground(stack, tstack, word, true, add_objects);
        }

        public virtual void Write(WriterAdapter adapter, AreaStack stack, 
                          TransformationStack tstack,
                          object obj,
                          bool add_objects,
                          EPassType pass_type)
		{
			if(obj == null)
			{
				return;
			}
			// The direct cast requires obj to be a WordBase and throws for any other type.
			WordBase word =  ((WordBase) obj);
            // Stays 0 when the word has no containing line; this value is stamped on every run
            // made below.
            long LineObjectNumber = 0;
            FFOLine Line = word.getContainingLine();
            if (Line != null)
            {
                LineObjectNumber = Line.ObjectNumberInternal;
            }

            /*
                (1) If the FPCDATA is a child of FOInlineContainer, then the words in it are part of an abstract WordBase object
            */

            CollectIdsAndIndexKeys(adapter, stack, tstack, word, add_objects);
            /*
                (2) Record whether we should create annotations and structure elements for links.
            */
            bool CreateMarkedContentAndAnnotationsForLinks = true;
            // Everything written inside this block, including the run transforms computed by
            // CreateRuns, includes the word's top-edge offset on tstack.
            using (PushTransform x = new PushTransform(tstack, word, 0, word.allocation_offset_top_edge))
			{
                // Backgrounds are painted here only for words on right-to-left lines.
                if (Line != null && Line.getRTL())
                {
                    writeBackgroundOnly(adapter, stack, tstack, word, add_objects);
                }

                /**
                This assumes the word size is small enough so that all letters
                have the same foreground colour and are all underline in the same way.

                Also each cdata text run has a different color and underline attribute.
                */
                FPDFObjectNum LinkStructurePDFNumber = new FPDFObjectNum(-1);
                // Only PCDATA words that should create a text object produce runs; other words
                // reach only the link and border steps.
                if (word is FPCDATA fpcdata && word.getShouldCreateTextObject(adapter.getRC()))
                {
                    /*
                         (3) Create the runs for the PCDATA
                     */
                    ExtendedList<FRun> runs = CreateRuns(adapter, tstack, fpcdata, LineObjectNumber);
					// Link marked content applies only for PDF/UA output, inside a basic link, and
					// on the pass that adds objects.
					bool BasicLinkMarkedContent = adapter.rc.CreatingPDFUA() && word.getInsideABasicLink() && add_objects;
					
					// CreateRuns returns null for an empty word, so the null check is needed.
					if (runs != null && runs.Count > 0 && add_objects)
					{
						// Cleared first, so after this call the word's list holds only the
						// non-empty runs made by this call.
						fpcdata.TextRunObjectsCreatedByThisWord.Clear();
						foreach (FRun run in runs)
						{
							if (run.isEmpty())
							{
								continue;
							}
							fpcdata.addTextObjectIfKeeping(run);
						}

                        // C# allows a null resource in using, so when no Link scope is needed the
                        // block runs without one.
                        using (IDisposable LinkMarker = BasicLinkMarkedContent ? new MarkedContentScope(adapter,
                                                    "Link",
                                                    word.z_index,
                                                    add_objects,
                                                    word.XmlLang
                                                    ) : null)
                        {
                            // The scope's child structure element is tagged with the hyperlink
                            // number, and its PDF object number is kept for the annotation's
                            // parent-tree entry.
                            if (LinkMarker is MarkedContentScope)
                            {
                                FStructElem LinkStructure = ((MarkedContentScope)LinkMarker).Child;
                                if (LinkStructure != null)
                                {
                                    LinkStructure.HyperlinkNumber = word.ContainingHyperlinkNumber;
                                    LinkStructurePDFNumber = LinkStructure.CorrespondingPDFObject.getNumber();
                                }
                             }

                            FAnnotation LinkAnnotation = null;
                            if (BasicLinkMarkedContent)
                            {
                                // Called after the Link scope is opened, so LinkStructurePDFNumber
                                // already holds the structure element's number, or -1 if there was
                                // none.
                                LinkAnnotation = CreateAnnotationAndPlacementRecords(adapter, word, LinkStructurePDFNumber);
                            }
                            foreach (FRun run in runs)
							{
								if (run.isEmpty())
								{
									continue;
								}
								// Each run gets its own transformation matrix.
								FTransform current_transform = run.TransformToStartOfRun ;
								if (BasicLinkMarkedContent)
								{
									// Link runs are passed the annotation so the adapter can
									// associate the text with it.
									adapter.addLinkTextRun(current_transform, run, word.z_index, add_objects, LinkAnnotation);
								}
								else
								{
									adapter.addTextRun(current_transform, run, word.z_index, add_objects);
								}
							}
						}
                    }
                }
                // Outside PDF/UA, link annotations are made here with no structure element, so -1
                // is passed as its number.
                if (!(adapter.rc.CreatingPDFUA()))
				{
					if((add_objects && word.getInsideABasicLink() && (!(adapter.rc.bHaveStartedRenderingDeferredLines)))
                            && 
						(word.getInsideABasicLink()) && (!word.HyperlinkAnnotationCreated) | (CreateMarkedContentAndAnnotationsForLinks)) 
					{
						// Create links in FPCDATA, or a FOCharacter, unless this is a marker for the end of text.
						CreateAnnotationAndPlacementRecords(adapter, word, new FPDFObjectNum(-1));
					}
				}
				// Borders are written last, still inside the top-edge transform, so they are drawn
				// after the text.
				writeBordersOnly(adapter,stack,tstack,word, add_objects);
			}
		}
        public ExtendedList<FRun> CreateRunsNew(WriterAdapter adapter, TransformationStack tstack, FPCDATA word, long creating_line_object_number)
        {
            // An empty word yields null rather than an empty list.
            if (word.empty())
            {
                return null;
            }
            IChecker check_attributes = adapter.getRC();
            ExtendedList<FRun> result = new ExtendedList<FRun>();
            FRun current_run = null;
            int current_ipd = 0;
            // Justification, decorations, colour and font size are read once from the word and
            // shared by every run it makes.
            bool current_justify = word.getJustified();
            String current_decoration_underline = word.get(Ids.TEXT_DECORATION_UNDERLINE).getString(word);
            String current_decoration_overline = word.get(Ids.TEXT_DECORATION_OVERLINE).getString(word);
            String current_decoration_linethrough = word.get(Ids.TEXT_DECORATION_LINE_THROUGH).getString(word);
            FOColour current_color = ColorFactory.make(word.get(Ids.COLOR).getSpecifiedWithUnits());
            float current_font_size = word.FontSize;
            foreach (FLetter Letter in word)
            {
                // Suppressed letters are skipped entirely and add no width to current_ipd.
                if (!Letter.suppressed)
                {
                    bool is_first_run = result.empty();
                    // A letter with a non-zero Harfbuzz x offset always starts its own run,
                    // because the offset is applied only through the run's start transform.
                    bool has_x_offset = Letter.HarfbuzzXOffsetApplies && Letter.HarfbuzzXOffset != 0;
                    // When is_first_run is true the || short-circuits, so the still-null
                    // current_run is never dereferenced.
                    bool different_font = is_first_run || (!current_run.getHasThisFont(Letter.LetterFontHandle));
                    // A diacritic is any letter whose y adjust differs from the current run's
                    // start dy. Example: y adjusts 0, 0, 300, 0 split into runs at the third
                    // letter (300 ≠ 0) and the fourth (0 ≠ 300).
                    bool is_a_diacritic = is_first_run == false && Letter.DiacriticYAdjust != current_run.LocalSpaceTransformToStartOfRun.dy;
                    bool make_new_run = is_first_run || different_font || is_a_diacritic || has_x_offset;
                    if (make_new_run)
                    {
                        current_run = new FRun(current_font_size,
                                           Letter.LetterFontHandle,
                                           creating_line_object_number);

                        current_run.justified = current_justify;
                        current_run.decoration_underline = current_decoration_underline;
                        current_run.decoration_overline = current_decoration_overline;
                        current_run.decoration_linethrough = current_decoration_linethrough;
                        current_run.allocation_offset_start_edge = word.allocation_offset_left_edge;
                        // Run height is the smaller of the allocated height and ascent plus
                        // descent. Example: allocation 14000, above 9000 and below 3000 give
                        // 12000.
                        current_run.RunAllocationBPD = Math.Min(word.allocation_block_progression_dimension,
                                                                                    word.above_baseline + word.below_baseline);
                        current_run.baseline_shift = word.baseline_shift;
                        current_run.color = current_color;
                        current_run.setOffsets(word.allocation_offset_left_edge, word.ascender);
                        // The run starts at the total width of all earlier letters of the word
                        // plus this letter's x offset, and is lowered or raised by its diacritic
                        // adjust. Example: earlier widths 500 and 600 with offset 0 give x = 1100.
                        current_run.LocalSpaceTransformToStartOfRun = new FTransform(current_ipd + Letter.HarfbuzzXOffset,
                                                                                                                                Letter.DiacriticYAdjust,
                                                                                                                                0f);
                        // The local transform is combined with the current top of tstack, so
                        // callers must push the word's transforms before calling.
                        current_run.TransformToStartOfRun = current_run.LocalSpaceTransformToStartOfRun.Multiply(tstack.peek());
                        current_run.bIsADiacritic = is_a_diacritic;
                        current_run.bHasXOffset = has_x_offset;

                        result.push_back(current_run);
                    }
                    current_run.push_back(Letter);

                    // keep track of the ipd
                    current_run.RunAllocationIPD += Letter.getWidth();
                    current_ipd += Letter.getWidth(); ;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds runs with the same splitting rules as CreateRunsNew, but tracks the last run's
        /// diacritic adjust in a local. The start transform is multiplied in place, and no
        /// LocalSpaceTransformToStartOfRun is set on the run.
        /// </summary>
        public ExtendedList<FRun> CreateRunsOld(WriterAdapter adapter, TransformationStack tstack, FPCDATA word, long creating_line_object_number)
        {
            if (word.empty())
            {
                return null;
            }
            IChecker check_attributes = adapter.getRC();
            ExtendedList<FRun> result = new ExtendedList<FRun>();
            FRun current_run = null;
            int current_ipd = 0;
            bool current_justify = word.getJustified();
            String current_decoration_underline = word.get(Ids.TEXT_DECORATION_UNDERLINE).getString(word);
            String current_decoration_overline = word.get(Ids.TEXT_DECORATION_OVERLINE).getString(word);
            String current_decoration_linethrough = word.get(Ids.TEXT_DECORATION_LINE_THROUGH).getString(word);
            FOColour current_color = ColorFactory.make(word.get(Ids.COLOR).getSpecifiedWithUnits());
            float current_font_size = word.FontSize;
            int last_diacritic_y_adjust = 0;
            foreach (FLetter Letter in word)
            {
                if (!Letter.suppressed)
                {
                    // last_diacritic_y_adjust changes only when a run is started, so each letter
                    // is compared with the start of the current run, not with the previous letter.
                    bool is_a_diacritic = Letter.DiacriticYAdjust != last_diacritic_y_adjust;
                    bool has_x_offset = Letter.HarfbuzzXOffsetApplies && Letter.HarfbuzzXOffset != 0;
                    if ((result.empty()
                        || (!current_run.getHasThisFont(Letter.LetterFontHandle))
                        || is_a_diacritic
                        || has_x_offset))
                    {
                        current_run = new FRun(current_font_size,
                                           Letter.LetterFontHandle,
                                           creating_line_object_number);

                        current_run.justified = current_justify;
                        current_run.decoration_underline = current_decoration_underline;
                        current_run.decoration_overline = current_decoration_overline;
                        current_run.decoration_linethrough = current_decoration_linethrough;
                        current_run.allocation_offset_start_edge = word.allocation_offset_left_edge;
                        current_run.RunAllocationBPD = Math.Min(word.allocation_block_progression_dimension,
                                                                                    word.above_baseline + word.below_baseline);
                        current_run.baseline_shift = word.baseline_shift;
                        current_run.color = current_color;
                        current_run.setOffsets(word.allocation_offset_left_edge, word.ascender);
                        last_diacritic_y_adjust = Letter.DiacriticYAdjust;
                        FTransform TransformToStartOfRun = tstack.peek();
                        FTransform tfRun = new FTransform(current_ipd + Letter.HarfbuzzXOffset,
                                                                                last_diacritic_y_adjust,
                                                                                0f);

                        // Premultiplies the run's offset into the current top of tstack, giving
                        // the run's transform in the enclosing space.
                        tfRun.MultiplyInPlace(TransformToStartOfRun);
                        current_run.TransformToStartOfRun = tfRun;
                        current_run.bIsADiacritic = is_a_diacritic;
                        current_run.bHasXOffset = has_x_offset;

                        result.push_back(current_run);
                    }
                    current_run.push_back(Letter);

                    // keep track of the ipd
                    current_run.RunAllocationIPD += Letter.getWidth();
                    current_ipd += Letter.getWidth(); ;
                }
            }
            return result;
        }
        /// <summary>
        /// Run creation currently goes through CreateRunsNew.
        /// </summary>
        public ExtendedList<FRun> CreateRuns(WriterAdapter adapter, TransformationStack tstack, FPCDATA word, long creating_line_object_number)
        {
            return CreateRunsNew(adapter, tstack, word, creating_line_object_number);
        }
        /// <summary>
        /// Possibly create a Hyperlink or CrossReference annotation, and create
        /// placement records for it. This is for content in the footnote areas. 
        /// These are output at the end of the document as top-level objects, so
        /// we don't know until then exactly where the hyperlink should go.
        /// Therefore we just create the object now, and fix later (to top-level.)
        /// </summary>
        /// <param name="adapter"></param>
        /// <param name="word"></param>
        public static void writeHyperLink(WriterAdapter adapter, FInlineLevelNode word)
        {
            if (word == null)
            {
                return;
            }
            var rc = adapter.getRC();
            FLogicalPage lpage = rc.GetLogicalPage();

            // if we are processing a basic link, then by the end of processing the whole link, we should have set
            // and positioned the destination of the link
            word.HyperlinkAnnotationCreated = true;
            FAnnotation cross_reference_or_external_hyperlink = null;
            var InternalDest = word.getHyperlinkInternalDestination();
            var key = word.ContainingHyperlinkNumber;
            FAnnotation CrossReferenceOrHyperlink;
            // The choice between cross-reference and hyperlink follows the same rule as in
            // CreateAnnotationAndPlacementRecords; only the annotation part of each returned pair
            // is used.
            if (InternalDest != null)
            {
                CrossReferenceOrHyperlink = lpage.getOrCreateCrossReference(rc, word as WordBase).Item2;
                cross_reference_or_external_hyperlink = CrossReferenceOrHyperlink;
            }
            else
            {
                CrossReferenceOrHyperlink = lpage.getOrCreateHyperlink(rc).Item2;
                cross_reference_or_external_hyperlink = CrossReferenceOrHyperlink;
            }

            cross_reference_or_external_hyperlink.cachePropertiesOfSourceObject(rc, word);

            // Recording the annotation on the word leaves a list of the annotations made from it.
            if (word is FPCDATA fpcdata)
            {
                fpcdata.AnnotationsCreatedFromThisWord.Add(cross_reference_or_external_hyperlink);
            }
            if (word is WordBase wordBase)
            {
                wordBase.GeneratePlacementRecords(cross_reference_or_external_hyperlink);
            }
        }

    }
}
