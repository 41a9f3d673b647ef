namespace ibex4.fonts.truetype.tables
{
    /**
    * A class encapsulating information used to create a
    * PDF Font.
    */
    class PostTable
    {
        public double italicAngle;
        public long fixedPitch;
        public short underlinePosition;
        public short underlineThickness;

        /// <summary>
        /// Any non-zero fixedPitch value counts as fixed pitch, not just 1.
        /// </summary>
        public bool isFixedPitch()
        {
            return fixedPitch != 0;
        }
    }
}
