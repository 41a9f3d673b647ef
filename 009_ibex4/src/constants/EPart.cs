/*
 * Selects which part is meant: all of it, or its head, middle or tail.
 */
namespace ibex4.constants
{
	internal enum EPart
	{
		all, middle, head, tail
	}
}
