/*
 * Text-transform placer that lays out page numbers using its behaviour.
 */
using ibex4.collections;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.layout
{
	internal class PageNumberPlacer : TextTransformElementPlacer
	{
		public PageNumberPlacer() : base(Behaviours.pagenumber) { }
	}
}
