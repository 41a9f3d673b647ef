/*
 * Placer that lays out last page number citations using its behaviour.
 */
namespace ibex4.layout
{
	internal class PageNumberCitationLastPlacer : AbstractInlinePlacer
	{		
		public PageNumberCitationLastPlacer() : base(Behaviours.pagenumbercitationlast) { }
	}
}
