/*
 * Defines the yes/no questions that line building asks about an inline item, and each answers
 * false by default. Subclasses override only the ones where their item differs, such as a line
 * break ending the line or a leader allowing its width to shrink.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
    internal abstract class PlacerBehaviour
    {
        public virtual bool getSuppressSpacesIfWithinRightMarginOfPreceedingWord(FFOLine currentLine, FInlineLevelNode word)
        {
            return false;
        }

        public virtual bool getPlacingAFloatAnchor()
        {
            return false;
        }

        public virtual bool getElementCanHaveSpaceStartAndEnd()
        {
            return false;
        }

        public virtual bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
        {
            return false;
        }

        public virtual bool getTerminatesLine()
        {
            return false;
        }

        public virtual bool getWhitespaceTreatmentPreventsCreationOfNewLine(FOBlock block, FInlineLevelNode word)
        {
            return false;
        }

        public virtual bool getShouldTryShrinkingWidth()
        {
            return false;
        }
    }
}
