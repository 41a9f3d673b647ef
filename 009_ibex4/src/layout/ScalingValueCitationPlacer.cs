/*
 * Placer that lays out scaling value citations using its behaviour.
 */
namespace ibex4.layout
{
	internal class ScalingValueCitationPlacer : AbstractInlinePlacer
	{
		public ScalingValueCitationPlacer() : base(Behaviours.scalingvaluecitation) { }
	}
}
