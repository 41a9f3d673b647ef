/*
 * Adds partial layout solutions to an FSolution, given the rendering context, the area stack, the
 * area context and the current column number.
 */
using ibex4.collections;
using ibex4.layout;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.interfaces
{
	internal interface SupportsPartialSolutions
	{
		void getPartialSolutions(FRenderingContext rc,
			AreaStack stack,
			FSolution sol,
			GetAreaContext context,
			int current_column_number);
	}
}
