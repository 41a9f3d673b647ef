/*
 * Builds a node tree from streamed SVG parse events, then layers CSS from embedded style elements
 * onto it and answers id lookups. addElement turns each start tag into a node, attaches it to the
 * node on top of a stack of open elements and pushes it. endElement finalises and pops that node,
 * and characters sends text to the text or tspan node on top. The first SvgNode created becomes
 * the root that every later walk starts from. Style elements are kept in a separate list rather
 * than in the tree, so setupStyleSheets must parse them before applyStyles matches selectors
 * against each node.
 */
using System;
using System.Text;
using ibex4.intermediateformat;
using ibex4.renderer;
using ibex4.collections;
using ibex4.xml;
using ibex4.logging;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.svg.nodes;
using ibex4.svg.css;
using ibex4.utils.helpers;

namespace ibex4.svg
{
    class SvgTree
    {
        /// <summary>
        /// Stack of elements that are still open; its top is the parent of the next element and the
        /// only node that can receive character data.
        /// </summary>
        private SVGNodeStack _node_stack = new SVGNodeStack();
        /// <summary>
        /// Style nodes are gathered here and never attached to a parent, so the tree walks that
        /// start from the root do not visit them.
        /// </summary>
        private ExtendedList<object> _style_nodes = new ExtendedList<object>();
        /// <summary>
        /// Parsed CssStyleSheet objects, in the order their style elements appeared; applyCss walks
        /// every one of them for every node.
        /// </summary>
        private ExtendedList<object> _stylesheets = new ExtendedList<object>();
        /// <summary>
        /// Null until the first SvgNode is created; while it is null, applyStyles does nothing and
        /// every find method returns null.
        /// </summary>
        private SvgNode _root;

        public SvgNode getRoot()
        {
            return _root;
        }

        /// <summary>
        /// Every start tag yields exactly one node and one push, even for an element that is
        /// skipped, so the stack stays paired with the endElement calls.
        /// </summary>
        public void addElement(FRenderingContext rc, SvgInfo info, String current_namespace_uri, String prefix, String local_name,
                               ExtendedMap<string, string> attribs, int line_number, int line_position)
        {
            FSvgNode node = null;
            // Only elements in the SVG namespace are looked up by name; an element from any other
            // namespace goes straight to the NullNode case.
            if (Namespaces.SVG.Equals(current_namespace_uri))
            {
                node = makeNode(info, local_name, attribs);
                if (node == null)
                {
                    Logger.getLogger().info("line " + line_number + " encountered unsupported svg element \"" + local_name + "\"");
                }
            }
            if (node == null)
            {
                // Null node will mean the node is rendered as an empty node rather
                // than be missed out of the node tree.         
                node = new NullNode();
            }
            // Only the first SvgNode becomes root, so a nested svg element is an ordinary child.
            // Any NullNode created before it, such as a foreign wrapper element, lies outside the
            // subtree the root reaches.
            if (node is SvgNode && _root == null)
            {
                SvgNode root_candidate = (SvgNode)node;
                root_candidate.setIsRoot(true);
                _root = root_candidate;
            }
            bool is_style_element = node is StyleNode;
            bool current_node_exists = _node_stack.size() > 0;
            // A style element is not added to its parent, but it is still pushed below, so its end
            // tag pops it and any children it has attach to it rather than to the outer element.
            if (is_style_element)
            {
                _style_nodes.push_back(node);
            }
            else if (current_node_exists)
            {
                // Inherit opacity from g parent to child
                FSvgNode parent = _node_stack.peek();
                parent.addChild(node);
                // Only a direct g parent passes its opacity on, and only when the child has none
                // of its own; <g opacity="0.5"><rect/></g> gives the rect 0.5, while a rect with
                // opacity="1" keeps 1.
                if (parent is GNode && parent.getHas("opacity") && !node.getHas("opacity"))
                {
                    node.setAttribute("opacity", parent.getString("opacity"));
                }
            }
            _node_stack.push(node);
        }
        /// <summary>
        /// Finalises the top node while it is still on the stack, then pops it. An end with nothing
        /// open is ignored, so a stray end tag cannot pop an empty stack.
        /// </summary>
        public void endElement()
        {
            if (_node_stack.size() == 0)
            {
                return;
            }
            _node_stack.peek().finialise();
            _node_stack.pop();
        }

