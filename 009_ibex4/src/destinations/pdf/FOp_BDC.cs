namespace ibex4.destinations.pdf
{
    using System;
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_BDC
    {
        /// <summary>
        /// Opens a marked-content sequence, associating a property list with it.
        /// The element and its content, if any, are considered dependent on optional content contained in OCGs or OCMDs.
        /// </summary>
        public static void Execute(FRenderingContext rc, String Type, Int32 MCID, String Alt)
        {
            rc.space();
            // Emits "/Type << /MCID n [/Alt (...)] >> BDC"; Type is written without escaping, so
            // it must already be a valid PDF name body.
            rc.write("/" + Type + " << ");
            rc.write("/MCID " + MCID.ToString());

            // Alt is skipped when null or empty, leaving only the MCID in the property list.
            if ((Alt != null) && (Alt.Length > 0))
            {
                rc.write("/Alt (" + EscapeLiteralString(Alt) + ")");
            }
            rc.write(" >> BDC\n");
        }

        /// <summary>
        /// Backslash and both parentheses are escaped so the text cannot end the literal string
        /// early; other characters pass through unchanged.
        /// </summary>
        private static string EscapeLiteralString(string s)
        {
            System.Text.StringBuilder sb = new(s.Length + 8);
            foreach (char c in s)
            {
                if (c == '\\' || c == '(' || c == ')') sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
