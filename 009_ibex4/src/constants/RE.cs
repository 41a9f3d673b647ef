using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     Contains regular expressions to perform certain miscellaneous checks.
    /// </summary>
    internal class RE {
	    /// <summary>
	    /// Each alternative has its own ^ anchor, so the scheme must start the string, and the
	    /// match is case-sensitive.
	    /// </summary>
	    public static string qualifiedURL_HTTP_OR_FILE = "^http://|^file://";
        public static string qualifiedURL_HTTP_OR_HTTPS_OR_FILE = "^http://|^https://|^file://";	
	    public static string qualifiedURL_HTTP = "^http://";	
        public static string qualifiedURL_HTTPS = "^https://";
	    public static string qualifiedURL_FILE = "^file://";
    }
}
