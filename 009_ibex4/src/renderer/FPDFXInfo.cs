/*
 * Same fields as FPDFAInfo, kept separately for PDF/X output; it holds data only.
 */
using ibex4.destinations;
using System.Xml.XPath;


namespace ibex4.renderer
{
    class FPDFXInfo
    {
        public string colorProfileFileName;
        public string registryName;
        public string info;
        public string outputCondition;
        public string outputConditionIdentifier;
    }
}
