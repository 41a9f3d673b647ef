/*
 * A SubsetIterator started at a byte offset and storage location, given the FO namespace and
 * element name "instream-foreign-object".
 */
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.intermediateformat;
internal class SVGIterator : SubsetIterator
{
    public SVGIterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation, EHaltingNamespace.FO, "instream-foreign-object") { }
}
