/*
 * Keeps only FOLeader items whose leader-pattern property, as specified with units, is "rule".
 * Calling Equals on the literal gives false for a null value.
 */
using ibex4.constants;
using ibex4.formattingobjects.inline;

namespace ibex4.collections;

internal class RuleLeaderSelector : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (!(test is FOLeader))
		{
			return false;
		}
		FOLeader fOLeader = (FOLeader)test;
		if ("rule".Equals(fOLeader.get(Ids.LEADER_PATTERN).getSpecifiedWithUnits()))
		{
			return true;
		}
		return false;
	}
}
