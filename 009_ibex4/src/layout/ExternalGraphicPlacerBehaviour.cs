/*
 * A placer behaviour that lets external graphics take space-start and space-end.
 */
namespace ibex4.layout {
	internal class ExternalGraphicPlacerBehaviour : PlacerBehaviour {
		public override bool getElementCanHaveSpaceStartAndEnd() {
			return true;
		}
	}
}
