/*
 * Behaviour in which whitespace collapse never suppresses an inline container and spaces near the
 * preceding word's right margin are never suppressed.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.utils;


namespace ibex4.layout
{
	internal class InlineContainerPlacerBehaviour : PlacerBehaviour
	{
		public override bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
		{
			return false;
		}

		public override bool getSuppressSpacesIfWithinRightMarginOfPreceedingWord(FFOLine currentLine, FInlineLevelNode word)
		{
			return false;
		}
	}
}
