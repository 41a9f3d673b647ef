/*
 * Iterates intermediate-format nodes from a given offset until the first closing javascript
 * element in the Ibex namespace, which is not itself returned.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.intermediateformat
{
    class JavascriptIterator : SubsetIterator
    {
        public JavascriptIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.Ibex, "javascript")
        {
        }
    }
}
