/*
 * Keeps footnote bodies whose containing footnote is pending from the previous page.
 */
using ibex4.formattingobjects;

namespace ibex4.collections;

internal class SelectorPendingFromPreviousPage : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (test is FOFootnoteBody && ((FOFootnoteBody)test).containingFootnote.getPendingFromPreviousPage())
		{
			return true;
		}
		return false;
	}
}
