/*
 * Like the pending-footnote selector, but the footnote's anchor must also already be rendered;
 * other objects are rejected.
 */
using ibex4.formattingobjects;

namespace ibex4.collections;

internal class SelectorPendingFromPreviousPageAndAnchorHasBeenRendered : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (test is FOFootnoteBody)
		{
			FOFootnoteBody fOFootnoteBody = (FOFootnoteBody)test;
			if (fOFootnoteBody.containingFootnote.getPendingFromPreviousPage() && fOFootnoteBody.containingFootnote.getAnchorHasBeenRendered())
			{
				return true;
			}
		}
		return false;
	}
}
