/*
 * Selector keeping only TSpanNode items; it never reports finished.
 */
using ibex4.destinations.pdf;
using ibex4.svg.nodes;

namespace ibex4.collections;

internal class ListSelectorIsTspan : ListSelector
{
	public ListSelectorIsTspan()
	{
	}

	public override bool include_in_subset(object test)
	{
		return test is TSpanNode;
	}

	public override bool finished()
	{
		return false;
	}
}
