using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.intermediateformat
{
    /// <summary>
    /// This class enables us to read only the root element's children.
    /// </summary>
    class RootIterator : SubsetIterator
    {

        /// <summary>
        /// Stops at the closing FO root, which is the end of the document content.
        /// </summary>
        public RootIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "root") { }
    }
}
