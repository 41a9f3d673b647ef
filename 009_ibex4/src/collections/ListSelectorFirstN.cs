/*
 * Accepts the first n items it is asked about, then rejects and reports finished; with n=2 it
 * answers true, true, false. The count is never reset.
 */
using ibex4.destinations.pdf;

namespace ibex4.collections;

internal class ListSelectorFirstN : ListSelector
{
	private int _n;

	private bool _finished;

	public ListSelectorFirstN(int n)
	{
		_n = n;
	}

	public override bool include_in_subset(object test)
	{
		if (_n > 0)
		{
			_n--;
			return true;
		}
		_finished = true;
		return false;
	}

	public override bool finished()
	{
		return _finished;
	}
}
