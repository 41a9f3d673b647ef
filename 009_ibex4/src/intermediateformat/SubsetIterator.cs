/*
 * Limits an IFIterator to part of the file: reading starts at the given offset and stops when
 * read() meets an end element matching a halting name and namespace. IFIterator.read() consults
 * endOfIterator on each end element while its element stack is non-empty. A true result marks the
 * iterator finished and makes read() return false, so the halting end tag itself is never
 * delivered.
 */
using System;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.intermediateformat
{
    /// <summary>
    /// This class enables us to read only a subset of the total file in.
    /// </summary>
    class SubsetIterator : IFIterator
    {

        private string _halt_on_element_name;
        /// <summary>
        /// Any value other than FO or Ibex never halts, because neither branch below can match.
        /// </summary>
        private EHaltingNamespace _halting_namespace;

        public SubsetIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation, EHaltingNamespace halting_namespace, String halting_element_name) : base(inter, offset, StorageLocation)
        {
            this._halt_on_element_name = halting_element_name;
            this._halting_namespace = halting_namespace;
        }

        /// <summary>
        /// Leaves the halting name null, so endOfIterator never halts and reading runs until the
        /// end-of-file marker or setFinished.
        /// </summary>
        public SubsetIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation) { }

        /// <summary>
        /// Nesting is not counted: the first matching end tag stops the iteration, even when it
        /// closes an inner element of the same name. A name match in another namespace does not
        /// halt.
        /// </summary>
        protected override bool endOfIterator(FIntermediateFormat inter, string namespace_uri, string element_name)
        {
            if (this._halt_on_element_name != null &&
                    this._halt_on_element_name.Equals(element_name))
            {

                if (this._halting_namespace == EHaltingNamespace.FO &&
                        inter.getIsFONamespace(namespace_uri))
                {
                    return true;
                }
                else if (this._halting_namespace == EHaltingNamespace.Ibex &&
                          inter.getIsIbexNamespace(namespace_uri))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
