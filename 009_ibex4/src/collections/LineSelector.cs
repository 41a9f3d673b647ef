/*
 * Selector keeping only FFOLine items; a shared instance lives in Selectors.line_selector.
 */
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.collections;

internal class LineSelector : ListSelector
{
	public override bool include_in_subset(object test)
	{
		return test is FFOLine;
	}
}
