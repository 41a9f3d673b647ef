/*
 * Collects the fonts an object uses into a map supplied by the caller, given a rendering context.
 */
using ibex4.collections;
using ibex4.renderer;

namespace ibex4.interfaces
{
	internal interface IEnumerateUsedFonts
	{
		void getFonts(FRenderingContext rc, ExtendedMap<object, object> putHere);
	}
}
