/*
 * Turns an embedded SVG into an inline image. start reads the element's markup back out of the
 * intermediate format as an XML string and hands it to the rendering context as a named image. If
 * an image is returned, an FOExternalGraphic carrying it is appended to the current text
 * destination. readSVGIntoString rebuilds the markup from a separate SVGIterator positioned at the
 * current element's offset, escaping text and attribute values through escapeAmpersands.
 * Afterwards the live iterator skips the rest of the element, because its content has already been
 * consumed.
 */
using System;
using System.Text;
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:instream-foreign-object.
/// </summary>
internal class InstreamForeignObjectTag : Tag
{
    /// <summary>
    /// Shared across all instances; each embedded object takes the next value, giving names such as
    /// inline-svg-0, inline-svg-1 and so on.
    /// </summary>
    private static long _uniqueFileNameCounter = 0;

    private string readSVGIntoString(FIntermediateFormat iform, long offset)
    {
        SVGIterator itr = new SVGIterator(iform, offset, iform.getTempFileFullPath());
        StringBuilder result = new StringBuilder();
        int svgCount = 0;
        string? elementName = null;
        string? prefix = null;
        string? value = null;
        // Rebuilds the markup one node at a time until the iterator runs out or is marked finished
        // when the outermost svg closes.
        while (itr.read())
        {
            switch (itr.getType())
            {
                case ENodeType.start_element:
                    // The wrapper element itself is not written; everything inside it is.
                    if (!"instream-foreign-object".Equals(itr.getName()))
                    {
                        elementName = itr.getName();
                        ExtendedMap<string,string>? attributes = itr.getAttributes();
                        result.Append("<");
                        prefix = itr.getPrefix();
                        if (!StringHelper.empty(prefix))
                        {
                            result.Append(prefix).Append(":");
                        }
                        result.Append(elementName);
                        if ("svg".Equals(elementName))
                        {
                            svgCount++;
                        }
                        // A prefixed svg element needs its own xmlns declaration for the prefix to
                        // resolve in the standalone string. When the element does not already
                        // declare it, the URI is looked up through the intermediate format and
                        // added.
                        if("svg".Equals(elementName) && !StringHelper.empty(prefix))
                        {
                            string key = "xmlns:" + prefix;
                            if (attributes == null || !attributes.ContainsKey(key))
                            {
                                string? uri = iform.getURIForNamespacePrefix(prefix);
                                if (uri != null)
                                {
                                    // Without an attribute map the declaration is written directly.
                                    if (attributes == null)
                                    {
                                        result.Append(" ").Append(key).Append("=").Append("\"").Append(escapeAmpersands(uri)).Append("\"");
                                    }
                                    else
                                    {
                                        // With an attribute map, the declaration joins the map and
                                        // is written with the other attributes below.
                                        attributes[key] = uri;
                                    }
                                }
                            }
                        }
                        // Null or empty attributes give a bare tag such as <svg>.
                        if (attributes == null || attributes.empty())
                        {
                            result.Append(">");
                        }
                        else
                        {
                            foreach (var entry in attributes)
                            {
                                // Attribute values are escaped so quotes and ampersands stay valid XML.
                                result.Append(" ").Append(entry.Key).Append("=").Append("\"").Append(escapeAmpersands(entry.Value)).Append("\"");
                            }

                            result.Append(">");
                        }
                    }
                    break;
                case ENodeType.characters:
                    value = itr.getCharacters();
                    // Text is escaped so that a literal & or < in the content stays well formed;
                    // for example, a<b becomes a&lt;b.
                    value = escapeAmpersands(value);
                    result.Append(value);
                    break;
                case ENodeType.end_element:
                    var namespaceUri = itr.getNamespaceURI();
                    prefix = itr.getPrefix();

                    result.Append("</");
                    if (!StringHelper.empty(prefix))
                    {
                        result.Append(prefix).Append(":");
                    }
                    result.Append(itr.getName()).Append(">");
                    // The count also covers nested svg elements: for an svg inside an svg it goes
                    // 1, 2, 1, 0, and only the outer close stops the read.
                    if ("svg".Equals(itr.getName()))
                    {
                        // For one svg: count goes 0 to 1 at start and back to 0 at end, which
                        // finishes the read.
                        svgCount--;
                        if (svgCount == 0)
                        {
                            itr.setFinished(true);
                        }
                    }
                    break;
            }
        }
        return result.ToString();
    }

    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOExternalGraphic fo = new FOExternalGraphic(rc);
        fo.SetProperties_ZOrder_Parent(attrs, context, true);
        if (context.getContainingBlock() == null)
        {
            Logger.getLogger().warning("found an instream-foreign-object not inside a block");
        }

        // -1 when dpi is absent; a value that cannot be read as an integer also leaves -1.
        int dpi = -1;

        if (fo.GetHasPropertyNotInherited(Ids.DPI))
        {
            try
            {
                dpi = fo.get(Ids.DPI).getInteger(fo);
            }
            catch (Exception) { }
        }
        FIntermediateFormat iform = rc.getIntermediateFormat();
        // The current element's offset lets a separate SVGIterator re-read the same markup from
        // the temp file.
        long offsetHere = context.current_itr.getOffsetOfCurrentElement();
        string xml = readSVGIntoString(iform, offsetHere);
        string name = "inline-svg-" + _uniqueFileNameCounter++;
        // If no image comes back, nothing is appended and the element produces no output, although
        // its content is still skipped below.
        LogicalImage? li = rc.getImage(fo, name, xml, dpi);
        if (li != null)
        {
            fo.setImage(li);
            li.setLogicalName(name);
            li.setFileName(name);
            appendInlineToCurrentTextDestination(context, fo);
        }

        // Moves the live iterator past the element's content, which has already been read through
        // the SVGIterator.
        context.current_itr.skipRestOfCurrentElement();
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        // Pops only when the top of the context stack is an FOExternalGraphic; otherwise the stack
        // is left unchanged.
        if(context.peek() is FOExternalGraphic)
        {
            context.pop();
        }
    }

    private string escapeAmpersands(string xml)
    {
        // Returns the input unchanged when StringHelper.empty reports it as empty.
        if (StringHelper.empty(xml))
        {
            return xml;
        }

        // Escapes four characters: &, <, > and the double quote. For example, x="a&b" becomes
        // x=&quot;a&amp;b&quot;.
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < xml.Length; i++)
        {
            char c = xml[i];
            if (c == '&')
            {
                result.Append("&amp;");
            }
            else if (c == '<')
            {
                result.Append("&lt;");
            }
            else if (c == '>')
            {
                result.Append("&gt;");
            }
            else if (c == '"')
            {
                result.Append("&quot;");
            }
            else
            {
                result.Append(c);
            }
        }
        return result.ToString();
    }
}
