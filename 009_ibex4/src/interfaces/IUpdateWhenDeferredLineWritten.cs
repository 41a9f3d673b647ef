/*
 * Flags dynamic content and refreshes it through a rendering context once the deferred line is
 * written.
 */
using ibex4.renderer;

namespace ibex4.interfaces
{
	internal interface IUpdateWhenDeferredLineWritten
	{
		void setHasDynamicContent(bool arg);
		void UpdateDynamicContent(FRenderingContext rc);
	}
}
