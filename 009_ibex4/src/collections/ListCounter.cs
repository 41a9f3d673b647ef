/*
 * Base for counting predicates: by default every item counts toward the total and counting never
 * stops early.
 */
namespace ibex4.collections;

internal abstract class ListCounter
{
	protected ListCounter()
	{
	}

	public virtual bool include_in_total(object test)
	{
		return true;
	}

	public virtual bool break_out(object test)
	{
		return false;
	}
}
