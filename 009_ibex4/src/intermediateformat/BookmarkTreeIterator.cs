/*
 * Iterates intermediate-format nodes from a given offset, halting at the first closing
 * bookmark-tree element in the FO namespace; that end tag is not returned.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.intermediateformat
{
    class BookmarkTreeIterator : SubsetIterator
    {
        public BookmarkTreeIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "bookmark-tree")
        {
        }
    }
}
