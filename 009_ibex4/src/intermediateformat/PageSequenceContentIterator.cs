/*
 * Iterates stored content from a given offset until the first closing page-sequence element in the
 * FO namespace; that end tag is not returned.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.intermediateformat
{
    class PageSequenceContentIterator : SubsetIterator
    {
        public PageSequenceContentIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "page-sequence")
        {

        }
    }
}
