namespace ibex4.fonts.truetype.tables
{
    using System.Collections.Generic;
    using ibex4.collections;
    using ibex4.logging;

    /** <p>
    * A class encapsulating information used to create a
    * PDF Font.
    * </p>
    */
    class FontHeader
    {
        public string fontName; // Name
        public string style; // Name
        public string fullName; // Name
        public int weightClass;

        public int selection;
        public List<string> additionalFontNames;

        /// <summary>
        /// True when bit pos of b is set; pos 0 is the lowest bit, so pos 5 tests the value 32.
        /// </summary>
        internal bool IsBitSet(int b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        internal bool italic()
        {
            // Italic is bit 0 of selection, so a selection of 1 or 33 reports italic.
            return IsBitSet(selection, 0);
        }

        internal bool bold()
        {
            // Bold is bit 5, so a selection of 32 reports bold and 1 does not.
            return IsBitSet(selection, 5);
        }
    }
}
