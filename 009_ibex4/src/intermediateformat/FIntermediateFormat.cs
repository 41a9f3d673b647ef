/*
 * Turns a stream of XmlReader nodes into a compact, marker-tagged binary record stream, plus an
 * in-memory tree of headers that point into that stream. addXMLNode is the entry point. It keeps
 * the default and current namespace URIs on two stacks. It writes each element as a record in
 * which formatting-object names and properties become small integer ids from static tables. It
 * also writes end markers and any text that is allowed. As elements are written, registered header
 * processors turn recognised header elements into IntermediateFormatHeader objects that hold the
 * byte offset where that element's record starts, nested by means of a header stack.
 * InitialiseTempFileOrMemoryStream must run before the first node and finialise after the last
 * one; the get...Iterator methods and the header lookups then read content back from those
 * offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.io;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.xml;

namespace ibex4.intermediateformat;

/**
 * <p>
 * Builds the intermediate format from the parsed XML and gives access to
 * its headers and content for the renderer.
 * </p>
 */
class FIntermediateFormat
{
    /// <summary>
    /// Seeds both namespace stacks with a null entry so Peek has something to return for the
    /// document element; an unprefixed root without xmlns therefore resolves to a null URI. Header
    /// processors are registered in a fixed order, and assignHeaderType later relies on that order.
    /// Each processor is also indexed by its own name, which is how updateHeadersPush and
    /// updateHeadersPop tell header elements from other elements.
    /// </summary>
    public FIntermediateFormat()
    {
        //Start namespace stuff
        _namespace_default_stack.Push(NS_UNDEFINED);
        _namespace_current_stack.Push(NS_UNDEFINED);
        //End namespace stuff

            
        //Start header processors

        _header_processors
                .push_back(new HeaderProcessor_Root())
                .push_back(new HeaderProcessor_Declarations())
                .push_back(new HeaderProcessor_PageSequenceWrapper())
                .push_back(new HeaderProcessor_PageSequence())
                .push_back(new HeaderProcessor_StaticContent())
                .push_back(new HeaderProcessor_Flow())
                .push_back(new HeaderProcessor_BookmarkTree())
                .push_back(new HeaderProcessor_PDFX())
                .push_back(new HeaderProcessor_PDFA())
                .push_back(new HeaderProcessor_PDFUA())
                .push_back(new HeaderProcessor_Rolemap())
                .push_back(new HeaderProcessor_Properties())
                .push_back(new HeaderProcessor_Attachments())
                .push_back(new HeaderProcessor_Security())
                .push_back(new HeaderProcessor_ViewerPreferences())
                .push_back(new HeaderProcessor_Script())
                .push_back(new HeaderProcessor_LayoutMasterSet())
                .push_back(new HeaderProcessor_FolioPrefix())
                .push_back(new HeaderProcessor_FolioSuffix());

        _header_element_processors_by_name.Clear();
        // Keyed by getName, so updateHeadersPush finds a processor only when an element's local
        // name equals that name exactly.
        foreach (HeaderProcessor v in _header_processors)
        {
            _header_element_processors_by_name.setObject(v.getName(), v);
        }
        //End header processors

        _text_elements.Add("block", "block");
        _text_elements.Add("bookmark-title", "bookmark-title");
        _text_elements.Add("marker", "marker");
        _text_elements.Add("wrapper", "wrapper");
        _text_elements.Add("inline", "inline");
        _text_elements.Add("bidi-override", "bidi-override");
        _text_elements.Add("basic-link", "basic-link");
        _text_elements.Add("leader", "leader");
        _text_elements.Add("title", "title");
        _text_elements.Add("index-page-number-prefix", "index-page-number-prefix");
        _text_elements.Add("index-page-number-suffix", "index-page-number-suffix");
        _text_elements.Add("index-page-citation-list-separator", "index-page-citation-list-separator");
        _text_elements.Add("index-page-citation-range-separator", "index-page-citation-range-separator");
        _text_elements.Add("folio-prefix", "folio-prefix");
        _text_elements.Add("folio-suffix", "folio-suffix");

    }

    /// <summary>
    /// Inverse of the static name-to-id table: returns the local element name, without prefix, for
    /// an id written after an ELEMENT_NAME marker. Element ids and property ids come from one
    /// shared counter, so an id that belongs to a property is not in this table.
    /// </summary>
    public static string getElementName(int id)
    {
        return _element_id_to_name_map[id];
    }

    /// <summary>
    /// Returns the property name for an id written after an ATTRIBUTE_NAME marker, including
    /// compound names such as a keep with .within-page appended or a space with .minimum appended.
    /// </summary>
    public static string getAttributeName(int id)
    {
        return _property_id_to_name_map[id];
    }

