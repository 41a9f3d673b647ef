/*
 * Tallies ASCII, Unicode and soft hyphens. getHasAnyHyphens is true when their sum is positive,
 * and ZERO is a shared instance whose counts are all zero.
 */
using ibex4.destinations.pdf;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;
using ibex4.bidi;
using ibex4.interfaces;
using ibex4.utils;
using ibex4.renderer;
using ibex4.logging;
using ibex4.collections;

namespace ibex4.formattingobjects.inline {
    class HyphenCounts {
        public int ascii;
        public int unicode;
        public int soft;

        public bool getHasAnyHyphens() {
            return ascii + unicode + soft > 0;
        }

        public static HyphenCounts ZERO = new HyphenCounts();
    }
}
