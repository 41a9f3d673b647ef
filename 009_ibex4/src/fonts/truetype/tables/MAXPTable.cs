namespace ibex4.fonts.truetype.tables
{
    /// <summary>
    /// Maximum memory required for rendering. 
    /// </summary>
    class MAXPTable
    {
        /// <summary>
        /// Glyph count read from the maxp table; zero until set.
        /// </summary>
        public int numberOfGlyphs;
    }
}