    /**
	 * sends in the information describing the element to the renderer.
	 */
    private void AddElementToIntermediateFormat(FRenderingContext rc, string namespace_uri, string prefix, string name, ExtendedMap<string,string> attributes, int lineNumber, int linePosition)
    {
        // Writes one element record in this order: marker, line, position, namespace index,
        // prefix, name, then each attribute as marker, name and value, closed by BEGIN_ELEMENT.
        // Block elements are counted only while a progress callback is set, so without one the
        // count stays zero.
        if (rc.getProgressCallback() != null)
        {
            if ("block" == name || "block".Equals(name))
            {
                _block_elements_in_page_sequences_count++;
            }
        }

        // Pushed before anything else so that characters and WriteEndOfElementToInterFormat can
        // see the innermost open element. updateHeadersPush runs next, before any byte of this
        // element is written, so a header created for it records the offset where this element's
        // record begins.
        _element_name_stack.Push(name);

        //------------------------
        // update the headers
        //------------------------
        updateHeadersPush(rc, namespace_uri, name, attributes, lineNumber);
        //------------------------
        // record page-sequence id's
        //------------------------
        if (attributes != null && attributes.ContainsKey("id"))
        {
            // Only the first element carrying a given id is recorded. Its value is the counter of
            // the most recently opened page-sequence header. That counter stays set after the page
            // sequence ends and is 0 if no page sequence has been opened yet.
            string id = attributes.get("id");
            if (!_idToContainingPageSequenceMap.ContainsKey(id))
            {
                _idToContainingPageSequenceMap[id] = _last_page_sequence_header_id;
            }
        }
        //---------------------------------------
        // write the element
        // either a string or an int element name
        //---------------------------------------
        bool is_in_fo_namespace = false;
        // An element gets a numeric name only when its URI is the FO namespace and its local name
        // is in the static table. FO elements with unknown names, Ibex elements and foreign
        // elements are all written with the name as a string.
        if (getIsFONamespace(namespace_uri))
        {
            if (_element_name_to_id_map.ContainsKey(name))
            {
                is_in_fo_namespace = true;
            }
        }

        if (!is_in_fo_namespace)
        {
            IntermediateFormatWriter.writeMarker(ELEMENT_NAME_STRING);
        }
        else
        {
            IntermediateFormatWriter.writeMarker(ELEMENT_NAME);
        }

        //---------------------------------------
        // called of each and every element
        //---------------------------------------
        IntermediateFormatWriter.writeInt(lineNumber);
        // Line and position follow the marker for both name forms, so every element record starts
        // with the same fixed shape.
        IntermediateFormatWriter.writeInt(linePosition);

        //--------
        // NB: 255 ensures first 254 namespace uri's remain verbatim identical
        // to there indices since the id map stores indices in a char. there
        // are only a couple of namespace uri's described in a template file,
        // never 254
        //--------
        int namespace_uri_index = 0;
        // URIs are numbered in order of first appearance. For example, if FO is seen first and an
        // Ibex URI second, they get 0 and 1, and a later FO element reuses 0. getNamespaceURI maps
        // an index back to its URI; 255 is reserved for a null URI, such as an unprefixed element
        // with no default namespace.
        if (null == namespace_uri)
        {
            namespace_uri_index = 255;
        }
        else if (_uri_to_index_map.ContainsKey(namespace_uri))
        {
            namespace_uri_index = _uri_to_index_map.get(namespace_uri);
        }
        else
        {
            // The next index is the current map size, and the list receives the URI at that same
            // position, so a list index always equals the map value.
            namespace_uri_index = _uri_to_index_map.size();
            _uri_to_index_map.Add(namespace_uri, namespace_uri_index);
            _index_to_uri_list.push_back(namespace_uri);
        }

        IntermediateFormatWriter.writeInt(namespace_uri_index);

        // eg. "fo"
        IntermediateFormatWriter.writeString(prefix);

        if (!is_in_fo_namespace)
        {
            IntermediateFormatWriter.writeString(name);
        }
        else
        {
            // eg. "root"
            int name_id = _element_name_to_id_map.get(name);
            // The id comes from the same table lookup that set is_in_fo_namespace, so it is
            // present here.
            IntermediateFormatWriter.writeInt(name_id);
        }

        if (attributes != null)
        {
            // Attributes are written in the map's enumeration order, and xmlns declarations are
            // included because getAttributes copies every attribute. A name found in the property
            // table is written as an id; any other name is written as a string. The value is
            // written as a string in both cases.
            foreach(KeyValuePair<string, string> kv in attributes)
            {
                if (_property_name_to_id_map.ContainsKey(kv.Key))
                {
                    int id = _property_name_to_id_map.get(kv.Key);
                    IntermediateFormatWriter.writeMarker(ATTRIBUTE_NAME);
                    IntermediateFormatWriter.writeInt(id);
                }
                else
                {
                    IntermediateFormatWriter.writeMarker(ATTRIBUTE_NAME_STRING);
                    IntermediateFormatWriter.writeString(kv.Key);
                }

                IntermediateFormatWriter.writeString(kv.Value);
            }
        }
        // BEGIN_ELEMENT closes the attribute list; the element's content records and its
        // END_ELEMENT marker follow it.
        IntermediateFormatWriter.writeMarker(BEGIN_ELEMENT);
    }

