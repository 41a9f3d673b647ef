namespace ibex4.constants {
    // These elements are extensions to the formatting objects language.
            
    internal class IbexElementNames
    {
	    /// <summary>
	    /// Extension element names, matched without a namespace prefix and so tied to the extension
	    /// namespace.
	    /// </summary>
	    public const string VERSION = "version";
	    public const string SECURITY = "security";
	    public const string VIEWER_PREFERENCES = "viewer-preferences";

	    /// <summary>
	    ///     masking operation
	    /// </summary>
	    public const string MASK = "mask";

	    /// <summary>
	    /// Names the base used when resolving relative URLs.
	    /// </summary>
	    public const string DOCUMENT_BASE_URL = "document-base-url";

	    /// <summary>
	    /// Elements that request conformance to the PDF/X, PDF/A and PDF/UA standards.
	    /// </summary>
	    public const string PDF_X = "pdfx";
	    public const string PDF_A = "pdfa";
	    public const string PDF_UA = "pdfua";
	    /// <summary>
	    /// A role map and its entries link custom tag names to standard structure roles.
	    /// </summary>
	    public const string ROLEMAP = "rolemap";
	    public const string ROLEMAP_ENTRY = "rolemap-entry";
	    public const string SCRIPT = "script";
	    public const string PROPERTIES = "properties";
	    public const string CUSTOM = "custom";

	    /// <summary>
	    ///     A descriptor for source attachments.
	    /// </summary>
	    public const string ATTACHMENT = "attachment";

	    /// <summary>
	    ///     A descriptor for ancillary document source attachments.
	    /// </summary>
	    public const string ATTACHMENTS = "attachments";

	    /// <summary>
	    ///     A descriptor for custom counters.
	    /// </summary>
	    public const string CUSTOM_COUNTER = "custom-counter";

	    /// <summary>
	    ///     An extension to the formatting objects element set to designate custom counter maximum values.
	    /// </summary>
	    public const string CUSTOM_COUNTER_MAX = "custom-counter-max";
    }
}
