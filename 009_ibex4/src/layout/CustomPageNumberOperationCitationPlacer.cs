/*
 * Placer that lays out custom page number operation citations through its behaviour.
 */
namespace ibex4.layout
{
	internal class CustomPageNumberOperationCitationPlacer : AbstractInlinePlacer
	{
		public CustomPageNumberOperationCitationPlacer() : base(Behaviours.custompagenumberoperationcitation) { }
	}
}
