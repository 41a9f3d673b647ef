/*
 * Placer that lays out page number citations using its behaviour.
 */
namespace ibex4.layout
{
	internal class PageNumberCitationPlacer : AbstractInlinePlacer
	{
		public PageNumberCitationPlacer() : base(Behaviours.pagenumbercitation) { }
	}
}