        /// <summary>
        /// True only for a one-character string that is a newline, tab, carriage return, space or
        /// no-break space (0xA0); a run such as two spaces returns false, and the callers treat it
        /// as ordinary text.
        /// </summary>
        private bool getIsWhitespace(String str)
        {
            if (str.Length != 1)
            {
                return false;
            }
            char c = str[0];
            if (c == '\n' || c == '\t' || c == '\r' || c == ' ' || c == (char)0xa0) 
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Text is kept only when a text or tspan node is on top of the stack; character data under
        /// any other element, including a NullNode nested inside a text element, is discarded.
        /// </summary>
        public void characters(FRenderingContext rc, String str, int line_number)
        {
            if (StringHelper.empty(str))
            {
                return;
            }
            if (_node_stack.size() == 0)
            {
                return;
            }
            FSvgNode current = _node_stack.peek();
            if (current is TextNode)
            {
                addTextToTextNode(rc, str, (TextNode)current);
            }
            if (current is TSpanNode)
            {
                addTextToTSpanNode(rc, str, (TSpanNode)current);
            }
        }
        /// <summary>
        /// Strips control codes into a second buffer whose used length is l, splits that buffer
        /// into chunks and appends each chunk to the text node. A lone space or tab becomes one
        /// space, a lone newline or carriage return is dropped, and a lone no-break space is kept
        /// as it is. If the split gives "Hello", "\n", "World", the node gets "HelloWorld".
        /// </summary>
        public void addTextToTextNode(FRenderingContext rc, String str, TextNode textnode)
        {
            if (StringHelper.empty(str))
            {
                return;
            }
            char[] chars = str.ToCharArray();
            char[] c = new char[chars.Length];
            // Only the first l characters of c are meaningful; zero means the input held nothing
            // but control codes, so nothing is appended.
            int l = ControlCodeUtils.removeControlCodes(chars, chars.Length, c);
            if (l < 1)
            {
                return;
            }
            StringBuilder s = new StringBuilder();
            ExtendedList<object> strings = new ExtendedList<object>();
            ControlCodeUtils.splitIntoStrings(rc, s, c, l, strings);
            if (Util.empty(strings))
            {
                return;
            }
            foreach (String chunk in strings)
            {
                if (getIsWhitespace(chunk))
                {
                    if (chunk[0] == ' ' || chunk[0] == '\t')
                    {
                        textnode.append(" ");
                    }
                    else if (chunk.Length != 1 || (chunk[0] != '\r' && chunk[0] != '\n'))
                    {
                        textnode.append(chunk);
                    }
                }
                else
                {
                    textnode.append(chunk);
                }
            }
        }

        /// <summary>
        /// Returns one past the index of the last non-whitespace chunk, capped at the last index.
        /// For ["a", " ", " "] it finds 0 and returns 1; for ["a", "b"] it finds 1 and the cap
        /// returns 1. When every chunk is whitespace the loop ends at -1 and it returns 0.
        /// </summary>
        private int findLastNonWhiteSpace(ExtendedList<object> strings)
        {
            int index = strings.size() - 1;
            for (; index >= 0; index--)
            {
                String str = (String)strings.getAt(index);
                if (!getIsWhitespace(str))
                {
                    break;
                }
            }
            return Math.Min(strings.size() - 1, index + 1);
        }
        /// <summary>
        /// Returns the index of the first non-whitespace chunk, or the list size when every chunk
        /// is whitespace; ["\n", " ", "a"] gives 2 and an empty list gives 0.
        /// </summary>
        private int findFirstNonWhiteSpace(ExtendedList<object> strings)
        {
            int index = 0;
            for (; index < strings.size(); index++)
            {
                String str = (String)strings.getAt(index);
                if (!getIsWhitespace(str))
                {
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Cleans and splits the text the same way as for text nodes, but here a lone newline or
        /// carriage return chunk is appended unchanged instead of dropped; only a lone space or tab
        /// is turned into a single space.
        /// </summary>
        public void addTextToTSpanNode(FRenderingContext rc, String str, TSpanNode node)
        {
            if (StringHelper.empty(str))
            {
                return;
            }
            char[] chars = str.ToCharArray();
            char[] c = new char[chars.Length];
            int l = ControlCodeUtils.removeControlCodes(chars, chars.Length, c);
            if (l < 1)
            {
                return;
            }
            StringBuilder s = new StringBuilder();
            ExtendedList<object> strings = new ExtendedList<object>();
            ControlCodeUtils.splitIntoStrings(rc, s, c, l, strings);
            if (ExtendedList<object>.empty(strings))
            {
                return;
            }
            for (int i = 0; i < strings.size(); i++) {
                String chunk = (String)strings.getAt(i);
                if (getIsWhitespace(chunk))
                {
                    if (chunk[0] == ' ' || chunk[0] == '\t')
                    {
                        node.append(" ");
                    }
                    else
                    {
                        node.append(chunk);
                    }
                }
                else
                {
                    node.append(chunk);
                }
            }
        }

        /// <summary>
        /// Maps an element's local name to a node class with case-sensitive comparisons, so
        /// "lineargradient" or "Rect" gets no node and becomes a NullNode in addElement. Attributes
        /// and the SvgInfo are applied only when a node was created.
        /// </summary>
        private FSvgNode makeNode(SvgInfo info, String local_name, ExtendedMap<string, string> attribs)
        {
            FSvgNode node = null;
            if ("svg".Equals(local_name)) {
                node = new SvgNode();
            } else if ("g".Equals(local_name)) {
                node = new GNode();
            }else if ("a".Equals(local_name)) {
                node = new ANode();
            } else if ("path".Equals(local_name)) {
                node = new PathNode();
            } else if ("switch".Equals(local_name)) {
                node = new SwitchNode();
            } else if ("image".Equals(local_name)) {
                node = new ImageNode();
            } else if ("polygon".Equals(local_name)) {
                node = new PolygonNode();
            } else if ("polyline".Equals(local_name)) {
                node = new PolylineNode();
            } else if ("mask".Equals(local_name)) {
                node = new MaskNode();
            } else if ("line".Equals(local_name)) {
                node = new LineNode();
            } else if ("circle".Equals(local_name)) {
                node = new CircleNode();
            } else if ("ellipse".Equals(local_name)) {
                node = new EllipseNode();
            } else if ("desc".Equals(local_name)) {
                node = new DescNode();
            } else if ("script".Equals(local_name)) {
                node = new ScriptNode();
            } else if ("pattern".Equals(local_name)) {
                node = new PatternNode();
            } else if ("text".Equals(local_name)) {
                node = new TextNode();
            } else if ("use".Equals(local_name)) {
                node = new UseNode();
            } else if ("tref".Equals(local_name)) {
                node = new TRefNode();
            } else if ("symbol".Equals(local_name)) {
                node = new SymbolNode();
            } else if ("defs".Equals(local_name)) {
                node = new DefsNode();
            } else if ("tspan".Equals(local_name)) {
                node = new TSpanNode();
            } else if ("linearGradient".Equals(local_name)) {
                node = new LinearGradientNode();
            } else if ("radialGradient".Equals(local_name)) {
                node = new RadialGradientNode();
            } else if ("stop".Equals(local_name)) {
                node = new StopNode();
            } else if ("rect".Equals(local_name)) {
                node = new RectNode();
            } else if ("clipPath".Equals(local_name)) {
                node = new ClipPathNode();
            } else if ("title".Equals(local_name)) {
                node = new TitleNode();
            } else if ("metadata".Equals(local_name)) {
                node = new MetadataNode();
            } else if ("style".Equals(local_name)) {
                node = new StyleNode();
            } else if ("marker".Equals(local_name)) {
                node = new MarkerNode();
            } else if ("font".Equals(local_name)) {
                node = new FontNode();
            } else if ("font-face".Equals(local_name)) {
                node = new FontFaceNode();
            } else if ("missing-glyph".Equals(local_name)) {
                node = new MissingGlyphNode();
            } else if ("glyph".Equals(local_name)) {
                node = new GlyphNode();
            }


            if (node != null)
            {
                node.setAttributesAndInfo(info, attribs);
            }
            return node;
        }

        /// <summary>
        /// Parses the buffered content of each collected style element, in document order, into a
        /// stylesheet; a style element with null or empty content is skipped. This has to run after
        /// parsing ends and before applyStyles, which reads only the sheets gathered here.
        /// </summary>
        public void setupStyleSheets()
        {
            if (ExtendedList<object>.empty(_style_nodes))
            {
                return;
            }
            foreach (object o in _style_nodes)
            {
                StyleNode node = (StyleNode)o;
                String content = node.getBuffer();
                if (content != null && content.Length > 0)
                {
                    importStyles(content);
                }
            }
        }

        /// <summary>
        /// A stylesheet that throws while parsing is logged, with at most its first 100 characters,
        /// and left out, so the other style blocks still apply.
        /// </summary>
        private void importStyles(String content)
        {
            try
            {
                CssParser css_parser = new CssParser(null, content.ToString());
                CssStyleSheet style_sheet = css_parser.getStyleSheet();
                _stylesheets.push_back(style_sheet);
            }
            catch (Exception t)
            {
                Logger.getLogger().info("Exception parsing CSS " + content.ToString().Substring(0, Math.Min(100, content.Length-1)) + "...");
                Logger.getLogger().info(t.Message);
            }
        }

        /// <summary>
        /// Pre-order depth-first walk that lists each node before its children, so applyStyles
        /// handles ancestors before their descendants.
        /// </summary>
        private void recurseAdding(ExtendedList<object> all, FSvgNode node)
        {
            if (node == null)
            {
                return;
            }
            all.push_back(node);
            ExtendedList<FSvgNode> kids = node.getChildren();
            if (!ExtendedList<FSvgNode>.empty(kids))
            {
                foreach (FSvgNode child in kids)
                {
                    recurseAdding(all, child);
                }
            }
        }

        /// <summary>
        /// Collects every node reachable from the root, then for each one calls
        /// expandStyleAttributeIfNotDone before the matching CSS declarations are set on it.
        /// </summary>
        public void applyStyles()
        {
            ExtendedList<object> l = new ExtendedList<object>();
            recurseAdding(l, _root);
            if (l.empty())
            {
                return;
            }
            foreach (FSvgNode node in l)
            {
                if (node is StyleNode)
                {
                    continue;
                }
                node.expandStyleAttributeIfNotDone();
                applyCss(node);
            }
        }
        /// <summary>
        /// Gathers each selector, from every stylesheet, that matches the node, sorts the matches
        /// with CssMatchComparer and sets each declaration's property on the node in that sorted
        /// order. A rule set that matches through two of its selectors contributes its declarations
        /// twice.
        /// </summary>
        private void applyCss(FSvgNode node)
        {
            String node_type_name = node.getTypeName();
            String node_class_name = node.getString("class");
            // An empty class becomes null, so a selector whose class part is empty, such as a bare
            // ".", cannot match a node with class="".
            if (StringHelper.empty(node_class_name))
            {
                node_class_name = null;
            }
            ExtendedList<object> matching_selectors = new ExtendedList<object>();
            foreach (object o in _stylesheets)
            {
                CssStyleSheet sheet = (CssStyleSheet)o;
                foreach (CssStatement statement in sheet.getStatements())
                {
                    applyCss(statement, node, node_type_name, node_class_name, matching_selectors);
                }
            }
            if (ExtendedList<object>.empty(matching_selectors))
            {
                return;
            }
            // Sort into order of selector... in css order of specificity
            matching_selectors.Sort(new CssMatchComparer());
            foreach (object match in matching_selectors)
            {
                foreach (CssDeclaration dec in ((CssMatch)match).set.getDeclarations())
                {
                    String property = dec.getProperty();
                    CssValueList values = dec.getValue();
                    // Only the first value in a declaration's list is used, and it is read as a
                    // CssString; a declaration with no values, or with a null first value, is
                    // skipped.
                    if (values.getValues() != null && values.getValues().Count > 0)
                    {
                        String value = ((CssString)values.getValues().getAt(0)).getValue();
                        if (value != null)
                        {
                            node.setAttributeFromCss(property, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Statements other than CssRuleSet are ignored. Each selector of the rule set is tested on
        /// its own and adds a separate CssMatch that records that selector's text together with the
        /// whole rule set.
        /// </summary>
        private void applyCss(CssStatement statement, FSvgNode node, String node_type_name, String node_class_name, ExtendedList<object> matching)
        {
            if (!(statement is CssRuleSet))
            {
                return;
            }
            CssRuleSet set = (CssRuleSet)statement;
            foreach (object o in set.getSelectors())
            {
                CssSelector selector = (CssSelector)o;
                String selector_value = selector.getValue();
                if (getNodeMatchesSelector(node, node_type_name, node_class_name, selector_value))
                {
                    CssMatch match = new CssMatch();
                    match.selector = selector_value;
                    match.set = set;
                    matching.push_back(match);
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order search for a TextNode whose id equals the argument. With duplicate
        /// ids the earliest in document order wins, and a null argument never matches.
        /// </summary>
        private TextNode findTextNodeRecursing(FSvgNode ptr, String specified)
        {
            if (ptr == null)
            {
                return null;
            }
            if (ptr is TextNode)
            {
                String id = ptr.getString("id");
                if (id != null) {
                    if (id.Equals(specified))
                    {
                        return (TextNode)ptr;
                    }
                }
            }
            foreach (FSvgNode childptr in ptr.getChildren()) 
            {
                TextNode result = findTextNodeRecursing(childptr, specified);
                if (result != null) 
                {
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// All lookups start at the root, so style elements and any node outside the root's subtree
        /// are never found.
        /// </summary>
        public TextNode findTextNode(String id)
        {
            return findTextNodeRecursing(_root, id);
        }

        /// <summary>
        /// Works like the text search, but a node matches when it is either a linear or a radial
        /// gradient; every other node type is only descended into.
        /// </summary>
        private FSvgNode findGradientRecursing(FSvgNode ptr, String specified)
        {
            if (ptr == null)
            {
                return null;
            }
            if (ptr is LinearGradientNode)
            {
                String id = ptr.getString("id");
                if (id != null)
                {
                    if (id.Equals(specified))
                    {
                        return ptr;
                    }
                }
            }
            else if (ptr is RadialGradientNode)
            {
                String id = ptr.getString("id");
                if (id != null)
                {
                    if (id.Equals(specified))
                    {
                        return ptr;
                    }
                }
            }
            foreach (FSvgNode childptr in ptr.getChildren())
            {
                FSvgNode result = findGradientRecursing(childptr, specified);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        public FSvgNode findGradient(String id)
        {
            return findGradientRecursing(_root, id);
        }

        /// <summary>
        /// Pre-order search that returns the first ClipPathNode carrying the given id.
        /// </summary>
        private ClipPathNode findClipPathRecursing(FSvgNode ptr, String specified)
        {
            if (ptr == null)
            {
                return null;
            }
            if (ptr is ClipPathNode)
            {
                String id = ptr.getString("id");
                if (id != null)
                {
                    if (id.Equals(specified))
                    {
                        return (ClipPathNode)ptr;
                    }
                }
            }
            foreach (FSvgNode childptr in ptr.getChildren())
            {
                ClipPathNode result = findClipPathRecursing(childptr, specified);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Pre-order search that returns the first MarkerNode carrying the given id.
        /// </summary>
        private MarkerNode findMarkerRecursing(FSvgNode ptr, String specified)
        {
            if (ptr == null)
            {
                return null;
            }
            if (ptr is MarkerNode)
            {
                String id = ptr.getString("id");
                if (id != null)
                {
                    if (id.Equals(specified))
                    {
                        return (MarkerNode)ptr;
                    }
                }
            }
            foreach (FSvgNode childptr in ptr.getChildren())
            {
                MarkerNode result = findMarkerRecursing(childptr, specified);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on id alone, whatever the node type, so the first node in document order that
        /// carries that id is returned, even a NullNode.
        /// </summary>
        private FSvgNode findUsedNodeRecursing(FSvgNode ptr, String specified)
        {
            if (ptr == null)
            {
                return null;
            }
            String id = ptr.getString("id");
            if (id != null)
            {
                if (id.Equals(specified))
                {
                    return ptr;
                }
            }
            foreach (FSvgNode childptr in ptr.getChildren())
            {
                FSvgNode result = findUsedNodeRecursing(childptr, specified);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        public ClipPathNode findClipPath(String id)
        {
            return findClipPathRecursing(_root, id);
        }
        public MarkerNode findMarker(String id)
        {
            return findMarkerRecursing(_root, id);
        }
        public FSvgNode findUsedNode(String id)
        {
            return findUsedNodeRecursing(_root, id);
        }

        /// <summary>
        /// Matches a descendant selector from right to left. The last part must match the node
        /// itself, or the test fails at once. The walk then climbs through ancestors, consuming the
        /// next part to the left whenever an ancestor matches and skipping ancestors that do not.
        /// For "g .red" on a rect with class red inside a g, ".red" matches the rect, the walk
        /// moves to the g, "g" matches, and both parts are used up, giving true.
        /// </summary>
        private bool getNodeMatchesSelector(FSvgNode node, String node_type_name, String node_class_name, String selector_value)
        {
            FSvgNode my_node = node;
            int last = 0;
            int matches = 0;
            SelectorPart[] parts = getPartsOfSelector(selector_value);
            if (parts == null || parts.Length == 0)
            {
                return false;
            }
            last = parts.Length - 1;
            while (last >= 0)
            {
                if (getNodeMatchesSet(my_node, node_type_name, node_class_name, parts[last]))
                {
                    matches++;
                    last--;
                }
                else if (last == parts.Length - 1)
                {
                    return false;
                }
                FSvgNode test_parent = my_node.getParentNode();
                // Once every part is used up the result is true, even when the current node has no
                // parent; false comes only when parts remain and no parent is left.
                if (parts.Length == matches)
                {
                    return true;
                }
                if (test_parent == null)
                {
                    return false;
                }
                my_node = my_node.getParentNode();
                // From here on the type, class and id are read from the ancestor being tested, not
                // from the original node.
                node_class_name = my_node.getString("class");
                node_type_name = my_node.getTypeName();
            }
            return false;
        }

        /// <summary>
        /// Splits the selector on spaces and turns each token into one SelectorPart. "g.red" gives
        /// type g and class red, ".red" gives class red only, "#logo" gives id logo only, and
        /// "circle" gives type circle only. A token is checked for "." before "#", so in "rect.a#b"
        /// everything after the dot, "a#b", becomes the class.
        /// </summary>
        public static SelectorPart[] getPartsOfSelector(String selector_value)
        {
            if (selector_value == null || selector_value.Length == 0)
            {
                return new SelectorPart[0];
            }
            String[] parts = StringHelper.Split(selector_value, ' ');
            if (parts == null || parts.Length == 0)
            {
                return new SelectorPart[0];
            }
            SelectorPart[] out_parts = new SelectorPart[parts.Length];
            // Every slot is filled before parsing, so a field that a token does not set stays
            // null, and getNodeMatchesSet treats a null field as matching anything.
            for (int j = 0; j < out_parts.Length; j++)
            {
                out_parts[j] = new SelectorPart();
            }
            for (int j = 0; j < parts.Length; j++)
            {
                String part = parts[j];
                if (part.IndexOf(".") > -1)
                {
                    int index = part.IndexOf(".");
                    if (index == 0)
                    {
                        out_parts[j].type_name = null;
                        out_parts[j].class_name = StringHelper.removeLeading(part, ".");
                    }
                    else if (index > 0)
                    {
                        out_parts[j].type_name = StringHelper.sub(part, 0, index);
                        out_parts[j].class_name = StringHelper.sub(part, index + 1);
                    }
                }
                else if (part.IndexOf("#") > -1)
                {
                    int index = part.IndexOf("#");
                    if (index == 0)
                    {
                        out_parts[j].type_name = null;
                        out_parts[j].id = StringHelper.removeLeading(part, "#");
                    }
                    else if (index > 0)
                    {
                        out_parts[j].type_name = StringHelper.sub(part, 0, index);
                        out_parts[j].id = StringHelper.sub(part, index + 1);
                    }
                }
                else
                {
                    out_parts[j].type_name = part;
                }
            }
            return out_parts;
        }

        /// <summary>
        /// A null part never matches. Otherwise each non-null field of the part must equal the
        /// node's class, type name or id, and a null field sets no condition.
        /// </summary>
        private bool getNodeMatchesSet(FSvgNode node, String node_type_name, String node_class_name, SelectorPart part)
        {
            if (part == null)
            {
                return false;
            }
            if (part.class_name != null)
            {
                if (!part.class_name.Equals(node_class_name))
                {
                    return false;
                }
            }
            if (part.type_name != null)
            {
                if (!part.type_name.Equals(node_type_name))
                {
                    return false;
                }
            }
            if (part.id != null)
            {
                if (!part.id.Equals(node.getString("id")))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Only the xml-stylesheet instruction is acted on; every other processing instruction is
        /// ignored.
        /// </summary>
        public void handleProcessingInstuction(String name, String value)
        {
            if ("xml-stylesheet".Equals(name))
            {
                handleExternalStylesheetProcessingInstuction(value);
            }
        }
        /// <summary>
        /// Only logs a message. No stylesheet is added, so rules from such a reference never reach
        /// applyStyles.
        /// </summary>
        public void handleExternalStylesheetProcessingInstuction(String value)
        {
            Logger.getLogger().info("external stylesheets are not currently supported in SVG images");
        }
    }
}
