/*
 * Document-wide settings: base URIs for the XML and XSL input, the page count, a forced PDF
 * version, fonts loaded from bytes, font family aliases, and per-style identifiers for fonts not
 * in the registry.
 */
namespace ibex4.interfaces
{
    internal interface IFODocument
    {
        void setBaseURI_XML(string value);
        void setBaseURI_XSL(string value);
        int getPageCount();
        void ForcePDFVersion(string value);
        void loadFontFromMemory(string font_family, bool bold, bool italic, byte[] fontData);
        void setFontAlias(string font_family, string alias);
        void setNonRegistryFontIdentifier(string font_family,
            bool bold, bool italic, bool truetype, string identifier);
    }
}
