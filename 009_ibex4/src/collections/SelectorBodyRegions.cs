/*
 * Keeps FORegion objects for which getIsLimited is false; limited regions and other types are
 * dropped.
 */
using ibex4.regions;

namespace ibex4.collections;

internal class SelectorBodyRegions : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (!(test is FORegion))
		{
			return false;
		}
		if (!((FORegion)test).getIsLimited())
		{
			return true;
		}
		return false;
	}
}
