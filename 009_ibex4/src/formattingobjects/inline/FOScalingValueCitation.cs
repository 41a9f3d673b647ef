/*
 * Citation built like the page-number citations, with placeholder nines sized by
 * GetExpectedWidthString, but its update writes a fixed value rather than a page number.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;

namespace ibex4.formattingobjects.inline {
    class FOScalingValueCitation : PageNumberCitationBase, IUpdateWhenDeferredLineWritten {
        public FOScalingValueCitation(FRenderingContext rc)
            : base(rc) {
            setHasDynamicContent(false);
            string stabby = GetExpectedWidthString();
            ClearLetters();

            BidiTypeResolver bidi = 
                rc.getBidiTypeResolver();

            for (int i = 0; i < stabby.Length; i ++) {
                appendCharacter(stabby[i], bidi);
            }
        }

        public override void UpdateDynamicContent(FRenderingContext rc) {

            string number_reference = 
                    @get(Ids.REF_ID).getString(this);

            // With no ref-id there is no page sequence whose format could apply, so the
            // placeholder stays.
            if (number_reference == null) {
                return;
            }

            FLogicalPageNum number = rc.getFirstPageNumberForId(number_reference);

            // The looked-up page number object gets Value 100, so the text becomes 100 in the
            // referenced page sequence's number format.
            number.Value = 100; // always written.

            setTextFromNumber(rc, number_reference, number);
        }
    }

}
