namespace ibex4.fonts.truetype.tables
{
    /**
    * Information about the aspects of the font like serif.
    */
    class PCLTTable
    {
        public int xHeight;
        public int capHeight;
        public byte serifStyle;

        public bool hasSerifs()
        {
            // Shifting by 6 and masking with 2 tests bit 7 of serifStyle, so any value of 128 or
            // more has serifs.
            if (((serifStyle >> 6) & 2) != 0) return true;
            return false;
        }
    }
}
