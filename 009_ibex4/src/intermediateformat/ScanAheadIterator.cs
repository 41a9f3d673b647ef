/*
 * A SubsetIterator that starts at another iterator's current element offset and reads the
 * intermediate format's temporary file.
 */
using ibex4.renderer;
using ibex4.logging;

namespace ibex4.intermediateformat;
internal class ScanAheadIterator : SubsetIterator
{
    public ScanAheadIterator(FIntermediateFormat inter, IFIterator other) : base(inter, other.getOffsetOfCurrentElement(), inter.getTempFileFullPath()) {}
}
