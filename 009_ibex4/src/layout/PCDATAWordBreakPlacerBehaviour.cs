/*
 * Governs word breaks and zero-width spaces on a line. It decides whether one is dropped because
 * of the preceding word's end space or because whitespace collapses, and whether the block's
 * whitespace treatment keeps it from opening a new line.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
    internal class PCDATAWordBreakPlacerBehaviour : PlacerBehaviour
    {
        public override bool getSuppressSpacesIfWithinRightMarginOfPreceedingWord(FFOLine currentLine, FInlineLevelNode word)
        {
            if (currentLine == null || currentLine.empty())
            {
                return false;
            }
            FInlineLevelNode lastWord = currentLine.last();
            // Example: if the last word has 300 of raw end space and this break is 200 wide, the
            // break is suppressed; at a width of 300 or more, it is kept.
            if (lastWord != null && (lastWord.inline_raw_space_end > word.allocation_ipd))
            {
                return true;
            }
            return false;
        }

        public override bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
        {

            if (currentLine == null)
            {
                // We are not within a [Line].
                return false;
            }
            // Bidi control codes are never collapsed away here.
            if (word is PCDATA_BidiControlCode)
            {
                return false;
            }
            FOBlock block = (FOBlock)currentLine.getParent();

            EWhitespaceCollapse wc = block.getWhitespaceCollapse();
            if (EWhitespaceCollapse.collapse != wc)
            {
                return false;
            }
            // At the start of a line, the break is dropped unless the block preserves whitespace.
            if (currentLine.empty())
            {
                // First word
                if (block.getWhitespaceTreatment() == EWhitespaceTreatment.preserve)
                {
                    return false;
                }
                return true;
            }
            FInlineLevelNode there = null;
            // Scans back past inline start and end markers to the last real item. The break is
            // dropped only if that item is whitespace, and it is kept if the line holds only
            // markers.
            for (int i = currentLine.size() - 1; i >= 0; i--)
            {
                there = currentLine.getAt(i);
                if ((there is InlineStartMarker) || (there is InlineEndMarker))
                {
                }
                else
                {
                    if (there.getIsWhitespace())
                    {
                        // Suppress. Last word was whitespace.
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        public override bool getWhitespaceTreatmentPreventsCreationOfNewLine(FOBlock block, FInlineLevelNode word)
        {

            // Character with Unicode white-space character, such as U+0020 "SPACE", U+2006 "SIX-PER-EM SPACE" or U+3000 "IDEOGRAPHIC SPACE"
            // but not U+200B "ZERO WIDTH SPACE".
            // Character with Unicode line break character U+000A "LINE FEED".
            EWhitespaceTreatment wt = block.getWhitespaceTreatment();
            // Unlike the FOCharacter rule, collapse auto blocks a new line for every item here,
            // not only for a single space. Treatments outside the listed cases also block it.
            switch (wt)
            {
                case EWhitespaceTreatment.preserve:
                    return false;
                case EWhitespaceTreatment.ignore:
                case EWhitespaceTreatment.ignore_if_surrounding_linefeed:
                    string wce = word.get(Ids.WHITE_SPACE_COLLAPSE).getSpecifiedWithUnits();
                    if ("auto".Equals(wce))
                    {
                        return true;
                    }
                    if ("suppress".Equals(wce))
                    {
                        return true;
                    }
                    if ("retain".Equals(wce))
                    {
                        return false;
                    }
                    return false;
            }
            return true;
        }
    }
}
