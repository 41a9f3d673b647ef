/*
 * Supplies second- and third-level priority numbers through getSubPriority and getSubSubPriority.
 */
namespace ibex4.interfaces
{
	internal interface IHasSubPriority
	{
		int getSubPriority();
		int getSubSubPriority();
	}
}
