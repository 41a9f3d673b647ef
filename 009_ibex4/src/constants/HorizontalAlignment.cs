/*
 * Translates an alignment keyword into an EHorizontal value by exact, case-sensitive comparison:
 * start and end become Left and Right, inside and outside depend on the logical page's parity,
 * period or comma select StringAlign, and null or unknown text gives None.
 */
using System;

using ibex4;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.constants {
    internal class HorizontalAlignment {
        public static EHorizontal Translate(FRenderingContext rc, ObjectWithAttributes container, 
            String s) {
            if (s == null) return EHorizontal.None;
            if ("none".Equals(s)) return EHorizontal.None;
            if ("left".Equals(s)) return EHorizontal.Left;
            if ("right".Equals(s)) return EHorizontal.Right;
            if ("center".Equals(s)) return EHorizontal.Center;
            if ("middle".Equals(s)) return EHorizontal.Center;
            if ("justify".Equals(s)) return EHorizontal.Justified;
            if ("justified".Equals(s)) return EHorizontal.Justified;
            if ("start".Equals(s)) return EHorizontal.Left;
            if ("end".Equals(s)) return EHorizontal.Right;

            bool oddPage = false;
            if ("inside".Equals(s) || "outside".Equals(s)) {
                // oddPage holds the negation of the context's odd-page answer, and rc is read only
                // here; when the context reports an even page, oddPage becomes true, so inside
                // yields Right and outside Left.
                oddPage = ! rc.getLogicalPageNumberIsOdd();
            }
            if ("inside".Equals(s)) {
                // for XSL FO, inside means towards the gutter
                if (oddPage) return EHorizontal.Right;
                else return EHorizontal.Left;
            }
            if ("outside".Equals(s)) {
                if (oddPage) return EHorizontal.Left;
                else return EHorizontal.Right;
            }
              
            if (".".Equals(s)) return EHorizontal.StringAlign;
            if (",".Equals(s)) return EHorizontal.StringAlign;
            return EHorizontal.None;
        }
    }
}
