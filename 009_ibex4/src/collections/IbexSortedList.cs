/*
 * Non-generic SortedList with int-key helpers; add assigns through the indexer, so an existing key
 * is overwritten rather than rejected.
 */
using System.Collections;

namespace ibex4.collections;

internal class IbexSortedList : SortedList
{
	public int size()
	{
		return Count;
	}

	public static bool empty(IbexSortedList other)
	{
		return other == null || other.Count == 0;
	}

	public bool containsKey(int value)
	{
		return ContainsKey(value);
	}

	public void add(int key, int value)
	{
		this[key] = value;
	}
}
