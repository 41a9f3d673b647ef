using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     Contains the recognized XML namespaces
    /// </summary>
    internal class Namespaces {
        /// <summary>
        /// These are mutable static fields; element namespaces are compared against these exact
        /// strings, so changing one changes how documents are recognised.
        /// </summary>
        public static string FO = "http://www.w3.org/1999/XSL/Format";
        /// <summary>
        /// Namespace for the engine's own extension elements and attributes.
        /// </summary>
        public static string IBEX = "http://www.torbera.com/2003/ibex/Format";

	    /// <summary>
	    ///     This is the SVG namespace.
	    /// </summary>
	    public static string SVG = "http://www.w3.org/2000/svg";

	    /// <summary>
	    ///     This is a document properties namespace.
	    /// </summary>
	    public static string DC = "http://purl.org/dc/elements/1.1/";

	    /// <summary>
	    ///     This is a document properties namespace.
	    /// </summary>
	    public static string PDF = "http://ns.adobe.com/pdf/1.3/";

	    /// <summary>
	    ///     This is a document properties namespace.
	    /// </summary>
	    public static string RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

	    /// <summary>
	    ///     This is a document properties namespace.
	    /// </summary>
	    public static string XMP = "http://ns.adobe.com/xap/1.0/";

	    /// <summary>
	    ///     This is a pdf/a namespace.
	    /// </summary>
	    public static string PDFASCHEMA = "http://www.aiim.org/pdfa/ns/schema";

	    /// <summary>
	    ///     This is a pdf/a namespace.
	    /// </summary>
	    public static string PDFAPROPERTY = "http://www.aiim.org/pdfa/ns/property";

	    /// <summary>
	    ///     This is a pdf/a namespace.
	    /// </summary>
	    public static string PDFATYPE = "http://www.aiim.org/pdfa/ns/type";

	    /// <summary>
	    ///     This is a pdf/a namespace.
	    /// </summary>
	    public static string PDFAFIELD = "http://www.aiim.org/pdfa/ns/field";
    }
}
