/*
 * Placer that lays out bidi-override inline content using its behaviour.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
	internal class BidiOverridePlacer : InlinePlacer
	{
		public BidiOverridePlacer() : base(Behaviours.bidi_override) { }
	}
}
