/*
 * Builds the inline content of an index-page-citation-list from the index entries of the keys its
 * index-key-references point to. Generate is the entry point: CollectionCitations gathers one page
 * map per key reference, with duplicate physical pages dropped. IndexPageCitationList then merges
 * those pages across references or keeps them apart, and can build sequential ranges, as the
 * list's properties ask. generate_InlineContent writes each cited page into the current text
 * destination as a wrapper inline. The wrapper holds the separator, the replayed prefix, folio
 * prefix, formatted number or range, folio suffix and suffix XML.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.io;
using ibex4.logging;
using ibex4.logical;
using ibex4.reading;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.xml;
using ibex4.xml.tags;
using ibex4.intermediateformat;
using HarfBuzzSharp;
using Tag = ibex4.xml.tags.Tag;
using System.Collections.Generic;

namespace ibex4.indexing;

/// <summary>
/// Has no fields, so every call works only through its arguments and the rendering context.
/// </summary>
internal class IndexHelper
{
    /// <summary>
    /// Formats a physical page with the numbering of the page sequence that held the entry, not the
    /// index's own sequence: physical page to logical page, then that sequence's number format,
    /// possibly as roman numerals.
    /// </summary>
    private string getNumberFormattedWithContainingPageSequence(FRenderingContext rc, long containing_page_sequence_ono, FPhysicalPageNum PhysPageNum)
    {
        FLogicalPageNum logical_page_num = rc.getLogicalPageNumberFromPhysical(PhysPageNum);
        string number_format = rc.getNumberFormatForPageSequence(containing_page_sequence_ono);
        return IntHelper.FormatNumberMaybeRoman(rc, number_format, logical_page_num.Value);
    }
    /// <summary>
    /// Wraps text in a PCDATA node whose parent is the element on top of the context stack, then
    /// appends it to the current text destination; the parent is set before the text is added.
    /// </summary>
    private void AddWord(FRenderingContext rc, XMLContext context, string text)
    {

        FPCDATA fo_word = new FPCDATA(rc);
        fo_word.setParent(context.peek());
        fo_word.append(text, rc.getBidiTypeResolver());
        Tag.appendInlineToCurrentTextDestination(context, fo_word);
    }
    /// <summary>
    /// Returns null when the current element cannot take inline children, and the caller then
    /// writes nothing. Otherwise it returns a list, possibly empty, with one IndexKeyReference per
    /// reference that has a non-empty ref-index-key and at least one cited page.
    /// </summary>
    private IndexPageCitationList CollectionCitations(FRenderingContext rc, XMLContext context,
        FOIndexPageCitationList InCitations, ExtendedList<BlockOrInlineLevelNode> IndexKeyReferenceElements)
    {

        // Citations are inline nodes, so there is nowhere to place them inside an element that
        // accepts only blocks.
        if (!context.peek().getCanContainInlineLevelChildren())
        {
            Logger.getLogger().info("found a index-page-citation-list at " + InCitations.getXMLLocation()
                + " inside an element which cannot contain inline elements");
            return null;
        }
        IndexPageCitationList index_page_citations = new IndexPageCitationList();
        // run over <index-key-reference ref-index-keys
        foreach (FOIndexKeyReference ikr in IndexKeyReferenceElements)
        {
            // A reference without ref-index-key is warned about and skipped; the remaining
            // references are still processed.
            if (!ikr.GetHasPropertyNotInherited(Ids.REF_INDEX_KEY))
            {
                Logger.getLogger().warning("index-key-reference at " + ikr.getXMLLocation() + " has no ref-index-key attribute");
                continue;

            }
            string ref_index_key = ikr.get(Ids.REF_INDEX_KEY).getSpecifiedWithUnits();
            // create a data structure of pages for each key reference.
            if (StringHelper.empty(ref_index_key))
            {
                // An empty key is skipped without a warning.
                continue;
            }

            // Keyed by physical page so each page appears at most once per key reference, ordered
            // by the page number type's comparison.
            SortedDictionary<FPhysicalPageNum, CitedPage> page_refs = new SortedDictionary<FPhysicalPageNum, CitedPage>();
            List<AbstractIndexingObject> index_entries = rc.GetOrCreateIndexEntriesForIndexKey(ref_index_key);
            if (index_entries == null || index_entries.Count < 1)
            {
                // A key with no recorded entries contributes nothing to the list.
                continue;
            }
            // get the individual index-entries for each referenced key
            // Suppose an index-key has three citation points on the same page - mblah page 1, mblah page 1, mblah page 1. In that case, there will only be index-page-citations where the page-number-citation points to mblah page 1.
            foreach (AbstractIndexingObject iie in index_entries)
            {
                // For point entries the first entry seen for a page wins; later entries on that
                // page are ignored, even those of another index class.
                if (iie is IndexEntry)
                {
                    IndexEntry ie = (IndexEntry)iie;
                    if (!page_refs.ContainsKey(ie.PageNumberPhysical))
                    {
                        CitedPage cp = new CitedPage();
                        cp.creating_index_key_reference = ikr;
                        cp.PageNumber = ie.PageNumberPhysical;
                        cp.IndexClass = ie.index_class;
                        cp.containing_page_sequence_ono = ie.containing_page_sequence_ono;
                        cp.containing_page_sequence_header_offset = ie.containing_page_sequence_header_offset;
                        page_refs.Add(cp.PageNumber, cp);
                    }
                }
                else if (iie is IndexEntryRangeBegin iier)
                {
                    // An unclosed range has no end page, so it is warned about and contributes no
                    // pages.
                    if (!iier.bClosed)
                    {
                        Logger.getLogger().warning("index-entry-range-begin at " + iier.xml_location + " did not find the corresponding ending entry");
                        continue;
                    }
                    // A closed range is expanded into one CitedPage per physical page, both ends
                    // included: start 4 and end 6 give pages 4, 5 and 6. Pages already present
                    // keep their existing entry. If the start is after the end, nothing is added.
                    for (int x = iier.RangeStartPageNumber.Value; x <= iier.RangeEndPageNumber.Value; x++)
                    {
                        FPhysicalPageNum num = new FPhysicalPageNum(x);
                        if (!page_refs.ContainsKey(num))
                        {
                            CitedPage cp = new CitedPage();
                            cp.creating_index_key_reference = ikr;
                            cp.PageNumber = new FPhysicalPageNum(x);
                            cp.IndexClass = iier.index_class;
                            cp.containing_page_sequence_ono = iier.containing_page_sequence_ono;
                            cp.containing_page_sequence_header_offset = iier.containing_page_sequence_header_offset;
                            page_refs.Add(cp.PageNumber, cp);
                        }
                    }
                }
            }
            // References whose entries produced no pages, for example only unclosed ranges, are
            // left out.
            if (page_refs != null && page_refs.Count > 0)
            {
                IndexKeyReference ikr2 = new IndexKeyReference();
                // The internal object number is copied so setIndexKeyReferenceNumbers can later
                // stamp each page with its owning reference, which is how pages are grouped when
                // ranges are not merged across references.
                ikr2.index_key_reference_number = ikr.ObjectNumberInternal;
                ikr2.key = ref_index_key;
                ikr2.page_references = page_refs;
                index_page_citations.addPageReference(ikr2);
            }
        }
        return index_page_citations;
    }
    // top level entrypoint for index-page-citation-list
    public void Generate(FRenderingContext rc, XMLContext context, FOIndexPageCitationList fo_index_page_citation_list,
        ExtendedList<BlockOrInlineLevelNode> IndexKeyReferenceElements)
    {
        // nothing is refered to
        if (IndexKeyReferenceElements == null || IndexKeyReferenceElements.empty())
        {
            return;
        }
        // Null here means the list sits where inline content is not allowed; the reason has
        // already been logged.
        IndexPageCitationList merged_page_numbers = CollectionCitations(rc, context, fo_index_page_citation_list, IndexKeyReferenceElements);
        if (merged_page_numbers == null)
        {
            return;
        }
        // set the owning index-key-reference number on each cited page
        merged_page_numbers.setIndexKeyReferenceNumbers(fo_index_page_citation_list);
        // Only the exact strings "leave-separate" and "merge" are tested. Any other value of
        // merge-pages-across-index-key-references takes the merging branch, and any other value of
        // merge-sequential-page-numbers leaves the pages unranged.
        string merge_key_refs_s = fo_index_page_citation_list.get(Ids.MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES).getSpecifiedWithUnits();
        string merge_s = fo_index_page_citation_list.get(Ids.MERGE_SEQUENTIAL_PAGE_NUMBERS).getSpecifiedWithUnits();
        // Get the merge-key-references.
        // do it inside one key reference container, no merging between
        if ("leave-separate".Equals(merge_key_refs_s))
        {
            // Keeps every page of every reference, so a page cited by two references appears
            // twice.
            merged_page_numbers.mergePagesAcrossIndexKeyReferences_LeaveSep(fo_index_page_citation_list);
            // make ranges, sort etc.
            if ("merge".Equals(merge_s))
            {
                // Groups the pages by index class and builds ranges; the merged list is replaced
                // with the ranged result.
                merged_page_numbers.StepB_MergeSequentialPageNumbers(fo_index_page_citation_list);
            }
        }
        // do it across a the whole page sequence, merging key references and key classes.
        else
        {
            // Keeps only the first CitedPage for each page number, walking references in order and
            // then pages in ascending order within each.
            merged_page_numbers.mergePagesAcrossIndexKeyReferences_Merge(fo_index_page_citation_list);
            // make ranges, sort etc.
            if ("merge".Equals(merge_s))
            {
                merged_page_numbers.StepB_MergeSequentialPageNumbers(fo_index_page_citation_list);
            }
        }
        // The leave-separate path without ranges simply concatenates each reference's pages, so
        // this sort is what puts all citations in a single order before output.
        merged_page_numbers.getMergedPageReferences().Sort(new CitedPageComparer());
        // construct inline content.
        generate_InlineContent(rc, context, fo_index_page_citation_list, merged_page_numbers);
    }
    // build the inline contents of an index-page-citation-list
    public void generate_InlineContent(FRenderingContext rc, XMLContext context, FOIndexPageCitationList fo_index_page_citation_list,
        IndexPageCitationList index_page_citation_list)
    {
        // The first citation gets no separator in front of it; every later one gets one.
        bool bFirst = true;
        // Default separator used when no index-page-citation-list-separator child is present: a
        // comma kept on the same line as the citation before it.
        ExtendedMap<string, string> separator_property_overrides = new ExtendedMap<string, string>();
        // XEP on the xsl-fo-examples 13.15.9 ignores keep-with-previous.within-line.
        separator_property_overrides["character"] = StringHelper.make(',');
        separator_property_overrides["keep-with-previous.within-line"] = "always";
        // A plain space written after the default comma.
        ExtendedMap<string, string> word_space_property_overrides = new ExtendedMap<string, string>();
        word_space_property_overrides["character"] = StringHelper.make(' ');
        // Captured before any wrapper is pushed, so the default separator characters are parented
        // to the list's own element rather than to a citation wrapper.
        ObjectWithAttributes context_la = context.peek();
        FIntermediateFormat intermediate_format = rc.getIntermediateFormat();
        // Either element may be null; the loop then falls back to a comma plus space, or to a "-"
        // between range ends.
        FOIndexPageCitationListSeparator fo_final_sep = fo_index_page_citation_list.getListSeparator();
        FOIndexPageCitationRangeSeparator fo_final_range_sep = fo_index_page_citation_list.getRangeSeparator();

        BidiTypeResolver bidi_type_resolver = rc.getBidiTypeResolver();
        foreach (CitedPage cp in index_page_citation_list.getMergedPageReferences())
        {
            // Separator
            if (bFirst)
            {
                bFirst = false;
            }
            else if (fo_final_sep == null)
            {
                // Writes the comma as an FOCharacter with the overridden properties; a space is
                // used if the map's character entry is missing or empty.
                FOCharacter fo_c = new FOCharacter(rc);
                fo_c.SetProperties_ZOrder_Parent(separator_property_overrides, context, true);

                fo_c.setParent(context_la);
                char char_to_set = ' ';
                if (separator_property_overrides.ContainsKey("character"))
                {
                    string cs = separator_property_overrides["character"];
                    if (!StringHelper.empty(cs))
                    {
                        char_to_set = StringHelper.first_char(cs);
                    }
                }
                fo_c.appendCharacter(char_to_set, bidi_type_resolver);
                Tag.appendInlineToCurrentTextDestination(context, fo_c);
                // word space
                FOCharacter fo_c2 = new FOCharacter(rc);
                fo_c2.SetProperties_ZOrder_Parent(word_space_property_overrides, context, true);
                fo_c2.setParent(context_la);
                char char_to_set2 = ' ';
                if (word_space_property_overrides.ContainsKey("character"))
                {
                    string cs = word_space_property_overrides["character"];
                    if (!StringHelper.empty(cs))
                    {
                        char_to_set2 = StringHelper.first_char(cs);
                    }
                }
                fo_c2.appendCharacter(char_to_set2, bidi_type_resolver);
                Tag.appendInlineToCurrentTextDestination(context, fo_c2);
                bFirst = false;
            }
            else
            {
                // read combined page-number-citation-last and following-sibling::node() up to the page-number-citation
                FolioPrefixHelper.readXMLFromIndexPageCitationListSeparator(rc, fo_final_sep.getByteOffset(), context);
            }
            // Each citation gets its own inline carrying the attributes of the index-key-reference
            // that created it, so that reference's formatting applies to the number.
            FOInline pc_inline = new FOInline(rc);
            pc_inline.SetProperties_ZOrder_Parent(null, context, true);
            if (cp.creating_index_key_reference != null)
            {
                pc_inline.appendAttributesFrom(cp.creating_index_key_reference);
            }
            // Everything written until popWrapper lands inside this inline; the push and pop must
            // stay paired on every path through the loop body.
            context.pushWrapper(pc_inline);
            // The prefix element is read only from a reference that has children; pages without a
            // creating reference get none.
            if (cp.creating_index_key_reference != null && cp.creating_index_key_reference.empty() == false)
            {
                // Read from <index-page-number-prefix>
                FOIndexPageNumberPrefix fo_num_pfx = cp.creating_index_key_reference.getPrefix();
                if (fo_num_pfx != null)
                {
                    // Replays the prefix's stored XML from its byte offset into the current
                    // context.
                    FolioPrefixHelper.readXMLFromIndexPageNumberPrefix(rc, fo_num_pfx.getByteOffset(), context);
                }
            }
            // goto containing page sequence and read its folio prefix.
            IntermediateFormatHeader containing_pageseq_header = intermediate_format.getPageSeqHeaderWithOffset(cp.containing_page_sequence_header_offset);
            // Without a matching page sequence header no folio prefix is written.
            if (containing_pageseq_header != null)
            {
                IntermediateFormatHeader folio_prefix_header = FIntermediateFormat.getChildFolioPrefixHeader(containing_pageseq_header);
                if (folio_prefix_header != null)
                {
                    FolioPrefixHelper.readXMLFromFolioPrefix(rc, folio_prefix_header.byte_offset, context);
                }
            }
            // <leader>, etc - from with the containing page sequence
            // is in the range - look for a range_separator, may be default none
            // range end page-number
            // print a dash if no range separator else read from it.
            if (cp.bIsRange)
            {
                // A range is written as start number, separator, end number, for example 10-12.
                // The separator is a "-" word unless an index-page-citation-range-separator
                // element is replayed.
                string number = getNumberFormattedWithContainingPageSequence(rc, cp.containing_page_sequence_ono, cp.PageNumber);
                AddWord(rc, context, number);
                if (fo_final_range_sep == null)
                {
                    AddWord(rc, context, "-");
                }
                else
                {
                    FolioPrefixHelper.readXMLFromIndexPageCitationRangeSeparator(rc, fo_final_range_sep.getByteOffset(), context);
                }
                string number2 = getNumberFormattedWithContainingPageSequence(rc, cp.containing_page_sequence_ono, cp.RangeEnd);
                AddWord(rc, context, number2);
            }
            else
            {
                // A single page is written as one formatted number.
                string number = getNumberFormattedWithContainingPageSequence(rc, cp.containing_page_sequence_ono, cp.PageNumber);
                AddWord(rc, context, number);
            }
            // <trailer> etc. from the containing page header
            IntermediateFormatHeader folio_trailer_header = FIntermediateFormat.getChildFolioSuffixHeader(containing_pageseq_header);
            // The folio suffix of the containing sequence follows the number, mirroring the folio
            // prefix written before it.
            if (folio_trailer_header != null)
            {
                FolioPrefixHelper.readXMLFromFolioSuffix(rc, folio_trailer_header.byte_offset, context);
            }
            // Read from <index-page-number-suffix>, using the same ifh as the reader,
            // which is converted to an offset
            if (cp.creating_index_key_reference != null && cp.creating_index_key_reference.empty() == false)
            {
                FOIndexPageNumberSuffix fo_num_sfx = cp.creating_index_key_reference.getSuffix();
                if (fo_num_sfx != null)
                {
                    // The reference's suffix XML is replayed last, just before the wrapper closes.
                    FolioPrefixHelper.readXMLFromIndexPageNumberSuffix(rc, fo_num_sfx.getByteOffset(), context);
                }

            }
            // Closes this citation's wrapper so the next separator is written outside it.
            context.popWrapper();
        }
    }
};
