/*
 * Translates a border-style keyword into EBorderStyle by exact, case-sensitive comparison; null,
 * empty and unrecognised strings all give None, the same result as none itself.
 */
using System;

using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This is the constant set for all possible border styles.
    /// </summary>
    internal class Styles {
        public static EBorderStyle translate (String s) {
	        if (s == null || s.Length == 0) return EBorderStyle.None;
	        if ("none".Equals(s)) return EBorderStyle.None;
	        if ("solid".Equals(s)) return EBorderStyle.SOLID;
	        // hidden maps to its own value rather than None, so callers can tell it apart from an
	        // absent border.
	        if ("hidden".Equals(s)) return EBorderStyle.Hidden;
	        if ("dotted".Equals(s)) return EBorderStyle.DOTTED;
	        if ("dashed".Equals(s)) return EBorderStyle.DASHED;
	        if ("groove".Equals(s)) return EBorderStyle.GROOVE;
	        if ("ridge".Equals(s)) return EBorderStyle.RIDGE;
	        if ("inset".Equals(s)) return EBorderStyle.INSET;
	        if ("outset".Equals(s)) return EBorderStyle.OUTSET;
	        if ("double".Equals(s)) return EBorderStyle.DOUBLE;
	        return EBorderStyle.None;
        }
    }
}
