/*
 * An inline placer for external graphics that uses the shared externalgraphic behaviour.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
namespace ibex4.layout {
	internal class ExternalGraphicPlacer : AbstractInlinePlacer {
		public ExternalGraphicPlacer() : base(Behaviours.externalgraphic) {
		}
	}
}
