/*
 * Shared fields of index entries: index class, key and containing page sequence identifiers.
 */
using ibex4.formattingobjects;

namespace ibex4.indexing;

internal abstract class AbstractIndexingObject
{
    public string index_class;
    public string index_key;
    public long containing_page_sequence_ono;
    public long containing_page_sequence_header_offset;
};
