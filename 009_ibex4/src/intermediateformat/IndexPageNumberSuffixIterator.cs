/*
 * A SubsetIterator started at a byte offset and storage location, given the FO namespace and
 * element name "index-page-number-suffix".
 */
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.intermediateformat;

internal class IndexPageNumberSuffixIterator : SubsetIterator
{
    public IndexPageNumberSuffixIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "index-page-number-suffix") { }
}
