/*
 * Returns false from all three whitespace checks it overrides, so a wrapper placeholder is never
 * suppressed by collapse, never prevents a new line and never has spaces suppressed near the
 * preceding word.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{	
	/// <summary>
	/// whitespace always inserted after preceding word etc.
	/// </summary>
	internal class WrapperPlaceholderInlineBehaviour : InlineMarkerPlacerBehaviour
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
