/*
 * Placer that lays out custom page number citations using its behaviour.
 */
namespace ibex4.layout
{
	internal class CustomPageNumberCitationPlacer : AbstractInlinePlacer
	{
		public CustomPageNumberCitationPlacer() : base(Behaviours.custompagenumbercitation) { }
	}
}
