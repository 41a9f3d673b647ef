/*
 * Two custom-number citations that replace their placeholder nines when dynamic content is
 * updated. One writes the value assigned to AllocatedValue; the other writes the largest value
 * written for its CustomNumber.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;

namespace ibex4.formattingobjects.inline {
    class FOCustomPageNumberCitation_InsertCurrentValue : CustomPageNumberCitationBase {
        /// <summary>
        /// Stays -1 until a caller assigns the value to print.
        /// </summary>
        public int AllocatedValue = -1;

        public FOCustomPageNumberCitation_InsertCurrentValue(FRenderingContext rc) : base(rc) {
        
        }

        public override void UpdateDynamicContent(FRenderingContext rc) {
            setTextFromNumber(rc, AllocatedValue);
        }
    }

    class FOCustomPageNumberCitation_InsertMaxValue : CustomPageNumberCitationBase {
        public FOCustomPageNumberCitation_InsertMaxValue(FRenderingContext rc) : base(rc) {

        }

        public override void UpdateDynamicContent(FRenderingContext rc) {
            CustomNumber cn = rc.getCustomNumber(this);

            // With no CustomNumber for this citation, the placeholder text stays in place.
            if (cn == null) {
                return;
            }

            setTextFromNumber(rc, cn.max_value_written);
        }
    }

}
