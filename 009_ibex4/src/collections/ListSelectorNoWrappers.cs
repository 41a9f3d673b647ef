/*
 * Keeps every item except FOWrapper objects.
 */
using ibex4.formattingobjects.inline;

namespace ibex4.collections;

internal class ListSelectorNoWrappers : ListSelector
{
	public override bool include_in_subset(object test)
	{
		return !(test is FOWrapper);
	}
}
