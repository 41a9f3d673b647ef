using ibex4.constants;

namespace ibex4.intermediateformat
{
    /// <summary>
    /// This class allows us to read only the declarations element so that we need
    /// not load the entire file.
    /// </summary>
    class DeclarationsIterator : SubsetIterator
    {
        /// <summary>
        /// Stops at the closing FO declarations element.
        /// </summary>
        public DeclarationsIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "declarations") { }
    }
}
