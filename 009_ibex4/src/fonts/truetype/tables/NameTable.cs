/*
 * Holds font name, style and full name strings plus extra names, each starting empty instead of
 * null.
 */
using System.Collections.Generic;

namespace ibex4.fonts.truetype.tables
{
    class NameTable
    {
        public string fontName = "";

        public string style = "";

        public string fullName = "";

        public List<string> additionalFontNames = new List<string>();
    }
}
