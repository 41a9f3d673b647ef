/*
 * Limited one-column region whose type is always End, with its name taken from the caller.
 */
using System;
using ibex4.constants;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.regions;

internal class RegionEnd : LimitedRegion {
	public RegionEnd (FRenderingContext rc, FLogicalPage page, String name) : base (rc, name, ERegionType.End) {
	}
}
