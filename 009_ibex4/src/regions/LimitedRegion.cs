/*
 * Region fixed at one column that reports itself as limited, overriding FORegion's default of
 * false.
 */
using ibex4.constants;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.regions;

internal class LimitedRegion (FRenderingContext rc, string name, ERegionType type) : FORegion (rc, name, type, 1)
{
	public override bool getIsLimited () {
		return true;
	}
}
