/*
 * Iterates intermediate-format nodes from a given offset, halting at the first closing properties
 * element in the Ibex namespace.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.intermediateformat
{
    class PropertiesIterator : SubsetIterator
    {
        public PropertiesIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.Ibex, "properties")
        {
        }
    }
}
