/*
 * Answers two line-building queries for bidi control codes with false, so whitespace collapse
 * never suppresses them and no preceding-word margin rule suppresses spaces.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
    internal class BidiControlCodePlacerBehaviour : PlacerBehaviour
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
