/*
 * Reads the pdfua element into an FPDFUANode stored on the rendering context and turns on PDF/UA
 * output. OnStart stores the node on rc before its properties exist. It sets bIgnoreRoleAttributes
 * when ignore-role-attributes is given on this element with the value true. It then replays the
 * element's content through ReadMetadata and skips it in the main iterator. ReadMetadata and
 * escapeAmpersands turn the stored events back into XML text for node.Metadata.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.properties;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml;
using System.Text;

namespace ibex4.reading.pdfx;

/// <summary>
/// Handle pdfua processing instructions.
/// </summary>
internal class PDF_UA_EventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        FPDFUANode node = new FPDFUANode(rc);

        // rc.PDFUANode is assigned before anything can fail, so it stays set even when the try
        // below fails.
        rc.PDFUANode = node;

        node.createProperties(evnt.context, evnt.attrs);

        // GetHasPropertyNotInherited limits the check to a value given on this element, and only
        // the exact string true enables the flag.
        if (node.GetHasPropertyNotInherited(Ids.IGNORE_ROLE_ATTRIBUTES) && node.get(Ids.IGNORE_ROLE_ATTRIBUTES).getString(node) == "true")
        {
            node.bIgnoreRoleAttributes = true;
        }
        FIntermediateFormat? iform = rc.getIntermediateFormat();
        // Metadata reading, the skip and the push are all inside the try. On any exception the
        // node is not pushed, a warning is logged and PDF/UA output is turned off.
        try
        {
            long offset = evnt.context.current_itr.getOffsetOfCurrentElement(); //Offset where pdfua element is.
            // The offset lets ReadMetadata open its own iterator at the pdfua element without
            // moving the shared one.
            node.Metadata = ReadMetadata(iform, offset);
            evnt.context.current_itr.skipRestOfCurrentElement();

            evnt.context.push(node);

            Logger.getLogger().info("creating PDF/UA file");
            rc.SetCreatingPDFUA(true);
        }
        catch (Exception e)
        {
            Logger.getLogger().warning(e.Message + " - Cannot create PDF/UA file", e);
            rc.SetCreatingPDFUA(false);
        }
    }

    /// <summary>
    /// Does the same rebuilding as for pdfa, keyed on the pdfua name. The pdfua start tag is
    /// dropped, other start tags are written with their prefix and double-quoted attribute values,
    /// character runs are escaped and every end tag is written.
    /// </summary>
    private String ReadMetadata(FIntermediateFormat iform, long offset)
    {
        PDFUAIterator itr = new PDFUAIterator(iform, offset, iform.getTempFileFullPath());
        StringBuilder sb = new StringBuilder();
        String elementName = null;
        String prefixPart = null;
        String charactersPart = null;

        while (itr.read())
        {
            switch (itr.getType())
            {
                case ENodeType.start_element:
                    if (!"pdfua".Equals(itr.getName()))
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
                        // With no attributes, only the prefix and name are written, so prefix x
                        // and name y give <x:y>.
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
                    // Reading stops at an end tag named "pdfua"; otherwise it runs until the
                    // iterator has no more events.
                    if ("pdfua".Equals(itr.getName()))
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
