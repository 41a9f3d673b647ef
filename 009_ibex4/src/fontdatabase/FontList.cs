namespace ibex4.fontdatabase {

    /// <summary>
    ///     This makes a mapping from a single font family name
    ///     to the set of entries for its roman, bold, italic and bold italic variants.
    ///     A missing variant may be filled in later with the nearest available one,
    ///     which blurs into font substitution.
    /// </summary>
    internal class FontList {
        /// <summary>
        /// Each field is null until a face of that style is loaded. The null checks here drive the
        /// fallback order in getBestMatch.
        /// </summary>
        public FontDatabaseEntry bold;
        public FontDatabaseEntry bolditalic;

        public FontDatabaseEntry italic;

        public FontDatabaseEntry roman;

        public FontList() {
        }
    }

    /// <summary>
    ///     This represents a best possible match for a request of a font name (and style)
    ///     It returns the entry which makes a best match, and an indicator of whether the best match
    ///     is not a good enough match and needs emboldening.
    /// </summary>
    internal class FontDatabaseMatchResult {
        /// <summary>
        /// This is null when the family has no usable face for the request.
        /// </summary>
        public FontDatabaseEntry entry;

        /// <summary>
        /// When this is true the caller is expected to embolden the chosen face, because it is not
        /// a bold face itself.
        /// </summary>
        public bool useFakeBold;
    }
}
