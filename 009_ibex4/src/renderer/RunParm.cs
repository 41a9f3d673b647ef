/*
 * Holds only two string keys that name the XML and XSL file parameters.
 */
using ibex4.destinations;
using System.Xml.XPath;



namespace ibex4.renderer
{
    abstract class RunParm
    {
        public const string XML_FILE_NAME = "xml-file-name";
        public const string XSL_FILE_NAME = "xsl-file-name";
    }
}
