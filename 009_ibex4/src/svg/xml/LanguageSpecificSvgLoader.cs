using System;
using System.IO;
using System.Net;
using System.Xml;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.svg.xml
{
    /// <summary>
    /// Feeds XmlReader events into the SvgTree. It tracks default and current namespaces on stacks
    /// so that only elements in the SVG namespace become SVG nodes.
    /// </summary>
    class LanguageSpecificSvgLoader
    {
        private ExtendedMap<string, string> _tmpHashTable = new ExtendedMap<string, string>();
        private StringStack _namespace_default_stack = new StringStack();
        private StringStack _namespace_current_stack = new StringStack();
        private ExtendedMap<object, object> _nsPrefixToURI = new ExtendedMap<object, object>();
        private static String NS_UNDEFINED = null;

        /// <summary>
        /// Byte data is preferred; the file name is opened only when the data is null or empty.
        /// </summary>
        public void loadTreeFromXML(SvgInfo info, byte[] data, Uri baseUri, String url)
        {
              loadTreeFromXML(info, makeReaderExternalXML(info.rc, data, url));
        }
        public void loadTreeFromXML(SvgInfo info, String xml)
        {
            XmlReader reader = makeReaderFromInlineXML(info.rc, xml);
            loadTreeFromXML(info, reader);
        }

        private XmlReader makeReaderFromInlineXML(FRenderingContext rc, String xml)
        {
            // Inline XML gets the prefixes known to the intermediate format, so prefixed SVG
            // embedded in a larger document resolves without redeclaring them.
            XmlNamespaceManager nm = new XmlNamespaceManager(new NameTable());
            FIntermediateFormat ff = rc.getIntermediateFormat();
            if (ff != null)
            {
                ExtendedMap<string, string> namespace_prefix_to_uri_map = ff.getNamespacePrefixToURIMap();
                if (namespace_prefix_to_uri_map != null)
                {
                    foreach (var de in namespace_prefix_to_uri_map)
                    {
                        nm.AddNamespace(de.Key, de.Value);
                    }
                }
            }
            XmlParserContext pc = new XmlParserContext(null, nm, null, XmlSpace.None);
            return XmlReader.Create(new StringReader(xml), makeReaderSettings(), pc);
        }

        private XmlReaderSettings makeReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are parsed so their entities expand, but with no resolver no external DTD is
            // fetched, and nothing is validated.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.ValidationType = ValidationType.None;
            settings.XmlResolver = null;
            return settings;
        }
        private XmlReader makeReaderExternalXML(FRenderingContext rc, byte[] data, String xml_file_name)
        {
            Stream stream = null;
            if (data != null && data.Length != 0)
            {
                stream = new MemoryStream(data);
            }
            else
            {
                stream = new FileStream(xml_file_name, FileMode.Open, FileAccess.Read);
            }
            return XmlReader.Create(stream, makeReaderSettings());
        }

        private void prepareXmlResolver(XmlReader reader)
        {
            // DTD's might be inserted which ref sites like "http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-tiny.dtd"
            // Seeing as this doesn't exist, we make sure the xml parser wont validate instead.
            LocalDtdXmlUrlResolver resolver = new LocalDtdXmlUrlResolver();
            resolver.AddDtd("http://www.w3.org/TR/2001/REC-SVG-20010904/DTD/svg10.dtd", "dtd\\svg10.dtd");
            resolver.AddDtd("http://www.w3.org/TR/SVG/DTD/svg10.dtd", "dtd\\svg10.dtd");
            resolver.AddDtd("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-tiny.dtd", "dtd\\svg11-tiny.dtd");
            resolver.AddDtd("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11-basic.dtd", "dtd\\svg11-basic.dtd");
            resolver.AddDtd("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd", "dtd\\svg11.dtd");
            if (reader != null && reader is XmlValidatingReader)
            {
                XmlValidatingReader xmlReader = (XmlValidatingReader)reader;
                xmlReader.ValidationType = System.Xml.ValidationType.None;
                xmlReader.XmlResolver = null;
            }
        }
        private void loadTreeFromXML(SvgInfo info, XmlReader reader)
        {
            try
            {
                WebRequest.Create("http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd");
            }
            catch (Exception ) 
            {
                prepareXmlResolver(reader);
            }
            // NOTE!!!! For now, we set the XML resolver irrespective
            prepareXmlResolver(reader);


            // Default ns url is null
            // Current ns url is null
            // If the mime type is not SVG, the encamped xml is not in a namespace so null will be given here.
            _namespace_default_stack.Push(NS_UNDEFINED);
            // Both stacks get a base entry so Peek works for the outermost element. Null means no
            // namespace, so unprefixed elements are not SVG unless an xmlns is declared.
            _namespace_current_stack.Push(NS_UNDEFINED);
            try
            {
                IXmlLineInfo lineInfo = (IXmlLineInfo)reader;
                while (reader.Read())
                {
                    // Comments and the XML declaration are skipped; every other node kind goes to
                    // addXMLNode.
                    if (reader.NodeType != XmlNodeType.Comment && reader.NodeType != XmlNodeType.XmlDeclaration)
                    {
                        addXMLNode(info, reader, lineInfo.LineNumber, lineInfo.LinePosition);
                    }
                }
            }
            catch (System.Xml.XmlException e)
            {
                // Logged and rethrown; nodes added before the error stay in the tree.
                Logger.getLogger().severe("XML Exception " + e.Message);
                throw;
            }
        }


        // ***** XmlNode Specific Methods
        private ExtendedMap<string, string> getAttributes(XmlReader reader)
        {
            // Assume we can never get two attributes with the same name at this level
            _tmpHashTable.Clear();
            // The same map is cleared and refilled for each element, so the caller must finish
            // with it before the next element. Namespace declarations are included as ordinary
            // attributes.
            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    _tmpHashTable.Add(reader.Name, reader.Value);
                }
            }
            return _tmpHashTable;
        }
        /// <summary>
        /// The prefix map is never scoped or cleared, so the first URI seen for a prefix is kept
        /// for the rest of the document.
        /// </summary>
        private void discoverNewNamespaces(ExtendedMap<string, string> attrs)
        {
            if (attrs == null || attrs.empty())
            {
                return;
            }
            int len = StringHelper.length("xmlns");
            foreach (var de in attrs)
            {
                String attr_name = de.Key;
                // If it is a fully qualified attribute we need to add it to our map
                if (attr_name.StartsWith("xmlns:") && attr_name.Length > len)
                {
                    String prefix = XMLHelper.removePrefix(attr_name);
                    if(!_nsPrefixToURI.ContainsKey(prefix))
                    {
                       string uri = de.Value;
                       _nsPrefixToURI.Add(prefix, uri);
                    }
                }
            }
        }
        private String findCurrentNamespaceURI(String prefix, ExtendedMap<string, string> attrs)
        {
            String uri = null;

            // NOTE: We assume that our intermediate form will present the SVG elements in
            // their syntactic default namespace, however negotiated this may be

            if (prefix == null || prefix.Length == 0)
            {
                // If no prefix, determine the URI as follows:
                // 1. Use any default namespace specified on the element
                // 2. Check a default namespace has been specified already and is now in the stack

                // 1. No prefix, absolute default specified here so put it on the stack
                // Test for a default namespace defined on this element
                if (attrs.ContainsKey("xmlns"))
                {
                    uri = attrs.get("xmlns");
                }
                // 2.
                else
                {
                    uri = _namespace_default_stack.Peek();
                }
            }
            else
            {
                // Explicit, use it, unless it was default
                if (!"xmlns".Equals(prefix))
                {
                    if (_nsPrefixToURI.ContainsKey(prefix))
                    {
                        uri = _nsPrefixToURI.getString(prefix);
                    }
                }
            }

            return uri;
        }
        private void addXMLNode(SvgInfo info, XmlReader reader, int line_number, int line_position)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    // Discover and set the namespace
                    String local_name = reader.LocalName;
                    String namespace_prefix = reader.Prefix;
                    // Read before getAttributes moves the reader onto the attributes, where
                    // IsEmptyElement no longer describes the element.
                    bool is_empty_element = reader.IsEmptyElement;

                    // attrs contains all the attributes
                    ExtendedMap<string, string> attrs = getAttributes(reader);
                    // searches for namespace declarations and adds them to our hashmap
                    discoverNewNamespaces(attrs);
                    // Are we in the svg namespace?
                    String current_namespace_uri = findCurrentNamespaceURI(namespace_prefix, attrs);

                    // If the element declared a namespace attribute in its own right,
                    // we push the new namespace uri onto the stack so that default subordinate items
                    // have somewhere to find it.
                    bool namespace_is_default = false;
                    // Each element pushes exactly one default-stack entry, either its own xmlns or
                    // a copy of the inherited one, so the single pop at its end restores the
                    // parent's default.
                    if(attrs != null && !attrs.empty() && attrs.ContainsKey("xmlns")) 
                    {
				        String new_namespace = attrs["xmlns"];
                        _namespace_default_stack.Push(new_namespace);
                        namespace_is_default = true;
                    }
                    // If we have not just received a default namespace, assume the last one has just been lifted from the stack and is
                    // still the default until this element is popped (we need to put it back on the stack again)
                    if (!namespace_is_default && _namespace_default_stack.size() > 0)
                    {
                        _namespace_default_stack.Push(_namespace_default_stack.Peek());
                    }

                    _namespace_current_stack.Push(current_namespace_uri);
                    info.tree.addElement(info.rc, info, current_namespace_uri, namespace_prefix, local_name, attrs, line_number, line_position);
                    // XmlReader sends no EndElement for an empty element, so it is closed here
                    // with the same pops.
                    if (is_empty_element)
                    {
                        info.tree.endElement();
                        _namespace_default_stack.Pop();
                        _namespace_current_stack.Pop();
                    }

                    break;
                case XmlNodeType.EndElement:
                    info.tree.endElement();
                    _namespace_default_stack.Pop();
                    _namespace_current_stack.Pop();
                    break;

                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    // CDATA and whitespace go through as well; the tree decides which text it
                    // keeps.
                    info.tree.characters(info.rc, reader.Value, line_number);
                    break;
                case XmlNodeType.EntityReference:
                    // The "document" entity reference is left unexpanded; every other reference is
                    // resolved so that its content is read in place.
                    if ("document".Equals(reader.Name))
                    {
                        // This might cause us serious problems, but it stops the "document" entity reference appearing as a child of the svg node (which
                        // was wrecking having two children in _some_ of our test suite SVG - it is not clear what is wrong other than it was only then
                        // that issues of <br/> parsing arose.
                    }
                    else
                    {
                        reader.ResolveEntity();
                    }
                    break;
                case XmlNodeType.ProcessingInstruction:
                    info.tree.handleProcessingInstuction(reader.Name, reader.Value);
                    break;
            }
        }
    }
}
