/*
 * A point index entry, cited on a single physical page.
 */
using ibex4.renderer;

namespace ibex4.indexing;
internal class IndexEntry : AbstractIndexingObject
{
    public FPhysicalPageNum PageNumberPhysical;
}
