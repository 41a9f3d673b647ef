/*
 * Extends the plain-text behaviour for leaders: a leader may carry space-start and space-end, may
 * be shrunk in width to fit, and never suppresses spaces within a preceding word's right margin.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
    internal class LeaderPlacerBehaviour : PCDATAPlacerBehaviour
    {
        public override bool getElementCanHaveSpaceStartAndEnd()
        {
            return true;
        }

        public override bool getSuppressSpacesIfWithinRightMarginOfPreceedingWord(FFOLine currentLine, FInlineLevelNode word)
        {
            if (currentLine != null)
            {
                currentLine.empty();
            }
            return false;
        }

        public override bool getShouldTryShrinkingWidth()
        {
            return true;
        }
    }
}
