/*
 * Shared base for citations whose text is a number. It reserves width with a string of nines, then
 * later replaces its letters with a formatted number, tagging each character with its bidi type.
 */
using System;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logging;
using ibex4.bidi;
using ibex4.collections;

namespace ibex4.formattingobjects.inline {
    class PageNumberCitationBase : FOBaseForNumbering, IsWordWhichShouldBeDeferred {
        public PageNumberCitationBase(FRenderingContext rc) : base(rc) {
        }

        protected void setTextFromNumber(FRenderingContext rc, string refid, FLogicalPageNum number) {
            setTextFromNumber(rc, refid, number.Value);
        }
        
        protected void setTextFromNumber(FRenderingContext rc, string refid, int number) {
            
            // Format "1" is used when there is no rendering context; otherwise the number format
            // of the page sequence for refid applies.
            string number_format = "1";

            if (rc != null) {
                number_format = rc.getNumberFormatForPageSequence(refid);
            }

            string number_string = IntHelper.FormatNumberMaybeRoman(rc, number_format, number);

            ClearLetters();
            BidiTypeResolver bidi = 
                rc.getBidiTypeResolver();
            for (int i = 0; i < number_string.Length; i ++) {
                appendCharacter(number_string[i], bidi.getType(number_string[i]));
            }
        }



        public override bool getIsWhitespace() {
            return false;
        }

        protected string GetExpectedWidthString() {
            if (m_rc == null) {
                return "9999";
            }

            // The width setting is clamped to 1 through 12 digits: 3 gives "999", 20 gives twelve
            // nines and 0 gives "9". The source string holds fourteen nines, so Substring stays in
            // range.
            int size = System.Math.Min(m_rc.Settings.ExpectedMaxPageNumberWidth, 12);
            size = System.Math.Max(1, size);

            return "99999999999999".Substring(0, size);
        }
    }
}
