/*
 * Accepts only the CitedPage whose page number and index class both match, then reports finished.
 * A null target index class matches nothing.
 */
using ibex4.destinations.pdf;
using ibex4.indexing;

namespace ibex4.collections;

internal class ListSelectorIndexPageReference : ListSelector
{
	private int _target_page_number;

	private string _target_index_class;

	private bool _finished;

	public ListSelectorIndexPageReference(int page_number, string index_class)
	{
		_target_index_class = index_class;
		_target_page_number = page_number;
	}

	public override bool include_in_subset(object test)
	{
		// Any item that is not a CitedPage makes this cast throw InvalidCastException.
		CitedPage citedPage = (CitedPage)test;
		if (citedPage.PageNumber == _target_page_number && _target_index_class != null && _target_index_class.Equals(citedPage.IndexClass))
		{
			_finished = true;
			return true;
		}
		return false;
	}

	public override bool finished()
	{
		return _finished;
	}
}
