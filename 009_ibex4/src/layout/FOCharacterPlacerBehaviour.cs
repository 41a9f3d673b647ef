/*
 * Decides whether a single FOCharacter is kept from opening a new line, based on the block's
 * whitespace treatment and the character's own white-space-collapse setting.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.layout
{
    internal class FOCharacterPlacerBehaviour : PlacerBehaviour
    {
        public override bool getWhitespaceTreatmentPreventsCreationOfNewLine(FOBlock block, FInlineLevelNode word)
        {
            // Anything that is not an FOCharacter never blocks a new line.
            if (!(word is FOCharacter))
            {
                return false;
            }
            FOCharacter foc = (FOCharacter)word;
            EWhitespaceTreatment wt = block.getWhitespaceTreatment();
            // Preserve never blocks; any treatment outside the three listed cases blocks.
            switch (wt)
            {
                case EWhitespaceTreatment.preserve:
                    return false;
                case EWhitespaceTreatment.ignore:
                case EWhitespaceTreatment.ignore_if_surrounding_linefeed:
                    string wce = word.get(Ids.WHITE_SPACE_COLLAPSE).getSpecifiedWithUnits();
                    // Example: with treatment ignore and collapse auto, a character holding just
                    // U+0020 blocks the new line, while a letter such as 'a', or a character
                    // holding two letters, does not.
                    if ("auto".Equals(wce))
                    {
                        // A single space is suppressed, any other character is kept.
                        if (foc.getLetterCount() == 1)
                        {
                            FLetter letter = foc.getLetters().first();
                            if (Unicode.SPACE == letter.CodePoint)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    if ("suppress".Equals(wce))
                    {
                        return true;
                    }
                    if ("retain".Equals(wce))
                    {
                        return false;
                    }
                    // Any other collapse value is treated like retain.
                    return false;
            }
            return true;
        }
    }
}
