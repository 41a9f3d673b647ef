/*
 * Concrete FORegion with no added behaviour; callers supply name, type and column count.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.regions;

internal class FORegionBody(FRenderingContext rc, string name, ERegionType type, int col_count) : FORegion(rc, name, type, col_count)
{
}
