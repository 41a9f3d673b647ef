namespace ibex4.intermediateformat
{
    /// <summary>
    /// This class allows us to read only the layout-master-set so that we need
    /// not load the entire file.
    /// </summary>
    class LayoutMasterSetIterator : SubsetIterator
    {

        /// <summary>
        /// Stops at the closing layout-master-set in the FO namespace.
        /// </summary>
        public LayoutMasterSetIterator(FIntermediateFormat inter, long value, FStorageLocation StorageLocation) : base(inter, value, StorageLocation, EHaltingNamespace.FO, "layout-master-set")
        {
        }
    }
}
