namespace ibex4.constants {

    /// <summary>
    ///     Contains the mime types
    /// </summary>
    internal abstract class MimeTypes {
        /// <summary> svg+xml mime type</summary>
        public const string SVG_OLD = "image/svg-xml";
        /// <summary> svg+xml mime type</summary>
        public const string SVG_NEW = "image/svg+xml";
    }
}
