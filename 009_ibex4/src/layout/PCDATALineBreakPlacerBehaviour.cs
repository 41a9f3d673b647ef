/*
 * Makes a line break end its line and never suppress spaces after a preceding word. Whitespace
 * collapse drops the break only when the line is still empty or begins with whitespace.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
    internal class PCDATALineBreakPlacerBehaviour : PlacerBehaviour
    {
        public override bool getSuppressSpacesIfWithinRightMarginOfPreceedingWord(FFOLine currentLine, FInlineLevelNode word)
        {
            return false;
        }

        public override bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
        {
            if (currentLine == null)
            {
                return false;
            }
            // Assumes the line's parent is an FOBlock. Only the collapse setting lets the break be
            // suppressed; any other setting keeps it, as does a null line.
            EWhitespaceCollapse wc = ((FOBlock)currentLine.getParent()).getWhitespaceCollapse();
            if (EWhitespaceCollapse.collapse != wc)
            {
                return false;
            }
            if (currentLine.empty())
            {
                return true;
            }
            if (currentLine.first().getIsWhitespace())
            {
                return true;
            }
            return false;
        }

        public override bool getTerminatesLine()
        {
            return true;
        }
    }
}
