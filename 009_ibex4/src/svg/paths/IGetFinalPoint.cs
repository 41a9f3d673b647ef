/*
 * Returns the point where a path segment ends.
 */
namespace ibex4.svg.paths
{
	internal interface IGetFinalPoint
	{
		SvgPoint getFinalPoint();
	}
}
