/*
 * Base predicate for picking a subset of a list. include_in_subset decides per item, and by
 * default every item is accepted. finished signals that no more items are wanted, and by default
 * it never does.
 */
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.indexing;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.regions;
using ibex4.svg.nodes;

namespace ibex4.collections;

internal abstract class ListSelector
{
	protected ListSelector()
	{
	}

	public virtual bool include_in_subset(object test)
	{
		return true;
	}

	public virtual bool finished()
	{
		return false;
	}
}
