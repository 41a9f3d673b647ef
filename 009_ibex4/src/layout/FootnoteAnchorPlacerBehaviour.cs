/*
 * Overrides three whitespace checks so that a footnote anchor is never suppressed by whitespace
 * collapse, never prevents a new line and never has its spaces suppressed near the preceding
 * word's right margin.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.utils;
using ibex4.formatters;
using ibex4.properties.generated;

namespace ibex4.layout
{
	internal class FootnoteAnchorPlacerBehaviour : InlineMarkerPlacerBehaviour
	{

		public override bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
		{
			return false;
		}
	
		public override bool getWhitespaceTreatmentPreventsCreationOfNewLine(FOBlock block, FInlineLevelNode word)
		{
			return false;
		}
	
		public override bool getSuppressSpacesIfWithinRightMarginOfPreceedingWord(FFOLine currentLine, FInlineLevelNode word)
		{
			return false;
		}
	}
}
