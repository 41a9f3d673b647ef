/*
 * Writes a reference to the object into the output of a rendering context.
 */
using ibex4.renderer;

namespace ibex4.interfaces
{
	internal interface IHasReference
	{
		void WriteReferenceIntoStream(FRenderingContext rc);
	}
}
