using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This class stores constant attribute names found in IBEX pdf encryption elements.
    /// </summary>
    internal class AttributeNames {
        /// <summary>
        /// Number of bits in the encryption key.
        /// </summary>
        public const string BITS = "bits";

        /// <summary>
        /// The user and owner passwords are read from attributes as plain text.
        /// </summary>
        public const string USER_PASSWORD = "user-password";
        public const string OWNER_PASSWORD = "owner-password";

        /// <summary>
        /// Each deny flag turns off one permission in the encrypted PDF.
        /// </summary>
        public const string DENY_PRINT = "deny-print";
        public const string DENY_PRINT_HIGH_RESOLUTION = "deny-print-high-resolution";
        public const string DENY_MODIFY = "deny-modify";
        public const string DENY_MODIFY_ANNOTATIONS = "deny-modify-annotations";
        public const string DENY_EXTRACT = "deny-extract";
        public const string DENY_EXTRACT_FOR_ACCESSIBILITY = "deny-extract-for-accessibility";
        public const string DENY_ASSEMBLY = "deny-assembly";
        public const string DENY_FILL_FORM_FIELDS = "deny-fill-form-fields";

        /// <summary>
        /// Colour space chosen for the output.
        /// </summary>
        public const string COLOR_SPACE = "color-space";

        /// <summary>
        /// Sets how the viewer opens the document, for example showing bookmarks.
        /// </summary>
        public const string PAGE_MODE = "page-mode";

        /// <summary>
        /// Action run when the document is opened.
        /// </summary>
        public const string ACTION = "action";

        // This entry, if present and true, specifies that the computer's user interface is to hide the
        // document's tool bars when the document is active. Default value: false.
        public const string HIDE_TOOLBAR = "hide-toolbar";
    }
}
