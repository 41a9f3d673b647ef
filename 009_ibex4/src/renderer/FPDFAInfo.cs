/*
 * Plain settings bag for PDF/A output: a colour profile file name and output-condition strings,
 * with no behaviour.
 */
using ibex4.destinations;
using System.Xml.XPath;


namespace ibex4.renderer
{
    class FPDFAInfo
    {
        public string color_profile_file_name;
        public string registryName;
        public string info;
        public string outputCondition;
        public string outputConditionIdentifier;
    }
}
