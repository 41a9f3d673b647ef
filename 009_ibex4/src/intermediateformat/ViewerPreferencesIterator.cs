/*
 * Iterates intermediate-format nodes from a given offset, halting at the first closing
 * viewer-preferences element in the Ibex namespace.
 */
using ibex4.constants;

namespace ibex4.intermediateformat
{
    class ViewerPreferencesIterator : SubsetIterator
    {

        public ViewerPreferencesIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.Ibex, "viewer-preferences")
        {

        }
    }
}