    /// <summary>
    /// True when the top of the current namespace stack, the innermost open element's URI, is the
    /// Ibex namespace; false on an empty stack or a null URI.
    /// </summary>
    private bool getPrevailingNamespaceIsIbex()
    {
        if (_namespace_current_stack.size() == 0)
        {
            return false;
        }
        string ns = _namespace_current_stack.Peek();

        if (Namespaces.IBEX == ns || Namespaces.IBEX.Equals(ns))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same test as getPrevailingNamespaceIsIbex, made against the FO namespace.
    /// </summary>
    private bool getPrevailingNamespaceIsFO()
    {
        if (_namespace_current_stack.size() == 0)
        {
            return false;
        }
        string ns = _namespace_current_stack.Peek();

        if (Namespaces.FO == ns || Namespaces.FO.Equals(ns))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes the innermost element: pops its header if it opened one, pops the element name, then
    /// writes END_ELEMENT. addXMLNode calls this before popping the namespace stacks, so the
    /// namespace test here still sees the closing element's own URI. That is the same URI
    /// updateHeadersPush tested when the header was pushed; reversing the order would unbalance the
    /// header stack.
    /// </summary>
    private void WriteEndOfElementToInterFormat(FRenderingContext rc, int line_number, string diag)
    {
        if (getPrevailingNamespaceIsFO() || getPrevailingNamespaceIsIbex())
        {
            if (_element_name_stack.Count > 0)
            {
                string name = (string)_element_name_stack.Peek();
                updateHeadersPop(rc, name);
            }
        }
        // An element must be open here; System.Collections.Stack.Pop throws
        // InvalidOperationException when the stack is empty.
        _element_name_stack.Pop();
        IntermediateFormatWriter.writeMarker(END_ELEMENT);
    }

    /**
     * sends in the characters.
     * 
     * Characters inside elements which support text are written to the
     * intermediate format. Characters inside other formatting object elements
     * are not written; if they are not whitespace they are logged.
     * Characters inside elements which are not formatting objects are
     * always written.
     */
    public void characters(FRenderingContext rc, string text, int line_number, bool is_in_fo_namespace)
    {
        if (StringHelper.empty (text))
        {
            return;
        }

        //-----------------------------------
        // cope with texts in incorrect places
        // eg. "hello" in "<fo:root>hello</fo:root>"
        // we intentionally verify that the bad character data is only
        // whitespace
        //-----------------------------------
        if (_element_name_stack.Count > 0)
        {
            // Only the innermost element matters, and it is looked up by local name alone. Text
            // that arrives while no element is open is dropped, because none of this block runs.
            string element = (string)_element_name_stack.Peek();

            if (_element_name_to_id_map.ContainsKey(element))
            {
                // Text elements receive the text exactly as given, whitespace included.
                if (_text_elements.ContainsKey(element))
                {
                    writeEscapedText(rc, text);
                    return;
                }

                // A quick scan for any character other than space, newline, carriage return or
                // tab. The loop stops at the first hit, so ac_num ends as 0 or 1. For a newline
                // followed by two spaces it stays 0, and the text is dropped without a log line.
                int ac_num = 0;
                for (int i=0; i<text.Length; i++)
                {
                    char ch = text[i];
                    if (ch != ' ' && ch != '\n' && ch != '\r' && ch != '\t')
                    {
                        ac_num++;
                        break;
                    }
                }

                //-----------------------------------
                // found actual characters which can't be displayed
                //-----------------------------------
                if (ac_num > 0)
                {
                    // Even when real characters are found, only FO-namespace content is logged.
                    // The second scan uses char.IsWhiteSpace, which also counts characters such as
                    // a no-break space as whitespace, so text made only of those is dropped
                    // silently. In every path through this branch the text itself is not written.
                    if (is_in_fo_namespace)
                    {
                        //-------------------------
                        // LOGGED SCAN -----------------
                        //-------------------------
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();

                        bool white=true;
                        for (int i=0; i<text.Length; i++)
                        {
                            if (!char.IsWhiteSpace(text[i]))
                            {
                                white = false;
                                break;
                            }
                        }

                        if (!white)
                        {
                            sb.Append ("found text [" + text + "] inside element " + element + " at line " + line_number + " which does not support text");
                            Logger.getLogger().info (sb);
                        }
                    }
                }
            }
            else
            {
                // Text in elements whose local name is not in the table is kept whole, whitespace
                // included, as a TEXT or ESCAPED_CHARACTERS record.
                writeEscapedText(rc, text);
            }
        }
        
        
    }

    /// <summary>
    /// Writes a text record whose marker says whether the string contains an XML-special character:
    /// "a &lt; b" gets ESCAPED_CHARACTERS and "hello" gets TEXT. The same string is passed to
    /// writeString under either marker. Each written text is also passed to the rendering context's
    /// bidi check.
    /// </summary>
    private void writeEscapedText(FRenderingContext rc, string text)
    {
        if (text == null || text.Length == 0)
        {
            return;
        }

        bool found_marker = false;

        char[] specialChars = new char[] { '>', '<', '&', '\'', '"' };
        int i = text.IndexOfAny(specialChars);

        found_marker = i > -1;

        if (found_marker)
        {
            IntermediateFormatWriter.writeMarker(ESCAPED_CHARACTERS);
        }
        else
        {
            IntermediateFormatWriter.writeMarker(TEXT);
        }

        IntermediateFormatWriter.writeString(text);

        rc.setBidiCharactersFoundFlag(text);
    }


    /// <summary>
    /// Ends the stream: writes the end marker, flushes the writer, then stores the memory stream's
    /// buffer as the storage location's data. MemoryStream.GetBuffer returns the whole internal
    /// array, which can be longer than the bytes actually written, so the end marker, and not the
    /// array length, shows where content stops. Call this after the last addXMLNode.
    /// </summary>
    public void finialise()
    {
        IntermediateFormatWriter.writeMarker(END_OF_INTERMEDIATE_FORMAT);

        //--------------------------------
        // MUST FLUSH to write residual data
        //--------------------------------
        IntermediateFormatWriter.flush();

        this.StorageLocation.Data = StorageLocation.MemoryX.GetBuffer();
    }

    /**
	 * If the end element is one of our header element names, then pop
	 * that header off of the stack
	 */
    private void updateHeadersPop(FRenderingContext rc, string name)
    {
        // Pops only for names that have a header processor. updateHeadersPush uses the same test
        // before it pushes, so each header element's start and end stay balanced on the header
        // stack.
        if ( _header_element_processors_by_name.ContainsKey(name) == true )
        {
            _header_stack.Pop();
        }
    }

    /// <summary>
    /// Exact, case-sensitive comparison with the FO namespace constant; a null URI gives false.
    /// </summary>
    public bool getIsFONamespace(string uri)
    {
        if (Namespaces.FO.Equals(uri))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Exact, case-sensitive comparison with the Ibex namespace constant; a null URI gives false.
    /// </summary>
    public bool getIsIbexNamespace(string uri)
    {
        if (Namespaces.IBEX.Equals(uri))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Searches m_headers only, in list order, and returns the first header of the required type or
    /// null. Subheaders nested under another header are never examined.
    /// </summary>
    private IntermediateFormatHeader getFirstHeader(EHeaderType requiredType)
    {
        foreach(IntermediateFormatHeader header in m_headers)
        {
            if (header.type == requiredType)
            {
                return header;
            }
        }
        return null;
    }

    /**
	 * @return an IFIterator implementation which will iterate over all the
	 *         layout-master-set content data in the intermediate format's
	 *         layout-master-child
	 * <child1> + <child2> + ... I = { I1, I2, 3 } R1 = <child1> R2 =
	 * <child2> R3 = <child3> S = { R1, R2, R3 }
	 */
    public IFIterator getLayoutMasterSetIterator()
    {
        // The layout master set and the root are required, so a missing header throws here, while
        // the optional sections below return null instead. Each iterator starts at the header's
        // byte_offset, which is the start of that element's own record.
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.layout_master_set);

        if (maybe_header != null)
        {
            return new LayoutMasterSetIterator(this, maybe_header.byte_offset, StorageLocation);
        }
        
        throw new Exception("could not locate fo:layout-master-set");
    }

    /**
	 * @return an IFIterator implementation which will iterate over all the
	 *         root content data in the intermediate format
	 */
    public IFIterator getRootIterator()
    {
        // Throws, like getLayoutMasterSetIterator, when m_headers holds no root header.
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.root);

        if (maybe_header != null)
        {
            return new RootIterator(this, maybe_header.byte_offset, StorageLocation);
        }
        
        throw new Exception("could not locate fo:root");
    }

    /**
	 * @return an IFIterator implementation which will iterate over all the
	 *         declarations in this intermediate format
	 */
    public IFIterator getDeclarationsIterator()
    {
        // Returns null when there is no declarations header; callers must check before iterating.
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.declarations);

        if (maybe_header != null)
        {
            return new DeclarationsIterator(this, maybe_header.byte_offset, StorageLocation);
        }
        return null;
    }

    /**
	 * @return an IFIterator implementation which will iterate over all the
	 *         script content in this intermediate format
	 */
    public IFIterator getJavascriptIterator()
    {
        // Script content; returns null when the document has no script header.
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.javascript);
        if (maybe_header != null)
        {
           return new JavascriptIterator(this, maybe_header.byte_offset, StorageLocation);
        }
        return null;
    }

    /**
	 * @return an IFIterator implementation which will iterate over all the
	 *         element properties in this intermediate format
	 */
    public IFIterator getPropertiesIterator()
    {
        // Properties are optional; a missing header gives null rather than an exception.
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.properties);

