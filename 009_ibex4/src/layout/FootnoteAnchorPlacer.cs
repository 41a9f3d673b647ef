/*
 * Placer that lays out footnote anchor start markers using its behaviour.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.utils;
using ibex4.formatters;


namespace ibex4.layout
{
	internal class FootnoteAnchorPlacer : AbstractInlinePlacer
	{
		public FootnoteAnchorPlacer() : base(Behaviours.inline_start_marker_footnote_anchor) { }
	}
}
