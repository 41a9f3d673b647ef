/*
 * Lets an object report whether it can be split, given a rendering context and an area context.
 */
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.interfaces
{
	internal interface AnObjectWhichCanBeSplit
	{
		bool getCanBeSplit(FRenderingContext rc, GetAreaContext context);
	}
}