        if (maybe_header != null)
        {
            return new PropertiesIterator(this, maybe_header.byte_offset, StorageLocation);
        }
        return null;
    }

    /**
     * @return an IFIterator implementation which will iterate over all the
     *  security content in this intermediate format
     */
    public IFIterator getSecurityIterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.security);

        if (maybe_header != null)
        {
           return new SecurityIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }

    /**
     * @return an IFIterator implementation which will iterate over all the
     *  viewer preferences content in this intermediate format
     */
    public IFIterator getViewerPreferencesIterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.viewer_preferences);

        if (maybe_header != null)
        {
           return new ViewerPreferencesIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }

    public IFIterator getPDF_X_Iterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.PDF_X);

        if (maybe_header != null)
        {
           return new PDFXIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }

    public IFIterator getPDF_A_Iterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.PDF_A);

        if (maybe_header != null)
        {
           return new PDFAIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }
    public IFIterator getPDF_UA_Iterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.PDF_UA);

        if (maybe_header != null)
        {
           return new PDFUAIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }
    public IFIterator getRolemapIterator()
    {

        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.Rolemap);

        if (maybe_header != null)
        {
           return new RolemapIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }

    /**
	 * @return an IFIterator implementation which will iterate over all the 
	 * 		   bookmark-tree content data in the intermediate format
	 */
    public IFIterator getBookmarkTreeIterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.bookmark_tree);

        if (maybe_header != null)
        {
           return new BookmarkTreeIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }

    /**
	 * flattens the tree out
	 */
    public FPageSequenceOrPageSequenceWrapperIterator getPageSequenceIterator()
    {
        // Passes m_headers itself to the iterator, which does the flattening of page-sequence
        // wrappers.
        return new FPageSequenceOrPageSequenceWrapperIterator(m_headers);
    }

    /// <summary>
    /// Unlike the top-level lookups, this method and the three below take a header the caller
    /// already holds, such as one from getFlowHeaders. They start at its byte_offset without
    /// checking its type, and a null header throws NullReferenceException.
    /// </summary>
    public PageSequenceContentIterator getPageSequenceContentIterator(IntermediateFormatHeader header)
    {
        return new PageSequenceContentIterator(this, header.byte_offset, this.StorageLocation);
    }

    public FlowIterator getFlowIterator(IntermediateFormatHeader flowheader)
    {
        return new FlowIterator(this, flowheader.byte_offset, this.StorageLocation);
    }

    public MarkerIterator getMarkerIterator(IntermediateFormatHeader header)
    {
        return new MarkerIterator(this, header.byte_offset, this.StorageLocation);
    }

    public StaticContentIterator getStaticContentIterator(IntermediateFormatHeader header)
    {
        return new StaticContentIterator(this, header.byte_offset, this.StorageLocation);
    }

    /// <summary>
    /// Collects the flowName of each flow subheader, in subheader order. A null or empty
    /// page-sequence header gives an empty list, never null.
    /// </summary>
    public static ExtendedList<object> getFlowNames(IntermediateFormatHeader psheader)
    {
        ExtendedList<object> list = new ExtendedList<object>();

        if (IntermediateFormatHeader.empty(psheader))
        {
            return list;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == EHeaderType.flow)
            {
                list.push_back(subheader.flowName);
            }
        }
        return list;
    }

    /// <summary>
    /// Same filter as getFlowNames, but returns the header objects themselves, ready for
    /// getFlowIterator.
    /// </summary>
    public static ExtendedList<object> getFlowHeaders (IntermediateFormatHeader psheader)
    {
        ExtendedList<object> list = new ExtendedList<object>();

        if (psheader == null || psheader.empty())
        {
            return list;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == EHeaderType.flow)
            {
                list.push_back(subheader);
            }
        }
        return list;
    }

    /// <summary>
    /// Names of the static-content subheaders in subheader order; gives an empty list for a null or
    /// empty header.
    /// </summary>
    public static ExtendedList<object> getStaticContentNames (IntermediateFormatHeader psheader)
    {
        ExtendedList<object> list = new ExtendedList<object>();

        if (psheader == null || psheader.empty())
        {
            return list;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == EHeaderType.static_content)
            {
                list.push_back(subheader.flowName);
            }
        }
        return list;
    }

    /// <summary>
    /// Static-content header objects, ready for getStaticContentIterator; gives an empty list for a
    /// null or empty header.
    /// </summary>
    public static ExtendedList<object> getStaticContentHeaders (IntermediateFormatHeader psheader)
    {
        ExtendedList<object> list = new ExtendedList<object>();

        if (psheader == null || psheader.empty())
        {
            return list;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == EHeaderType.static_content)
            {
                list.push_back(subheader);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the first flow or static-content subheader whose flowName equals flowName. Flows and
    /// static content are searched together, so whichever comes first in subheader order wins. A
    /// null flowName argument matches nothing, because Equals(null) is false.
    /// </summary>
    public static IntermediateFormatHeader getChildFlowHeader (IntermediateFormatHeader psheader, string flowName)
    {
        if (psheader == null || psheader._subheaders == null)
        {
            return null;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == EHeaderType.static_content || subheader.type == EHeaderType.flow)
            {
                if (subheader.flowName != null && subheader.flowName.Equals(flowName))
                {
                    return subheader;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Shared by the folio lookups: returns the first subheader of the required type, or null when
    /// psheader is null or has no subheaders.
    /// </summary>
    private static IntermediateFormatHeader getChildSpecifiedHeader (IntermediateFormatHeader psheader, EHeaderType required)
    {
        if (psheader == null || ExtendedList<object>.empty(psheader._subheaders))
        {
            return null;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == required)
            {
                return subheader;
            }
        }
        return null;
    }

    /// <summary>
    /// First folio-prefix subheader of the page sequence, or null.
    /// </summary>
    public static IntermediateFormatHeader getChildFolioPrefixHeader (IntermediateFormatHeader psheader)
    {
        return getChildSpecifiedHeader (psheader, EHeaderType.folio_prefix);
    }

    /// <summary>
    /// First folio-suffix subheader of the page sequence, or null.
    /// </summary>
    public static IntermediateFormatHeader getChildFolioSuffixHeader (IntermediateFormatHeader psheader)
    {
        return getChildSpecifiedHeader (psheader, EHeaderType.folio_suffix);
    }

    /// <summary>
    /// The footnote separator is a static-content subheader picked out by its region name, not by
    /// its own header type.
    /// </summary>
    public static IntermediateFormatHeader getFootnoteSeparatorHeader(IntermediateFormatHeader psheader)
    {
        if (psheader == null || psheader._subheaders == null)
        {
            return null;
        }

        foreach(IntermediateFormatHeader subheader in psheader._subheaders)
        {
            if (subheader.type == EHeaderType.static_content)
            {
                if (RegionNames.XSL_FOOTNOTE_SEPARATOR.Equals(subheader.flowName))
                {
                    return subheader;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Expects a qualified name such as "fo:marker". The suffix test includes the colon, so an
    /// unprefixed "marker" returns false. A name with a matching suffix counts only when the
    /// rendering context treats its prefix as FO.
    /// </summary>
    private bool getIsElementWeCache(FRenderingContext rc, XMLContext context, string localname)
    {
        if (localname == null)
        {
            return false;
        }

        if (!localname.EndsWith(":static-content")
            && !localname.EndsWith(":marker")
            && !localname.EndsWith(":title"))
        {
            return false;
        }

        string prefix = XMLHelper.getPrefix(localname);
        if (rc.prefixIsFO(prefix))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Records each xmlns:prefix declaration in one table for the whole document. The first URI
    /// seen for a prefix is kept; a later declaration of the same prefix, even on another element,
    /// does not replace it, and entries are never removed when the declaring element ends. Plain
    /// xmlns declarations are not stored here, because addXMLNode keeps them on the default stack.
    /// </summary>
    private void discoverNewNamespaces(ExtendedMap<string, string> attrs)
    {
        if (attrs == null || attrs.empty())
        {
            return;
        }

        int initial_length = StringHelper.length("xmlns");

        foreach(KeyValuePair<string, string> kv in attrs)
        {
            string attr_name = kv.Key;
            if (attr_name.StartsWith("xmlns:"))
            {
                if (attr_name.Length > initial_length)
                {
                    //---------------------------
                    // NB: removePrefix returns the NCName (the stuff after the colon
                    // eg. from fo:page-sequence, this returns just "page-sequence"
                    //---------------------------
                    string ncname = XMLHelper.removePrefix(attr_name);
                    if (!_nsPrefixToURI.ContainsKey(ncname))
                    {
                        string uri = kv.Value;
                        _nsPrefixToURI.Add(ncname, uri);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the document-wide prefix table filled by discoverNewNamespaces; returns null for an
    /// unknown prefix.
    /// </summary>
    public string getURIForNamespacePrefix(string prefix)
    {
        if (_nsPrefixToURI != null)
        {
            if (_nsPrefixToURI.ContainsKey(prefix))
            {
                return _nsPrefixToURI[prefix];
            }
        }
        return null;
    }

    /**
	 * Returns the namespace for the specified prefix
	 * if no namespace can be found, it returns null
	 */
    private string findCurrentNamespaceURI(string prefix, ExtendedMap<string, string> attrs)
    {
        // Runs before addXMLNode pushes anything for the element, so the top of the default stack
        // is still the parent's default. Example: a block under root with xmlns="X" gets X from
        // the stack, while fo:block gets the URI first declared for prefix fo, or null if there is
        // none. attrs must be non-null, and getAttributes never returns null.
        string uri = null;

        if (prefix == null || prefix.Length == 0)
        {
            //----------------------------------
            // since this branch is entered when the element is not prefixed, first
            // check if the current node's tag has xmlns set AND use it...
            //----------------------------------
            if (attrs.ContainsKey ("xmlns"))
            {
                uri = attrs.get ("xmlns");
            }
            else
            {
                uri = _namespace_default_stack.Peek();
            }
            
        }
        else
        {
            //------------------------
            // since this branch is entered the element IS prefixed, first
            // check if the prefix is "xmlns", then handle the situation in
            // accordance with the parsing rules and documentation...
            //------------------------
            if (!"xmlns".Equals (prefix) && _nsPrefixToURI.ContainsKey(prefix))
            {
                uri = _nsPrefixToURI.getString(prefix);
            }
        }
        return uri;
    }

    /// <summary>
    /// One map is reused by every getAttributes call. Each call clears it, so a returned map is
    /// valid only until the next element is read; addXMLNode finishes with it before then.
    /// </summary>
    private ExtendedMap<string, string> _tmpHashTable = new ExtendedMap<string,string>();
    /// <summary>
    /// Copies every attribute, including xmlns declarations, keyed by qualified name such as
    /// "xmlns:fo". MoveToNextAttribute leaves the reader positioned on an attribute, so element
    /// values such as IsEmptyElement must be read first, as addXMLNode does.
    /// </summary>
    public ExtendedMap<string,string> getAttributes (XmlReader reader)
    {
        _tmpHashTable.Clear();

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
    /// Walks a wrapper depth-first in subheader order, collecting page-sequence headers and
    /// descending into nested wrappers. A page sequence inside a nested wrapper therefore lands
    /// between its siblings in document order. Other subheader types are skipped.
    /// </summary>
    private void recursivelyGetSubHeaders(ExtendedList<object> destination,IntermediateFormatHeader header)
    {
        if (header == null || header.type != EHeaderType.page_sequence_wrapper || header.empty())
        {
            return;
        }
        foreach(IntermediateFormatHeader subheader in header._subheaders)
        {
            if (subheader.type == EHeaderType.page_sequence)
            {
                destination.push_back(subheader);
            }
            else if (subheader.type == EHeaderType.page_sequence_wrapper)
            {
                recursivelyGetSubHeaders(destination, subheader);
            }
        }
    }

    /// <summary>
    /// Builds, on first use, a flat document-order list of page-sequence headers from the top level
    /// and from inside wrappers. The list is cached and reused while it is non-empty, so it
    /// reflects the headers present when it was built. The method returns the initialPageNumber of
    /// the page sequence after target. With [A, B, C], target B gives C's value; target C, or a
    /// header not in the list, gives "auto".
    /// </summary>
    public string getNextPageSequenceInitialPageNumber(IntermediateFormatHeader target)
    {
        if (this.m_headers == null)
        {
            return "auto";
        }

        if (_psheadersFlattened == null || _psheadersFlattened.empty())
        {
            _psheadersFlattened = new ExtendedList<object>();

            foreach(IntermediateFormatHeader header in m_headers)
            {
                if (header.type == EHeaderType.page_sequence)
                {
                    _psheadersFlattened.push_back(header);
                }
                else if (header.type == EHeaderType.page_sequence_wrapper && !header.empty())
                {
                    recursivelyGetSubHeaders(_psheadersFlattened, header);
                }
            }
        }

        // pick_next is set when target is reached, and the next page-sequence entry after it is
        // the answer.
        bool pick_next = false;
        foreach(IntermediateFormatHeader header in _psheadersFlattened)
        {
            if (header == target)
            {
                pick_next = true;
            }
            else if (pick_next && header.type == EHeaderType.page_sequence)
            {
                return header.initialPageNumber;
            }
        }
        return "auto";
    }

    /// <summary>
    /// Turns an FO or Ibex element into a header when a processor is registered for its local name.
    /// Elements in other namespaces return at once and never reach the uniqueness check.
    /// </summary>
    private void updateHeadersPush(FRenderingContext rc, string uri, string name, ExtendedMap<string, string> attributes, int lineNumber)
    {
        if (!getIsFONamespace(uri) && !getIsIbexNamespace(uri))
        {
            return;
        }

        // A name listed as unique may open only once per instance; its second occurrence throws
        // IbexException before any header is made.
        if (_unique_element_names.ContainsKey(name))
        {
            if (_uniqueElementsFound.ContainsKey(name))
            {
                throw new IbexException ("The element \"" + name + "\" appears more than once");
            }
            _uniqueElementsFound.setString(name, name);
        }

        HeaderProcessor headerProcessor = (HeaderProcessor)_header_element_processors_by_name.getObject(name);
        if (headerProcessor == null)
        {
            return;
        }

        IntermediateFormatHeader header = new IntermediateFormatHeader();
        assignHeaderType(header, name, attributes);
        if (header.type == EHeaderType.page_sequence)
        {
            // Lets AddElementToIntermediateFormat tie ids found later to this page sequence
            // through its counter.
            _last_page_sequence_header_id = header.counter;
        }

        if (header.type == EHeaderType.flow || header.type == EHeaderType.static_content)
        {
            // Flow and static-content headers are also kept in one flat list, whatever their
            // nesting, for getAllFlowAndStaticContentHeaders.
            _all_flow_and_content_headers.push_back(header);
        }

        // The writer has not yet written this element's marker, so the offset points at the start
        // of the element's own record, which is where the iterators begin.
        header.byte_offset = IntermediateFormatWriter.getCurrentPosition();
        header.lineNumber = lineNumber;

        if (headerProcessor != null)
        {
            // The processor is given the open header stack and the top-level list in order to
            // place the new header.
            headerProcessor.updateHeaderStack(header, _header_stack, m_headers);
        }
        else
        {
            rc.diagnostic ("updateHeadersPush: applicableHeaderProcessor is null");
            m_headers.push_back(header);
        }

        // Pushed last, so headers of nested elements see this one as the stack top;
        // updateHeadersPop removes it when the element ends.
        _header_stack.Push(header);
    }

    /// <summary>
    /// Returns the internal list itself, not a copy.
    /// </summary>
    public ExtendedList<object> getAllFlowAndStaticContentHeaders()
    {
        return _all_flow_and_content_headers;
    }

    /**
	 * Assigns a header type to the header using the first header processor
	 * which accepts the element; the types are needed by the iterators in
	 * order to correctly reference the content
	 */
    private void assignHeaderType(IntermediateFormatHeader header, string name, ExtendedMap<string,string> attributes)
    {
        // Registration order in the constructor decides which processor is tried first, so moving
        // a processor there can change which type an element gets. A name that no processor
        // accepts ends the parse with IbexException.
        foreach (object v in _header_processors)
        {
            HeaderProcessor hp = (HeaderProcessor)v;
            if (hp.assignHeaderType(header, name, attributes))
            {
                return;
            }
        }
        throw new IbexException("unable to assign header type for \"" + name + "\"");
    }

    /// <summary>
    /// Returns the storage location set by InitialiseTempFileOrMemoryStream; null until that has
    /// run.
    /// </summary>
    public FStorageLocation getTempFileFullPath()
    {
        return this.StorageLocation;
    }

    /// <summary>
    /// Sets the storage location and creates the memory stream and the writer
    /// for the intermediate format
    /// </summary>
    /// <param name="rc"></param>
    /// <param name="InStorageLocation"></param>
    public void InitialiseTempFileOrMemoryStream(FRenderingContext rc, FStorageLocation InStorageLocation)
    {
        // Must run before the first addXMLNode, because every write goes through
        // IntermediateFormatWriter, which is null until it is set here. Each call attaches a fresh
        // MemoryStream to the storage location, and finialise later takes that stream's buffer.
        this.StorageLocation = InStorageLocation;
        StorageLocation.MemoryX = new MemoryStream();
        IntermediateFormatWriter = new FIntermediateFormatWriter(InStorageLocation);
    }

    /// <summary>
    /// Maps each first-seen id to the counter of its page-sequence header; the map is returned
    /// directly, not copied.
    /// </summary>
    public ExtendedMap<string, long> getIdToPageSequenceHeaderNumberMap()
    {
        return _idToContainingPageSequenceMap;
    }

    /// <summary>
    /// Uses the same lazy flattening and caching as getNextPageSequenceInitialPageNumber, then
    /// searches linearly by counter; returns null when no page sequence carries that counter.
    /// </summary>
    private IntermediateFormatHeader getHeaderForCounter(long counter)
    {
        if (this.m_headers == null)
        {
            return null;
        }

        if (_psheadersFlattened == null || _psheadersFlattened.empty())
        {
            _psheadersFlattened = new ExtendedList<object>();

            foreach(IntermediateFormatHeader header in m_headers)
            {
                if (header.type == EHeaderType.page_sequence)
                {
                    _psheadersFlattened.push_back(header);
                }
                else if (header.type == EHeaderType.page_sequence_wrapper && !header.empty())
                {
                    recursivelyGetSubHeaders(_psheadersFlattened, header);
                }
            }
        }

        foreach(IntermediateFormatHeader header in _psheadersFlattened)
        {
            if (header.counter == counter)
            {
                return header;
            }
        }
        return null;
    }

    /// <summary>
    /// A two-step lookup: ref_id to counter through the map filled by
    /// AddElementToIntermediateFormat, then counter to header. Returns null if either step fails.
    /// </summary>
    public IntermediateFormatHeader getPageSequenceHeaderForRefId(string ref_id)
    {
        if (!_idToContainingPageSequenceMap.ContainsKey(ref_id))
        {
            return null;
        }

        long counter = _idToContainingPageSequenceMap[ref_id];
        return getHeaderForCounter(counter);
    }

    /// <summary>
    /// Matches byte_offset against m_headers only, so a page sequence nested inside a wrapper is
    /// not found here; a top-level header of any type can match.
    /// </summary>
    public IntermediateFormatHeader getPageSeqHeaderWithOffset(long byte_offset)
    {
        foreach(IntermediateFormatHeader ptr in m_headers)
        {
            if (ptr.byte_offset == byte_offset)
            {
                return ptr;
            }
        }
        return null;
    }

    /// <summary>
    /// Handles one XmlReader node. For an element, the name, prefix and empty flag are read before
    /// getAttributes moves the reader onto attributes. The URI is resolved against the parent's
    /// default before this element's own stack entries are pushed. Each element pushes exactly one
    /// entry on each namespace stack, and its end, or the empty-element branch, pops them.
    /// </summary>
    public void addXMLNode(FRenderingContext rc, XmlReader reader, int line_number, int line_position)
    {
        XmlNodeType nt = reader.NodeType;

		switch (nt)
		{
			case XmlNodeType.Element:
			{
				string element_name          = reader.LocalName;
				string prefix                = reader.Prefix;

                bool is_empty = reader.IsEmptyElement;

                ExtendedMap<string, string> attributes = getAttributes (reader);
                discoverNewNamespaces(attributes);

                //-----------------------------
                // get the namespace from my own data structure...
                //-----------------------------
                string uri                   = findCurrentNamespaceURI (prefix, attributes);

                bool pushed = false;
                // The element's own xmlns becomes the default for it and its descendants.
                if (!ExtendedMap<string, string>.empty(attributes))
                {
                    if (attributes.ContainsKey ("xmlns"))
                    {
                        string _namespace_default_value = attributes["xmlns"];
                        _namespace_default_stack.Push(_namespace_default_value);
                        pushed = true;
                    }
                }

                // Without an own xmlns, the parent's default is pushed again, which keeps one
                // entry per open element so the pop at the end stays balanced.
                if (!pushed && _namespace_default_stack.size() > 0)
                {
                    _namespace_default_stack.Push(_namespace_default_stack.Peek());
                }

                // Holds this element's resolved URI, which the text case below and
                // WriteEndOfElementToInterFormat read.
                _namespace_current_stack.Push(uri);

                // record the element...
                AddElementToIntermediateFormat(rc, uri, prefix, element_name, attributes, line_number, line_position);

                // XmlReader produces no EndElement node for a self-closing element, so its end
                // record is written here and both stacks are popped at once.
                if (is_empty)
                {
					WriteEndOfElementToInterFormat(rc, line_number, "empty element");
                    _namespace_default_stack.Pop();
                    _namespace_current_stack.Pop();
                }
				break;
			}
			case XmlNodeType.EndElement:
			{
				// The END_ELEMENT record is written before the namespace stacks are popped; see
				// WriteEndOfElementToInterFormat for why that order matters.
				WriteEndOfElementToInterFormat(rc, line_number, "XmlNodeType.EndElement");
                _namespace_default_stack.Pop();
                _namespace_current_stack.Pop();
				break;
			}
			case XmlNodeType.CDATA: 
			case XmlNodeType.SignificantWhitespace:
			case XmlNodeType.Whitespace:
			case XmlNodeType.Text:
			{
                // Reflects the innermost element's URI; it only decides whether stray text is
                // logged.
                bool is_in_fo_namespace = _namespace_current_stack.size() > 0 && _namespace_current_stack.Peek() == Namespaces.FO;
				characters(rc, reader.Value, line_number, is_in_fo_namespace);
				break;
			}
			case XmlNodeType.EntityReference:
			{
				// Every entity reference except one named "document" is resolved, so its
				// replacement text arrives as later nodes; "document" is left unresolved and adds
				// nothing.
				if ("document" != reader.Name && "document".Equals(reader.Name) != true)
				{
					reader.ResolveEntity();
				}
				break;
			}
			case XmlNodeType.Notation:
			case XmlNodeType.DocumentType:
			case XmlNodeType.DocumentFragment:
			case XmlNodeType.Entity:
			case XmlNodeType.EndEntity:
			case XmlNodeType.Attribute:
			case XmlNodeType.XmlDeclaration:
			case XmlNodeType.ProcessingInstruction:
			case XmlNodeType.Comment:
			case XmlNodeType.Document:
			{
				// Declarations, comments, processing instructions and the other listed node types
				// produce no output.
				break;
			}
		}
	}

    /**
	 * result may be null
	 */
    public string getNamespaceURI(int namespace_index)
    {
        // Reverses the index written after each element marker; 255, or any index outside the
        // list, gives null.
        if (namespace_index == 255)
        {
            return null;
        }
        if (namespace_index >= 0 && namespace_index < _index_to_uri_list.size())
        {
            return (string)_index_to_uri_list.getAt(namespace_index);
        }
        return null;
    }

    /// <summary>
    /// Counts every element with local name block that was recorded while the rendering context had
    /// a progress callback.
    /// </summary>
    public int getCountOfBlockElementsInPageSequences()
    {
        return _block_elements_in_page_sequences_count;
    }

    /// <summary>
    /// Attachment content is read with the same PropertiesIterator class used for properties,
    /// starting at the attach header's offset.
    /// </summary>
    public IFIterator getAttachIterator()
    {
        IntermediateFormatHeader maybe_header = getFirstHeader(EHeaderType.attach);

        if (maybe_header != null)
        {
           return new PropertiesIterator(this, maybe_header.byte_offset, StorageLocation);
        }

        return null;
    }

    /// <summary>
    /// Returns the document-wide prefix table itself, not a copy.
    /// </summary>
    public ExtendedMap<string, string> getNamespacePrefixToURIMap()
    {
        return _nsPrefixToURI;
    }

    // markers written to the intermediate format
    private const int ELEMENT_NAME = 1;
    /// <summary>
    /// Each record begins with one of these markers. The _STRING variants carry a name as a string
    /// where the plain ones carry a numeric id from the static tables, and ESCAPED_CHARACTERS
    /// versus TEXT shows whether a text contains XML-special characters.
    /// </summary>
    private const int END_ELEMENT = 2;
    private const int TEXT = 3;
    private const int ATTRIBUTE_NAME = 4;
    private const int ELEMENT_NAME_STRING = 5;
    private const int ATTRIBUTE_NAME_STRING = 6;
    private const int BEGIN_ELEMENT = 7;
    private const int ESCAPED_CHARACTERS = 8;
    private const int END_OF_INTERMEDIATE_FORMAT = 41;

    /// <summary>
    /// Maps a namespace URI to the index written in element records; _index_to_uri_list holds the
    /// same URIs by index for getNamespaceURI.
    /// </summary>
    private ExtendedMap<string, int> _uri_to_index_map = new ExtendedMap<string, int>();
    private ExtendedList<object> _index_to_uri_list = new ExtendedList<object>();

    private int _block_elements_in_page_sequences_count;

    // this data structure associates xml 'id' values with a page-sequence
    // header object. We need to associate ID's so we can split paginate a
    // PageSequence by head/tail for forward references.
    private ExtendedMap<string, long> _idToContainingPageSequenceMap = new ExtendedMap<string, long>();
    /// <summary>
    /// Counter of the most recently opened page-sequence header; it is never reset when that page
    /// sequence ends, and it is 0 before the first one.
    /// </summary>
    private long _last_page_sequence_header_id;

    /// <summary>
    /// Flow and static-content headers in the order they were opened.
    /// </summary>
    private ExtendedList<object> _all_flow_and_content_headers = new ExtendedList<object>();

    /// <summary>
    /// Order matters, because assignHeaderType tries the processors in this order.
    /// </summary>
    private ExtendedList<object> _header_processors = new ExtendedList<object>();
    private ExtendedMap<object, object> _header_element_processors_by_name = new ExtendedMap<object, object>();

    /// <summary>
    /// Default namespace for each open element, taken from its xmlns or inherited from the parent,
    /// with the null seed at the bottom.
    /// </summary>
    private StringStack _namespace_default_stack = new StringStack();
    /// <summary>
    /// Resolved URI of each open element, innermost on top, with the null seed at the bottom.
    /// </summary>
    private StringStack _namespace_current_stack = new StringStack();

    /// <summary>
    /// Prefix to URI, filled by discoverNewNamespaces; the first declaration of a prefix wins.
    /// </summary>
    private ExtendedMap<string, string> _nsPrefixToURI = new ExtendedMap<string, string>();

    /// <summary>
    /// Open header elements, innermost on top, kept balanced by updateHeadersPush and
    /// updateHeadersPop.
    /// </summary>
    private System.Collections.Stack _header_stack = new System.Collections.Stack();

    private ExtendedMap<object, object> _bypassAddresses = new ExtendedMap<object, object>();
    
    /// <summary>
    /// Static and shared by all instances: names that may appear only once, filled once in the
    /// static constructor.
    /// </summary>
    private static ExtendedMap<object, object> _unique_element_names = new ExtendedMap<object,object>();

    /// <summary>
    /// Element ids and property ids are drawn from one counter, so any id is found in at most one
    /// of the two tables.
    /// </summary>
    private static ExtendedMap<string, int> _element_name_to_id_map = new ExtendedMap<string,int>();
    private static ExtendedMap<int, string> _element_id_to_name_map = new ExtendedMap<int,string>();

    /// <summary>
    /// Property name to id, covering plain props and the compound keep and space names.
    /// </summary>
    private static ExtendedMap<string, int> _property_name_to_id_map = new ExtendedMap<string,int>();
    private static ExtendedMap<int, string> _property_id_to_name_map = new ExtendedMap<int, string>();
    
    /// <summary>
    /// Local names of open elements, innermost on top.
    /// </summary>
    private System.Collections.Stack _element_name_stack = new System.Collections.Stack();


    //---------------------
    // page-sequence headers flattened out of the header tree, used to get
    // the correct page number
    //---------------------
    private ExtendedList<object> _psheadersFlattened;

    private ExtendedMap<object, object> _text_elements = new ExtendedMap<object, object>();

    private const int INPUT_BUFFER_SIZE = 1024 * 1024;

    /// <summary>
    /// Set by InitialiseTempFileOrMemoryStream; finialise stores the buffer in its Data, and every
    /// iterator is given this same object.
    /// </summary>
    private FStorageLocation StorageLocation;

    // for writing the intermediate
    private FIntermediateFormatWriter IntermediateFormatWriter = null;

    /** list of <code>FIntermediateFormatHeader</code> objects */
	private ExtendedList<object> m_headers = new ExtendedList<object>();

	// the unique elements which have been found so far
    private ExtendedMap<object, object> _uniqueElementsFound = new ExtendedMap<object, object>();

    /// <summary>
    /// Null seed placed at the bottom of both namespace stacks by the constructor.
    /// </summary>
    static private string NS_UNDEFINED = null;

    /// <summary>
    /// Builds the static tables once. A single counter starting at 1 numbers element names first,
    /// then props, keeps and spaces, so ids never collide across kinds. Example: with three element
    /// names, they get 1 to 3 and the first prop gets 4.
    /// </summary>
    static FIntermediateFormat()
    {
        // 1. element id's

        int initial_id = 1;

	    foreach (string v in IntermediateFormatConstants.uniqueElementNames)
	    {
            _unique_element_names.setString(v, v);
	    }

	    // an intern'd list of element names
	    foreach (string v in IntermediateFormatConstants.names)
	    {
		    string short_name = ibex4.utils.helpers.XMLHelper.removePrefix(v); // eg. fo:font
            _element_name_to_id_map[short_name] = initial_id;
            _element_id_to_name_map[initial_id] = short_name;

		    initial_id++;
	    }

	    foreach (string v in IntermediateFormatConstants.props)
	    {
            _property_name_to_id_map[v] = initial_id;
            _property_id_to_name_map[initial_id] = v;
		    initial_id++;
	    }

	    foreach (string v in IntermediateFormatConstants.keeps)
	    {
            // Each keep takes four consecutive ids: a keep given n puts .within-column at n+1,
            // .within-line at n+2 and .within-page at n+3.
            _property_name_to_id_map[v] = initial_id;
            _property_id_to_name_map[initial_id] = v;
		    initial_id++;

            _property_name_to_id_map.Add(v + ".within-column", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".within-column");
		    initial_id++;

            _property_name_to_id_map.Add(v + ".within-line", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".within-line");
		    initial_id++;

            _property_name_to_id_map.Add(v + ".within-page", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".within-page");
		    initial_id++;
	    }

	    foreach (string v in IntermediateFormatConstants.spaces)
	    {
            // Each space takes six consecutive ids: a space at n covers n, then .minimum,
            // .maximum, .optimum, .conditionality and .precedence at n+1 to n+5.
            _property_name_to_id_map.Add(v, initial_id);
            _property_id_to_name_map.Add(initial_id, v);
		    initial_id++;

            _property_name_to_id_map.Add(v + ".minimum", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".minimum");
		    initial_id++;

            _property_name_to_id_map.Add(v + ".maximum", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".maximum");
		    initial_id++;

            _property_name_to_id_map.Add(v + ".optimum", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".optimum");
		    initial_id++;

            _property_name_to_id_map.Add(v + ".conditionality", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".conditionality");
		    initial_id++;

            _property_name_to_id_map.Add(v + ".precedence", initial_id);
            _property_id_to_name_map.Add(initial_id, v + ".precedence");
		    initial_id++;
	    }

    }

}
