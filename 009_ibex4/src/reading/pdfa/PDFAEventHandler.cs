/*
 * Reads the pdfa element into an FPDFANode and fills the rendering context's PDF/A settings.
 * OnStart builds the node and replays the element's content from the intermediate file through
 * readMetadata to get the metadata as XML text. It then skips the rest of the element in the main
 * iterator and copies attributes into rc.PDFAInfo, using defaults for missing ones. OnEnd pops the
 * node only while it is still on top of the context stack.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml;
using System.Text;

namespace ibex4.reading.pdfa;

/// <summary>
/// Handle pdfa processing instructions.
/// </summary>
class PDFAEventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {

        // Node creation, metadata reading and the push all happen outside the try. A failure while
        // reading metadata is therefore not caught here and does not switch PDF/A mode off.
        FPDFANode node = new FPDFANode(rc);
        node.createProperties(evnt.context, evnt.attrs);
        FIntermediateFormat? iform = rc.getIntermediateFormat();
        long offset = evnt.context.current_itr.getOffsetOfCurrentElement(); //Offset where pdfa element is.
        // The offset lets readMetadata start a separate iterator at the pdfa element instead of
        // consuming the shared one.
        String metadata = readMetadata(iform, offset);
        node.setMetadata(metadata);
        evnt.context.current_itr.skipRestOfCurrentElement(); //We don't want to continue reading anymore after pdfa element.

        // The node is stored on the rendering context and pushed so that OnEnd can find it on top
        // of the stack.
        rc.setPDFANode(node);
        evnt.context.push(node);

        try
        {
            FPDFAInfo info = rc.PDFAInfo;
            info.color_profile_file_name = evnt.attrs.get("color-profile-file-name");
            ExtendedList<object>? uri = rc.getDocument().getBaseUri_XML();
            String? xmlBase = null;

            // Only the first base URI is used; with none, xmlBase stays null.
            if (uri != null && uri.size() > 0)
            {
                xmlBase = (String)uri.first();
            }

            // I think 'file://' is used as the protocol
            String PROTOCOL = "file:///";
            int PROTOCOL_LEN = PROTOCOL.Length;

            if (xmlBase != null && xmlBase.StartsWith(PROTOCOL))
            {
                xmlBase = xmlBase.Substring(PROTOCOL_LEN, xmlBase.Length - PROTOCOL_LEN);
            }


            // A non-empty profile name that is not found as given is retried relative to the base,
            // so p.icc becomes C:/docs/p.icc. With a null base, the string concatenation yields
            // /p.icc.
            if (!StringHelper.empty(info.color_profile_file_name) && !IOHelper.FileExists(info.color_profile_file_name))
            {
                info.color_profile_file_name = xmlBase + "/" + info.color_profile_file_name;
                IOHelper.FileExists(info.color_profile_file_name);
            }


            EDocumentColorSpace cs = rc.getDocumentColorSpace();

            // Each of the four attributes below falls back to a fixed default when it is missing
            // or empty; only the registry-name default is logged.
            String registryName = evnt.attrs.get("registry-name");
            if (registryName == null || registryName.Length == 0)
            {
                registryName = "http://www.color.org";
                Logger.getLogger().info("defaulting pdf/a registry name to " + registryName);
            }
            info.registryName = registryName;

            String pdfInfo = evnt.attrs.get("info");
            if (pdfInfo == null || pdfInfo.Length == 0)
            {
                pdfInfo = "none";
            }
            info.info = pdfInfo;

            String outputConditionIdentifier = evnt.attrs.get("output-condition-identifier");
            if (outputConditionIdentifier == null || outputConditionIdentifier.Length == 0)
            {
                outputConditionIdentifier = "Custom";
            }
            info.outputConditionIdentifier = outputConditionIdentifier;
            String outputCondition = evnt.attrs.get("output-condition");

            if (outputCondition == null || outputCondition.Length == 0)
            {
                outputCondition = "Not specified";
            }
            info.outputCondition = outputCondition;

            Logger.getLogger().info("creating PDF/A file");
            // PDF/A output is enabled only when every step in the try succeeds. Any exception is
            // logged as a warning and disables it.
            rc.SetCreatingPDFA(true);
        }
        catch (Exception e)
        {
            Logger.getLogger().warning(e.Message + " - Cannot create PDF/A file", e);
            rc.SetCreatingPDFA(false);
        }

    }

    public override void OnEnd(FRenderingContext rc, XMLContext context)
    {
        if (context.peek() is FPDFANode)
        {
            context.pop();
        }
    }

    /// <summary>
    /// Rebuilds the XML under the pdfa element as text. Start tags other than pdfa are written with
    /// their prefix and double-quoted attributes, character runs are escaped, and every end tag is
    /// written. The loop ends at the pdfa end tag or when the iterator runs out.
    /// </summary>
    private String readMetadata(FIntermediateFormat iform, long offset)
    {
        PDFAIterator itr = new PDFAIterator(iform, offset, iform.getTempFileFullPath());
        StringBuilder sb = new StringBuilder();
        String elementName = null;
        String prefixPart = null;
        String charactersPart = null;

        while (itr.read())
        {
            switch (itr.getType())
            {
                case ENodeType.start_element:
                    // The pdfa start tag itself is skipped, so the output begins with its first
                    // child.
                    if (!"pdfa".Equals(itr.getName()))
                    {
                        elementName = itr.getName();
                        ExtendedMap<String, String>? prop = itr.getAttributes();
                        sb.Append("<");
                        prefixPart = itr.getPrefix();
                        if (!StringHelper.empty(prefixPart))
                        {
                            sb.Append(prefixPart).Append(":");
                        }
                        sb.Append(elementName);
                        // An element without attributes is written as its bare name in angle
                        // brackets; attribute values are appended exactly as the iterator returns
                        // them.
                        if (prop == null || prop.empty())
                        {
                            sb.Append(">");
                        }
                        else
                        {
                            foreach (KeyValuePair<string, string> pair in prop)
                            {
                                sb.Append(" ").Append(pair.Key).Append("=").Append("\"").Append(pair.Value).Append("\"");
                            }

                            sb.Append(">");
                        }
                    }
                    break;
                case ENodeType.characters:
                    charactersPart = itr.getCharacters();
                    charactersPart = this.escapeAmpersands(charactersPart);
                    sb.Append(charactersPart);
                    break;
                case ENodeType.end_element:
                    String namespaceURIPart = itr.getNamespaceURI();
                    prefixPart = itr.getPrefix();
                    sb.Append("</");
                    if (!StringHelper.empty(prefixPart))
                    {
                        sb.Append(prefixPart).Append(":");
                    }
                    sb.Append(itr.getName()).Append(">");
                    // The iterator is marked finished at the pdfa end tag, after that closing tag
                    // has been appended.
                    if ("pdfa".Equals(itr.getName()))
                    {
                        itr.setFinished(true);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Escape ampersands in the XML string. 
    /// </summary>
    /// <param name="xml">input xml string</param>
    /// <returns>String with escape for ampersand.</returns>
    private String escapeAmpersands(String xml)
    {
        if (StringHelper.empty(xml))
        {
            return xml;
        }
        if (xml.IndexOf('&') < 0 && xml.IndexOf('<') < 0 && xml.IndexOf('>') < 0)
        {
            return xml;
        }

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < xml.Length; ++i)
        {
            char ch = xml[i];
            if (ch == '&')
            {
                sb.Append("&amp;");
            }
            else
            {
                if (ch == '<')
                {
                    sb.Append("&lt;");
                }
                else
                {
                    if (ch == '>')
                    {
                        sb.Append("&gt;");
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                }
            }
        }

        return sb.ToString();
    }
}
