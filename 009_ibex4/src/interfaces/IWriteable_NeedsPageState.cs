/*
 * Writes an object as PDF, also given the current FTextState.
 */
using ibex4.renderer;
using ibex4.destinations.pdf;

namespace ibex4.interfaces
{
	internal interface IWriteable_NeedsPageState
	{
		void writeAsPDF(FRenderingContext rc, FTextState s);
	}
}
