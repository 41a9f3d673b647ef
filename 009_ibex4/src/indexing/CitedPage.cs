using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.indexing;
/// <summary>
/// One cited page, or, when bIsRange is set, a range from PageNumber to RangeEnd.
/// </summary>
internal class CitedPage
{
    public FOIndexKeyReference creating_index_key_reference;// i.e. the attributes
    public long parent_ikr_number;
    public long containing_page_sequence_ono;
    public long containing_page_sequence_header_offset;// this is to choose the number format
    public bool bIsRange;
    public FPhysicalPageNum RangeEnd;
    public FPhysicalPageNum PageNumber;
    public string IndexClass;// key reference can contain more than one index entry, and therefore more than one index-class.
    /// <summary>
    /// Returns the last page covered: RangeEnd for a range, otherwise PageNumber.
    /// </summary>
    public FPhysicalPageNum getLastPage()
    {
        if (bIsRange)
        {
            return RangeEnd;
        }
        return PageNumber;
    }
};
