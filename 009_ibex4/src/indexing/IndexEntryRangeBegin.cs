/*
 * A range index entry: id, XML location, physical start and end pages, and whether it was closed.
 */
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.indexing;
internal class IndexEntryRangeBegin : AbstractIndexingObject
{
    public string id;
    public string xml_location;
    public FPhysicalPageNum RangeStartPageNumber;
    public FPhysicalPageNum RangeEndPageNumber;
    public bool bClosed;
}
