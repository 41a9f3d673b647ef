/*
 * Parses an XMP metadata packet held as a string, stamps a creation date, a modification date and
 * a producer into it, answers whether a title, author and subject are present, and serialises it
 * back. Call setContent, then initialiseDOM, then any update or query, then getContent. A failed
 * parse leaves the DOM null, after which updates do nothing, queries report absence and getContent
 * returns null. New elements are added as fresh rdf:Description children of the first rdf:RDF
 * element; the rendering context supplies the date and is told when the producer was written.
 */
using ibex4.constants;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.versioning;
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace ibex4.utils.metadata
{
    internal class MetadataHelper
    {
        private string _content;
        private XmlDocument _xml_doc;
        private FRenderingContext _rc;

        public MetadataHelper(FRenderingContext rc)
        {
            _rc = rc;
        }

        public void setContent(string content)
        {
            _content = content;
        }

        public void initialiseDOM()
        {
            _xml_doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the packet
            // refers to.
            _xml_doc.XmlResolver = null;

            try
            {
                _xml_doc.LoadXml(_content);
            }
            catch (Exception e)
            {
                // A null DOM is the failure marker that every other method checks before touching
                // the document.
                _xml_doc = null;
                Logger.getLogger().severe("error loading pdf/a xml:" + e.Message);
            }
        }
        /// <summary>
        /// Writes the document's content without an XML declaration; a write error is logged, and
        /// whatever reached the buffer so far is returned.
        /// </summary>
        public string getContent()
        {
            if (_xml_doc == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.OmitXmlDeclaration = true;
            XmlWriter xw = XmlWriter.Create(sb, xws);
            try
            {
                _xml_doc.WriteContentTo(xw);
            }
            catch (Exception e)
            {
                Logger.getLogger().severe("exception in pdf/a xml:" + e.Message);
            }

            // The writer buffers its output, so without this flush the builder could still be
            // missing the tail of the document.
            xw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// Looks the element up by local name and namespace URI, so any prefix bound to the RDF
        /// namespace is found; only the first match is used.
        /// </summary>
        private XmlElement getRDFRDFElement()
        {
            if (_rc == null || _xml_doc == null)
            {
                return null;
            }

            XmlNodeList nl = _xml_doc.GetElementsByTagName("RDF", Namespaces.RDF);

            if (nl == null || nl.Count == 0)
            {
                Logger.getLogger().warning("could not find <rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">");
                // shouldn't happen since this is part of the sRGB profile that is part of PDF/A
                return null;
            }

            XmlNode n = nl[0];

            if (n.NodeType == XmlNodeType.Element)
            {
                return (XmlElement)n;
            }

            return null;
        }
        /// <summary>
        /// Left-pads with zeros up to minLen and never truncates: 7 with minLen 2 gives 07, and
        /// 12345 with minLen 4 stays 12345.
        /// </summary>
        private void appendZeroFilled(StringBuilder buff, int baseval, int minLen)
        {
            string s = System.Convert.ToString(baseval, ByteHelper.NZFormat);
            int diff = minLen - s.Length;
            for (int i = 0; i < diff; i++)
            {
                buff.Append("0");
            }

            buff.Append(s);
        }

        /// <summary>
        /// Formats a local date and time as yyyy-MM-ddTHH:mm:ss followed by a signed offset from
        /// UTC.
        /// </summary>
        private string convertDate(DateTime date)
        {
            StringBuilder datestring = new StringBuilder();
            appendZeroFilled(datestring, date.Year, 4);
            datestring.Append("-");
            appendZeroFilled(datestring, date.Month, 2);
            datestring.Append("-");
            appendZeroFilled(datestring, date.Day, 2);
            datestring.Append("T");
            appendZeroFilled(datestring, date.Hour, 2);
            datestring.Append(":");
            appendZeroFilled(datestring, date.Minute, 2);
            datestring.Append(":");
            appendZeroFilled(datestring, date.Second, 2);
            TimeSpan utcOffsetHours = System.TimeZoneInfo.Local.GetUtcOffset(date);
            // Only the Hours part of the offset is written, and the minutes are always :00; an
            // offset of -5 hours gives -05:00.
            int hoursOffset = utcOffsetHours.Hours;
            if (hoursOffset < 0)
            {
                datestring.Append("-");
            }
            else
            {
                datestring.Append("+");
            }

            appendZeroFilled(datestring, Math.Abs(hoursOffset), 2);

            datestring.Append(":00"); // datestring will be "2005-09-22T14:50:43+01:00"
            return datestring.ToString();
        }

        /// <summary>
        /// Creates or overwrites the named XMP date element. When no such element exists, a new
        /// rdf:Description carrying rdf:about and an xmp child with the date is appended under
        /// rdf:RDF, or nothing happens if rdf:RDF is missing; otherwise only the first match is
        /// updated and duplicates are just logged.
        /// </summary>
        private void updateDate(string element_name, string element_uri)
        {
            if (_rc == null || _xml_doc == null)
            {
                return;
            }

            XmlNodeList nl = _xml_doc.GetElementsByTagName(element_name, element_uri);

            if (nl == null || nl.Count == 0)
            {
                // not present - create the element
                XmlElement container = getRDFRDFElement();
                if (container != null)
                {
                    XmlElement rdfdesc = _xml_doc.CreateElement("rdf:Description", Namespaces.RDF);
                    addRDFAboutAttribute(rdfdesc);
                    XmlElement datecreation = _xml_doc.CreateElement("xmp:" + element_name, Namespaces.XMP);
                    DateTime date = _rc.getCreationDateTime();
                    datecreation.InnerText = convertDate(date);
                    rdfdesc.AppendChild(datecreation);
                    container.AppendChild(rdfdesc);
                }

                return;
            }

            if (nl.Count > 1)
            {
                Logger.getLogger().warning("found more than one " + element_name + " nodes");
            }

            XmlNode n = nl[0]; // work with the first node since there is possibly only one

            if (n.NodeType == XmlNodeType.Element)
            {
                XmlElement e = (XmlElement)n; // first node
                // The creation and modification dates both take this same value from the rendering
                // context.
                DateTime date = _rc.getCreationDateTime();
                e.InnerText = convertDate(date);
            }
        }

        public void updateCreationDate()
        {
            updateDate("CreateDate", Namespaces.XMP);
        }

        public void updateModificationDate()
        {
            updateDate("ModifyDate", Namespaces.XMP);
        }

        /// <summary>
        /// The attribute gets no value, so it serialises as an empty rdf:about.
        /// </summary>
        private void addRDFAboutAttribute(XmlElement container)
        {
            if (container != null)
            {
                XmlAttribute a = _xml_doc.CreateAttribute("rdf", "about", Namespaces.RDF);
                container.SetAttributeNode(a);
            }
        }

        /// <summary>
        /// Writes the product version string into pdf:Producer, using the same create-or-overwrite
        /// rule as updateDate, and records in the rendering context that the producer came from XMP
        /// only when an element was actually written.
        /// </summary>
        public void updateProducer()
        {
            if (_rc == null || _xml_doc == null)
            {
                return;
            }

            XmlNodeList nl = _xml_doc.GetElementsByTagName("Producer", Namespaces.PDF);

            if (nl == null || nl.Count == 0)
            {
                // not present - create the element
                XmlElement container = getRDFRDFElement();
                if (container != null)
                {
                    XmlElement rdfdesc = _xml_doc.CreateElement("rdf:Description", Namespaces.RDF);
                    addRDFAboutAttribute(rdfdesc);
                    XmlElement producer = _xml_doc.CreateElement("pdf:Producer", Namespaces.PDF);
                    producer.InnerText = XVersion.getInfoVersion();
                    rdfdesc.AppendChild(producer);
                    container.AppendChild(rdfdesc);
                    _rc.ProducerSource = EProducerSource.XMP;
                }

                return;
            }

            if (nl.Count > 1)
            {
                Logger.getLogger().warning("found more than one pdf:Producer nodes");
            }

            XmlNode n = nl[0]; // work with the first node since there is possibly only one

            if (n.NodeType == XmlNodeType.Element)
            {
                XmlElement e = (XmlElement)n; // first node
                e.InnerText = XVersion.getInfoVersion();
                _rc.ProducerSource = EProducerSource.XMP;
            }
        }

        /// <summary>
        /// Reports whether the first pdf:Producer match is an element, without changing the
        /// document or the rendering context.
        /// </summary>
        public bool PDFProducerElementExists()
        {
            if (_rc == null || _xml_doc == null)
            {
                return false;
            }

            XmlNodeList nl = _xml_doc.GetElementsByTagName("Producer", Namespaces.PDF);

            if (nl == null || nl.Count == 0)
            {
                return false;
            }

            if (nl.Count > 1)
            {
                Logger.getLogger().warning("found more than one pdf:Producer nodes");
            }

            XmlNode n = nl[0]; // work with the first node since there is possibly only one

            if (n.NodeType == XmlNodeType.Element)
            {
                XmlElement e = (XmlElement)n; // first node
                string s = e.InnerText;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true and the string value of the first x-default rdf:li under dc:title/rdf:Alt,
        /// or false with an empty string when there is no DOM or no match.
        /// </summary>
        public (bool, string) getTitleFromMetadataXML()
        {
            if (_rc == null || _xml_doc == null)
            {
                return (false, "");
            }

            XPathNavigator xnav = _xml_doc.CreateNavigator();
            // The xml prefix used in @xml:lang is predefined by XmlNamespaceManager, so only rdf
            // and dc need registering.
            XmlNamespaceManager manager = new XmlNamespaceManager(_xml_doc.NameTable);
            manager.AddNamespace("rdf", Namespaces.RDF);
            manager.AddNamespace("dc", Namespaces.DC);
            XPathNodeIterator nodeIterator = xnav.Select(@"//dc:title/rdf:Alt/rdf:li[@xml:lang = 'x-default']", manager);

            if (nodeIterator != null && nodeIterator.Count > 0)
            {
                while (nodeIterator.MoveNext())
                { //only needed for the first one, as only one allowed in xmp metadata for title
                    XPathNavigator nav = nodeIterator.Current;
                    return (true, nav.Value);
                }
            }

            return (false, "");
        }

        /// <summary>
        /// True when dc:creator holds at least one rdf:Seq item; the item text is not checked, so
        /// an empty entry still counts.
        /// </summary>
        public bool getIsAuthorInXML()
        {
            if (_rc == null || _xml_doc == null)
            {
                return false;
            }

            XPathNavigator xnav = _xml_doc.CreateNavigator();
            XmlNamespaceManager manager = new XmlNamespaceManager(_xml_doc.NameTable);
            manager.AddNamespace("rdf", Namespaces.RDF);
            manager.AddNamespace("dc", Namespaces.DC);
            XPathNodeIterator nodeIterator = xnav.Select(@"//dc:creator/rdf:Seq/rdf:li", manager);

            if (nodeIterator != null && nodeIterator.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same check as the title lookup but on dc:description, and reports only whether
        /// an x-default entry is present.
        /// </summary>
        public bool getSubjectIsInXML()
        {
            if (_rc == null || _xml_doc == null)
            {
                return false;
            }

            XPathNavigator xnav = _xml_doc.CreateNavigator();
            XmlNamespaceManager manager = new XmlNamespaceManager(_xml_doc.NameTable);
            manager.AddNamespace("rdf", Namespaces.RDF);
            manager.AddNamespace("dc", Namespaces.DC);
            XPathNodeIterator nodeIterator = xnav.Select(@"//dc:description/rdf:Alt/rdf:li[@xml:lang = 'x-default']", manager);

            if (nodeIterator != null && nodeIterator.Count > 0)
            {
                return true;
            }

            return false;
        }

    }
}
