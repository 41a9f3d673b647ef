/*
 * Selector that keeps only FOLeader objects.
 */
using ibex4.formattingobjects.inline;

namespace ibex4.collections;

internal class LeaderSelector : ListSelector
{
	public override bool include_in_subset(object test)
	{
		return test is FOLeader;
	}
}
