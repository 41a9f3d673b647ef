/*
 * Maps layout objects to their PDF writers and drives the writing. Write looks up a writer by
 * exact runtime type and then by base types in a static table, falling back to the object's own
 * IPDFWritable writer. It collects IDs for objects with a NullWriter that carry an id, skips
 * objects hidden by their own visibility, and pushes the object on the AreaStack around the writer
 * call. A warning is logged when no writer exists. The enumerable helpers write each item in turn;
 * the PDF/UA line variant wraps items in Span marked content when any item has a language or
 * abbreviation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf.leaderwriters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tableandcaption;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.formattingobjects.inline;
using ibex4.utils;
using ibex4.color;

namespace ibex4.destinations.pdf.writers
{
	class WriterFactory
    {
        public static IPDFWriter GetWriterFromWritersTable(object Target)
        {
            if (Target == null)
            {
                return null;
            }

            Type TypeOfTarget = Target.GetType();
            // A footnote anchor with no letters maps to the NullWriter entry; one with letters is
            // written by the FPCDATA writer, that is, as ordinary text.
            if (Target is PCDATA_FootnoteAnchor)
            {
                if ((Target as PCDATA_FootnoteAnchor).getLetterCount() == 0)
                {
                    return WriterMap[typeof(PCDATA_FootnoteAnchor)];
                }
                return WriterMap[typeof(FPCDATA)];
            }

            // Walks up the type hierarchy, so a subclass with no entry of its own uses its nearest
            // ancestor's writer. For example, a type derived only from FOBlock resolves to the
            // BlockWriter entry.
            while (TypeOfTarget != null)
            {
                if (WriterMap.ContainsKey(TypeOfTarget))
                {
                    return WriterMap[TypeOfTarget];
                }
                TypeOfTarget = TypeOfTarget.BaseType;
            }
            // Reached when neither the type nor any base type has an entry; Write then tries
            // IPDFWritable.
            return null;
        }

        /// <summary>
		/// This is a static set of writers for specific cases - since this will be the main writer for 
		/// many areas it is useful for it to be encapsulated in this factory.
		/// In addition, the pdf writers that everything uses are kept here.
		/// </summary>
		private static Dictionary<Type, IPDFWriter> WriterMap = new Dictionary<Type, IPDFWriter>()
		{
			{typeof(FOBlock), new BlockWriter()},
			{typeof(FOBlockContainer), new BlockContainerWriter()},
			{typeof(BlockWithBlockLevelChildren), new BlockWithBlockLevelChildrenWriter()},

			{typeof(LimitedRegion), new RegionWriter()},
            {typeof(RegionEnd), new RegionWriter()},
            {typeof(FORegionBody), new RegionWriter()},
            {typeof(MainReferenceArea), new SubRegionWriter()},
            {typeof(FSpanReferenceArea_All), new SpanReferenceAreaWriter() },
            {typeof(NormalFlowReferenceArea), new NormalFlowReferenceAreaWriter() },
            {typeof(BeforeFloatReferenceArea), new SubRegionWriter()},
            {typeof(FootnoteReferenceArea), new SubRegionWriter()},
            {typeof(FSpanReferenceArea_None), new SpanReferenceAreaWriter() },

            {typeof(FOTableBody), new TableBodyWriter()},
			{typeof(FOTableRow), new TableRowWriter()},
			{typeof(FOTableCell), new TableCellWriter()},

            {typeof(FOTableAndCaption_After), new TableAndCaptionWriter()},
            {typeof(FOTableAndCaption_Before), new TableAndCaptionWriter()},
            {typeof(FOTableAndCaption_End), new TableAndCaptionWriter()},
            {typeof(FOTableAndCaption_Horizontal), new TableAndCaptionWriter()},
            {typeof(FOTableAndCaption_Start), new TableAndCaptionWriter()},
            {typeof(FOTableAndCaption_Vertical), new TableAndCaptionWriter()},

            {typeof(FOTableHeader), new TableBodyWriter()},
			{typeof(FOTableFooter), new TableBodyWriter()},
			{typeof(FOTableCaption), new BlockWithBlockLevelChildrenWriter()},

			{typeof(FOTableWithVariableHeaders_Collapsed_Borders), new TableWriter()},
			{typeof(FOTableWithVariableHeaders_Separate_Borders), new TableWriter()},
			{typeof(FOTableWithFixedHeaders_Collapsed_Borders), new TableWriter()},
			{typeof(FOTableWithFixedHeaders_Separate_Borders), new TableWriter()},

			{typeof(FFOLine), new LineWriter()},
			{typeof(FPCDATA), new WordWriter()},
			{typeof(PCDATA_WordBreak), new WordBreakWriter()},
			{typeof(PCDATA_FootnoteAnchor), new NullWriter()},
			{typeof(PCDATA_ZeroWidthSpace), new WordBreakWriter()},
			{typeof(PCDATA_LineBreak), new WordWriter()},
			{typeof(LineCreationTrigger), new NullWriter()},
			{typeof(InlineStartMarker), new InlineStartMarkerWriter()},
			{typeof(InlineEndMarker), new NullWriter()},
			{typeof(FootnoteAnchor), new NullWriter()},
			{typeof(FOFloatAnchor_InlineLevel), new NullWriter()},
			{typeof(FOLeader), new LeaderWriter()},
			{typeof(FOExternalGraphic), new ExternalGraphicWriter()},
			{typeof(FOCharacter), new WordWriter()},


            {typeof(FSegmentListWrapper), new SegmentListHolderWriter()},
			{typeof(FPointPath), new PathWriter()},
			{typeof(Segment), new SegmentWriter()},
            {typeof(FilledRectangle), new FilledRectangleWriter()},

            {typeof(FOPageNumber), new WordWriter()},
            {typeof(FOPageNumberCitationLast), new WordWriter()},
            {typeof(FOPageNumberCitation), new WordWriter()},

            {typeof(FOIndexRangeBegin_BlockLevel), new IndexRangeBeginWriter()},
            {typeof(FOIndexRangeBegin_InlineLevel), new IndexRangeBeginWriter()},
            {typeof(FOIndexRangeEnd_BlockLevel), new IndexRangeEndWriter()},

            {typeof(FOListBlock), new ListBlockWriter()},
            {typeof(FOListItem), new ListItemWriter()},
            {typeof(FOListItemLabel), new BlockWithBlockLevelChildrenWriter()},
            {typeof(FOListItemBody), new BlockWithBlockLevelChildrenWriter()},

            {typeof(FOFootnoteBody), new BlockWithBlockLevelChildrenWriter()},
			{typeof(FOInlineContainer), new InlineContainerWriter()},
            {typeof(BlockLevelAspect), new BlockWriter()},


            {typeof(FOFloat_Side), new BlockWithBlockLevelChildrenWriter()},
            {typeof(FOFloat_Before), new BlockWithBlockLevelChildrenWriter()},

            {typeof(FOCustomPageNumberCitation_InsertCurrentValue), new WordWriter()},
            {typeof(FOCustomPageNumberCitation_InsertMaxValue), new WordWriter()},
            {typeof(IbexVersion), new WordWriter()}

        };

		/// <summary>
		/// Shared writer instances kept beside the table, separate from the instances stored in
		/// WriterMap.
		/// </summary>
		public static readonly IPDFWriter wordWriter = new WordWriter();
		public static readonly IPDFWriter wordBreakWriter = new WordBreakWriter();
		public static readonly IPDFWriter inlineStartMarkerWriter = new InlineStartMarkerWriter();
		public static readonly IPDFWriter continuationStartMarkerWriter = new PDFInlineContinuationMarkerWriter();

        public static void WriteEnumerable(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, IEnumerable Collection, bool add_objects, EPassType pass_type)
		{
            if (Collection == null)
			{
				return;
			}
			foreach (object o in Collection)
			{
				Write(adapter, stack, tstack, o, add_objects, pass_type);
			}
		}
        /// <summary>
        /// Writes a line's items for PDF/UA. A first pass decides whether any item needs its own
        /// Span; if none does, the items are written plainly into the enclosing element.
        /// </summary>
        static public void WriteEnumerablePDFUALine(WriterAdapter adapter,
                                     AreaStack stack,
                                     TransformationStack tstack,
                                     System.Collections.IEnumerable Collection,
                                     bool add_objects,
                                     EPassType pass_type)
        {
            if (Collection == null)
            {
                return;
            }
            bool XmlLangPropertySpecified = false;
            bool EInContent = false;
            foreach (var o in Collection)
            {
                if (o is ObjectWithAttributes)
                {
                    ObjectWithAttributes owa = (ObjectWithAttributes)o;
                    // Inline markers are ignored when deciding whether Spans are needed.
                    if (owa is InlineMarker)
                    {
                        continue;
                    }
                    // A non-empty XmlLang on any single item is enough to make every item get a
                    // Span.
                    if (owa.XmlLang != "")
                    {
                        XmlLangPropertySpecified = true;
                    }
                    if (owa.get(Ids.IBEX_ABBREV).getString(owa) != "")
                    {
                        EInContent = true;
                    }
                }
            }
            if (XmlLangPropertySpecified || EInContent)
            {
                /*
                    Create a Span
                */
                foreach (var o in Collection)
                {
                    if (o is ObjectWithAttributes)
                    {
                        ObjectWithAttributes owa = (ObjectWithAttributes)o;
                        FInlineNamesMap SpanAttributes = null;
                        // Inline markers still get a Span scope on this path, but never an E
                        // attribute.
                        if (!(owa is InlineMarker))
                        {
                            var EValue = owa.get(Ids.IBEX_ABBREV).getString(owa);
                            if (EValue != "")
                            {
                                // The abbreviation value becomes the Span's E attribute; without
                                // it SpanAttributes stays null.
                                SpanAttributes = new FInlineNamesMap();
                                SpanAttributes[Names.E] = EValue;
                            }
                        }
                        using (MarkedContentScope scope = new MarkedContentScope(adapter, "Span", owa.z_index, add_objects, owa.XmlLang, null, SpanAttributes))
                        {
                            Write(adapter, stack, tstack, o, add_objects, pass_type);
                        }
                    }
                }
            }
            else
            {
                /*
                    No Span is required – just pass the properties in a Lbody (or Caption)
                  */
                foreach (object o in Collection)
                {
                    Write(adapter, stack, tstack, o, add_objects, pass_type);
                }
            }
        }
        public static void WriteEnumerator(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, IEnumerator enumerator, bool add_objects, EPassType pass_type)
		{
            if (enumerator == null)
            {
                return;
            }
			// Consumes the enumerator from its current position; it is not reset first.
			while (enumerator.MoveNext())
			{
				object o = enumerator.Current;
				Write(adapter, stack, tstack, o, add_objects, pass_type);
			}
		}
		
		public static void Write(WriterAdapter adapter, AreaStack stack, TransformationStack tstack, object ObjectToWrite, 
                                bool add_objects, EPassType pass_type = EPassType.Normal)
		{
			if(ObjectToWrite == null)
			{
				return;
			}
			{
				// The type table takes precedence over a writer the object supplies through
				// IPDFWritable.
				IPDFWriter writer = GetWriterFromWritersTable(ObjectToWrite);
				if(writer == null && ObjectToWrite is IPDFWritable writable)
					writer = writable.getWriter();
                if (writer != null)
                {
                    // These "unwritable" objects are never rendered, but may have hidden properties.
                    // So, we do a pre-pass, and collect any properties that may apply to elements, words
                    // and so on.
                    if (ObjectToWrite is ObjectWithAttributes objectWithAttributes)
                    {
                        // NullWriter objects are never drawn, so an id set on the object itself is
                        // collected here instead. This happens before the visibility check, so a
                        // hidden object still contributes its id.
                        if (writer is NullWriter && objectWithAttributes.GetHasPropertyNotInherited(Ids.ID))
                        {
                            // Collect the header identifiers, etc., in this case
                            ((IDCollector)writer).CollectIdsAndIndexKeys(adapter, stack, tstack, (ObjectWithAttributes)ObjectToWrite, add_objects);
                        }
                        // Visibility is checked only when the object itself specifies it. A hidden
                        // object returns before the stack push, so neither it nor anything its
                        // writer would write is output.
                        if (objectWithAttributes.GetHasPropertyNotInherited(Ids.VISIBILITY))
                        {
                            if (objectWithAttributes.get(Ids.VISIBILITY).getString(objectWithAttributes) == "hidden")
                            {
                                return;
                            }
                        }
                    }
                    // we need to keep information about the current line, block, etc ...
                    stack.push((ObjectWithAttributes)ObjectToWrite); // these objects are all subclasses of ObjectWithAttributes.
                    // The writer runs with the object on top of the AreaStack, so nested writes
                    // can find their containing line, block and so on; the pop afterwards restores
                    // the caller's stack.
                    writer.Write(adapter, stack, tstack, ObjectToWrite, add_objects, pass_type);
                    stack.pop();
					return;
				}
			}

			// Objects with no writer are logged and skipped rather than failing the write.
			Logger.getLogger().warning("no writer found for object of class " + ObjectToWrite.GetType().Name);
		}
	}
}
