/*
 * Abstract base for custom-number citations. Its constructor turns off dynamic content and fills
 * the letters with a run of nines from GetExpectedWidthString, which reserves width until a
 * subclass's UpdateDynamicContent writes the real value.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;

namespace ibex4.formattingobjects.inline {
    abstract class CustomPageNumberCitationBase : PageNumberCitationBase, IsWordWhichShouldBeDeferred {
        public CustomPageNumberCitationBase(FRenderingContext rc) : base(rc) {
            setHasDynamicContent(false);
            string stabby = GetExpectedWidthString();
            ClearLetters();

            BidiTypeResolver bidi = 
                rc.getBidiTypeResolver();

            for (int i = 0; i < stabby.Length; i ++) {
                appendCharacter(stabby[i], bidi);
            }
        }


    }
}
