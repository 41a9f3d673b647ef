/*
 * A SubsetIterator started at a byte offset and storage location, given the FO namespace and the
 * element name "index-page-citation-range-separator".
 */
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.intermediateformat;

internal class IndexPageCitationRangeSeparatorIterator : SubsetIterator
{
    public IndexPageCitationRangeSeparatorIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "index-page-citation-range-separator") { }
}
