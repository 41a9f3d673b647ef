using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.utils;
using ibex4.xml;

using System.Collections.Generic;

namespace ibex4.indexing;

/// <summary>
/// Collects cited pages per index-key-reference, then merges them into single pages and ranges. The
/// result is in _merged_page_references.
/// </summary>
internal class IndexPageCitationList
{
    public ExtendedMap<object, object> _ranges_by_index_class = new ExtendedMap<object, object>();
    private ExtendedList<object> _page_references = new ExtendedList<object>();
    private ExtendedList<object> _merged_page_references = new ExtendedList<object>();
    public void setIndexKeyReferenceNumbers(FOIndexPageCitationList fo)
    {
        // Must run before the non-merging grouping, which groups pages by parent_ikr_number.
        for (int i = 0; i < _page_references.size(); i++)
        {
            IndexKeyReference ikr = (IndexKeyReference)_page_references.getAt(i);
            foreach (CitedPage cp in ikr.page_references.Values)
            {
                cp.parent_ikr_number = ikr.index_key_reference_number;
            }
        }
    }
    // perform the step (b) on figure 13-10.
    public void StepB_MergeSequentialPageNumbers(FOIndexPageCitationList fo)
    {
        // Property 233 chooses whether pages from different key references may merge into one
        // range. Only the exact value "merge" enables it.
        string merge_s = fo.get(Ids.MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES).getSpecifiedWithUnits();
        bool merge_ranges = "merge".Equals(merge_s);
        //requirement from the standard: 
        //"If an index-page-citation-list contains one or more index-page-citations where the auto-ranges attribute has the value merge, the user agent must:
        //(Our numbers * have removed some of the requirements and replaced them with **.The rest have been modified.)
        //1.** collect the individual index-page-citation objects into ranges on a per-index-class basis.see Figure 13-10;
        //2. sort the ranges and individual values by the page number, and separate out the ranges.See Figure 13-13;
        //3. insert the index-page-number-range-separator between ranges involving two page numbers — giving..
        ExtendedMap<object, object> ranges_by_key_class = new ExtendedMap<object, object>();
        // Groups the current merged pages by index class, so ranges never span two classes.
        foreach (CitedPage cp in _merged_page_references)
        {
            if (ranges_by_key_class.ContainsKey(cp.IndexClass))
            {
                ExtendedList<object> this_cp = (ExtendedList<object>)ranges_by_key_class.getObject(cp.IndexClass);
                this_cp.push_back(cp);
            }
            else
            {
                ExtendedList<object> pg_list = new ExtendedList<object>();
                pg_list.push_back(cp);
                ranges_by_key_class.setObject(cp.IndexClass, pg_list);
            }
        }
        // Each call replaces _merged_page_references with the combined result of all classes
        // processed so far. The last call therefore leaves every class in the list.
        foreach (KeyValuePair<object, object> entry in ranges_by_key_class)
        {
            ExtendedList<object> v = (ExtendedList<object>)entry.Value;
            mergeSequentialPagesInOneKeyClass(v, merge_ranges, (string)entry.Key);
        }
    }
    // take a sorted list of cited pages and make them into pages and ranges, by index key
    private ExtendedList<object> makeRangesFromListOfCitedPages(ExtendedList<object> list)
    {
        CitedPage last = null;
        ExtendedList<object> local_merged = new ExtendedList<object>();
        foreach (CitedPage cp in list)
        {
            if (ExtendedList<object>.empty(local_merged))
            {
                local_merged.push_back(cp);
                last = cp;
            }
            else
            {
                bool bAddToLast = false;
                // add to the end of the range like 10-12
                if (last.getLastPage() == cp.PageNumber)
                {
                    // The Specification says that the auto-ranges merge should not affect this.
                    bAddToLast = true;
                }
                // adjacent pages so we create a range.
                // use getLastPage() because CitedPage1 might have a range already.
                else if (last.getLastPage() + 1 == cp.PageNumber)
                {
                    // Mutates the first CitedPage in place, so the input objects change.
                    last.bIsRange = true;
                    last.RangeEnd = cp.PageNumber;
                    bAddToLast = true;
                }
                if (!bAddToLast)
                {
                    local_merged.push_back(cp);
                    last = cp;
                }
            }
        }
        return local_merged;
    }
    /// <summary>
    /// Builds sorted ranges for one index class, stores them under that class, then rebuilds
    /// _merged_page_references from all stored classes, sorted.
    /// </summary>
    private void mergeSequentialPagesInOneKeyClass(ExtendedList<object> list, bool merge_ranges, string index_class)
    {
        ExtendedList<object> localMerged = new ExtendedList<object>();
        ExtendedList<object> ranges_by_key_class = new ExtendedList<object>();
        ExtendedList<object> merged = null;
        //  merging pages irrespective of index-key
        if (merge_ranges)
        {
            // "sort the ranges and individual values by the page number, and separate out the ranges"
            list.Sort(new CitedPageComparer());
            ranges_by_key_class.push_back(list);
        }
        // merging only those within the same index-key
        else
        {
            // Keyed by the owning key-reference number, so pages are merged only within the same
            // key reference.
            ExtendedMap<long, object> pages_by_ikr = new ExtendedMap<long, object>();
            // collect those in one key/key-reference
            foreach (CitedPage cp in list)
            {
                ExtendedList<object> ikr_list = null;
                if (pages_by_ikr.ContainsKey(cp.parent_ikr_number))
                {
                    ikr_list = (ExtendedList<object>)pages_by_ikr[cp.parent_ikr_number];
                }
                else
                {
                    ikr_list = new ExtendedList<object>();
                    pages_by_ikr[cp.parent_ikr_number] = ikr_list;
                }
                ikr_list.push_back(cp);
            }
            // sort each sub-list
            foreach (KeyValuePair<long, object> entry in pages_by_ikr)
            {
                ExtendedList<object> sorted_list = (ExtendedList<object>)entry.Value;
                sorted_list.Sort(new CitedPageComparer());
                ranges_by_key_class.push_back(sorted_list);
            }
        }
        foreach (ExtendedList<object> listc in ranges_by_key_class)
        {
            ExtendedList<object> localMergedx = makeRangesFromListOfCitedPages(listc);
            localMerged.add_range(localMergedx);
        }
        // decompose those two-page ranges 
        ExtendedList<object> ranges_output2 = new ExtendedList<object>();
        // A range of exactly two pages is shown as two separate pages. Example: 7-8 becomes 7 and
        // 8, while 7-9 stays a range.
        foreach (CitedPage cp in localMerged)
        {
            // single page not a range
            if (!cp.bIsRange)
            {
                ranges_output2.push_back(cp);
                continue;
            }
            // two page range, leave as two separate pages.
            if (cp.RangeEnd -cp.PageNumber< 2)
            {
                // first take the range down back to a single page cp of the first
                cp.bIsRange = false;
                ranges_output2.push_back(cp);
                // second copy it and create a cp for the last.
                CitedPage cp2 = new CitedPage();
                cp2.PageNumber = cp.RangeEnd;
                cp2.IndexClass = cp.IndexClass;
                cp2.parent_ikr_number = cp.parent_ikr_number;
                cp2.containing_page_sequence_ono = cp.containing_page_sequence_ono;
                cp2.containing_page_sequence_header_offset = cp.containing_page_sequence_header_offset;
                cp2.creating_index_key_reference = cp.creating_index_key_reference;
                ranges_output2.push_back(cp2);
                continue;
            }
            // longer ranges
            ranges_output2.push_back(cp);
        }
        // copy all the ranges split by key into one list.
        _ranges_by_index_class.setObject(index_class, ranges_output2);
        merged = new ExtendedList<object>();
        //  foreach key class, and put them back together into one list.
        foreach (KeyValuePair<object, object> entry in _ranges_by_index_class)
        {
            ExtendedList<object> classlist = (ExtendedList<object>)entry.Value;
            foreach (CitedPage cp in classlist)
            {
                merged.Add(cp);
            }
        }
        // sort the split lists
        // Step 2 of figure 13-10
        merged.Sort(new CitedPageComparer());
        // Step 3 of figure 13-10
        _merged_page_references.clear();
        foreach (CitedPage cp in merged)
        {
            _merged_page_references.push_back(cp);
        }
    }
    // keep every cited page of every index-key-reference
    public void mergePagesAcrossIndexKeyReferences_LeaveSep(FOIndexPageCitationList fo)
    {
        // Keeps duplicates. The same page cited by two key references appears twice.
        _merged_page_references.clear();
        for (int i = 0; i < _page_references.size(); i++)
        {
            IndexKeyReference ikr = (IndexKeyReference)_page_references.getAt(i);
            foreach (CitedPage cp in ikr.page_references.Values)
            {
                _merged_page_references.push_back(cp);
            }
        }
    }
    // keep only the first cited page for each page number across all index-key-references
    public void mergePagesAcrossIndexKeyReferences_Merge(FOIndexPageCitationList fo)
    {
        _merged_page_references.clear();
        // Only the first key reference to cite a page keeps it. That reference's prefix and suffix
        // are used for the page.
        ExtendedMap<FPhysicalPageNum, FPhysicalPageNum> seen_pages = new ExtendedMap<FPhysicalPageNum, FPhysicalPageNum>();
        for (int i = 0; i < _page_references.size(); i++)
        {
            IndexKeyReference ikr = (IndexKeyReference)_page_references.getAt(i);
            foreach (CitedPage cp in ikr.page_references.Values)
            {
                if (!seen_pages.ContainsKey(cp.PageNumber))
                {
                    seen_pages.Add(cp.PageNumber, cp.PageNumber);
                    _merged_page_references.push_back(cp);
                }
            }
        }
    }
    public ExtendedList<object> getMergedPageReferences()
    {
        return _merged_page_references;
    }
    /// <summary>
    /// Reference order sets which reference wins for a duplicate page when merging across key
    /// references.
    /// </summary>
    public void addPageReference(IndexKeyReference ikr)
    {
        _page_references.push_back(ikr);
    }
};
