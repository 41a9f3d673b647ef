namespace ibex4.fontdatabase {
    using ibex4.interfaces;

    /// <summary>
    ///     Represents an entry in the font database
    ///     for a single font - linked possibly to a filename
    ///     and tells if it's italic or bold
    ///     If the file name is null then it is built-in.
    /// </summary>
    internal class FontDatabaseEntry {
        public string callback_identifier;

        public string filename;

        public string filename_pfm;

        public bool bold;

        public byte[] font_data;

        public bool italic_or_oblique;

        public ILogicalFont logical;

        // this is the font family name
        public string name;

        public constants.font_type type;

        /// <summary>
        /// This is the face's position inside a .ttc file. A plain .ttf file uses 0, and the loader
        /// numbers collection faces from 1.
        /// </summary>
        public int truetype_collection_index;

        /// <summary>
        /// This is a shallow copy: font_data and logical are shared with the source entry, not
        /// duplicated.
        /// </summary>
        public FontDatabaseEntry(FontDatabaseEntry Other) {
            name = Other.name;
            italic_or_oblique = Other.italic_or_oblique;
            bold = Other.bold;
            filename = Other.filename;
            callback_identifier = Other.callback_identifier;
            filename_pfm = Other.filename_pfm;
            font_data = Other.font_data;
            logical = Other.logical;
            truetype_collection_index = Other.truetype_collection_index;
            type = Other.type;
        }

        public FontDatabaseEntry(constants.font_type atype) {
            type = atype;
        }

        public FontDatabaseEntry(ILogicalFont logicalFont, constants.font_type atype) {
            logical = logicalFont;
            type = atype;
        }
    }
}
