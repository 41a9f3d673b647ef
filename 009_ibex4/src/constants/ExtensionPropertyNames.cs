namespace ibex4.constants {
    /// <summary>
    ///     This class represents properties that are not part of the ISO FO specification.
    /// </summary>
    class ExtensionPropertyNames {
        /// <summary>
        /// The "tx:" prefix is matched as literal text, not resolved through a namespace.
        /// </summary>
        internal const string CONTENT_BACKGROUND_COLOR = "tx:content-background-color";
    }
}
