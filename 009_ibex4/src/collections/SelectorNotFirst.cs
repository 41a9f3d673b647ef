/*
 * Rejects only the first item asked about and accepts all later ones; the flag is never reset.
 */
namespace ibex4.collections;

internal class SelectorNotFirst : ListSelector
{
	private bool skipped_first;

	public override bool include_in_subset(object test)
	{
		if (!skipped_first)
		{
			skipped_first = true;
			return false;
		}
		return true;
	}
}
