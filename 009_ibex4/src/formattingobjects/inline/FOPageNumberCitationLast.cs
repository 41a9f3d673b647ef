/*
 * Citation that prints the last page number on which the element named by its ref-id appears.
 * Construction reserves width with placeholder nines, and UpdateDynamicContent replaces them with
 * the number formatted for the referenced page sequence.
 */
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logging;
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;

namespace ibex4.formattingobjects.inline {
    class FOPageNumberCitationLast : PageNumberCitationBase, IUpdateWhenDeferredLineWritten {
        public FOPageNumberCitationLast(FRenderingContext rc)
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
            
            // A missing ref-id returns early, so the placeholder text stays.
            if (number_reference == null) {
                return;
            }

            // Uses the last page rather than the first, unlike FOPageNumberCitation.
            FLogicalPageNum number = 
                rc.getLastPageNumberForId(number_reference);
            setTextFromNumber(rc, number_reference, number);
        }
    }
}
