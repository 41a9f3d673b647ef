/*
 * Accepts everything except block containers that are absolutely positioned; items that are not
 * FOBlockContainer always pass.
 */
using ibex4.formattingobjects;

namespace ibex4.collections;

internal class SelectorExcludeAbsolutelyPositionedBlockContainers : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (test is FOBlockContainer && ((FOBlockContainer)test).getIsAbsolutelyPositioned())
		{
			return false;
		}
		return true;
	}
}
