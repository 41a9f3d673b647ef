using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.xml;
using ibex4.renderer;
using System.Collections.Generic;

namespace ibex4.indexing;

internal class IndexKeyReference
{
    public long index_key_reference_number;
    public string key;
    // an ordered list of the citations for the <index-key-reference ref-index-key="1">,
    // in which a <index-page-citation-list merge-sequential-pages="true" indicates that numbers should
    // be merge together into ranges.
    public SortedDictionary<FPhysicalPageNum, CitedPage> page_references = new SortedDictionary<FPhysicalPageNum, CitedPage>();
};
