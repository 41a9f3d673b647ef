namespace ibex4.fonts.truetype.tables
{
    /**
    * A class encapsulating information used to create a
    * PDF Font.
    */
    class OS2Table
    {
        /// <summary>
        /// Style and weight values that the header class also carries under its own fields.
        /// </summary>
        public bool embeddable;
        public int usWeightClass;
        public int selection;
        public int yStrikeoutSize;
        public int yStrikeoutPosition;
        public int ySuperscriptYOffset;
        public int ySubscriptYOffset;
    }
}
