using System;
using ibex4.logging;
using ibex4.collections;
using ibex4.constants;

namespace ibex4.intermediateformat
{
    /// <summary>
    /// Pull reader over the binary element stream, starting at a byte offset. It keeps its own
    /// stacks of open element names, namespaces and prefixes so end markers, which carry no name,
    /// can report the element they close.
    /// </summary>
    class IFIterator
    {
        bool _finished = false;
        public ibex4.io.FIntermediateFormatReader Reader;
        protected FIntermediateFormat IntermediateFormat;
        char[] _readStringBuffer = new char[128];
        string _name;
        ExtendedMap<string, string> m_attributes;
        string _characters;
        long _offsetOfCurrentElement;
        ENodeType _type;
        string _prefix;
        string _namespace_uri;
        int _line_no = 0;
        int _line_position = 0;
        private StringStack _stack_element_names = new StringStack();
        private StringStack _stack_namespace_uri = new StringStack();
        private StringStack _stack_prefix = new StringStack();

        public IFIterator(FIntermediateFormat inter, long Offset, FStorageLocation StorageLocation)
        {
            this.IntermediateFormat = inter;
            this.Reader = new ibex4.io.FIntermediateFormatReader(StorageLocation, Offset);
        }

        public ENodeType getType()
        {
            return _type;
        }

        public string getName()
        {
            return _name;
        }

        public string getPrefix()
        {
            return _prefix;
        }

        public int getLineNumber()
        {
            return _line_no;
        }

        public int getLinePosition()
        {
            return _line_position;
        }

        public string getNamespaceURI()
        {
            return _namespace_uri;
        }

        /// <summary>
        /// id indexes Ids.names, so an id outside that array throws. The lookup assumes Ids.names
        /// has the same order as the ids used by callers.
        /// </summary>
        public string getAttribute(short id)
        {
            if (m_attributes == null) return null;
            // attribute ids are passed as the index of the value in the property names array.
            // This array is predicated on the order of the tag indices, with a seperate tag
            // section for attributes.
            // See the constants list in the IID spec for more info.
            // This means that if the Ids file changes, this list will have to be updated
            // properly.
            string att_name = Ids.names[id];
            return m_attributes.get(att_name);
        }

        private void readAttributes()
        {
            // The map is reused and cleared between elements, so a map returned by getAttributes
            // changes on the next read.
            if (m_attributes != null) m_attributes.Clear();
            string att_name = "";
            string att_value = "";
            byte marker;
            while (true)
            {
                marker = Reader.readMarker();
                // Marker 7 ends the attribute list. Marker 4 carries an attribute name id. Marker
                // 6 carries the name as a string. Any other marker throws.
                if (marker == 7)
                {
                    break;
                }
                else if (marker == 4)
                {
                    // get the actual element name from the element names manager 
                    // using the int we read
                    att_name = FIntermediateFormat.getAttributeName(Reader.readInt());
                    att_value = Reader.readString();

                    // add the key to the map
                    if (m_attributes == null) m_attributes = new ExtendedMap<string, string>();
                    // Add is used rather than a set, so what a repeated name does depends on
                    // ExtendedMap.Add.
                    m_attributes.Add(att_name, att_value);
                }
                else if (marker == 6)
                {
                    att_name = Reader.readString();
                    att_value = Reader.readString();

                    // add the key to the map
                    if (m_attributes == null) m_attributes = new ExtendedMap<string, string>();
                    m_attributes.Add(att_name, att_value);
                }
                else
                {
                    throw new System.Exception("failed to read attribute from XML - no support for marker type " + marker);
                }
            }
        }

        /// <summary>
        /// Returns the byte offset of the current element in this subsection
        /// of the file.
        /// </summary>
        public long getOffsetOfCurrentElement()
        {
            return this._offsetOfCurrentElement;
        }

        public void setFinished(bool arg)
        {
            this._finished = arg;
        }

        /// <summary>
        /// Moves on the next element.
        /// </summary>
        public bool read()
        {
            if (_finished)
            {
                return false;
            }

            // The position is taken before the marker byte, so the element offset points at its
            // start marker.
            long background_union_count = Reader.getCurrentPosition();
            byte marker = Reader.readMarker();
            int t = 0;
            switch (marker)
            {
                case 1:
                    // moves on a start element
                    this._offsetOfCurrentElement = background_union_count;
                    this._type = ENodeType.start_element;
                    this._line_no = Reader.readInt();
                    this._line_position = Reader.readInt();
                    // the Namespace URI of this node, or null if it has no Namespace URI.
                    t = Reader.readInt();
                    this._namespace_uri = IntermediateFormat.getNamespaceURI(t);
                    // get the prefix
                    this._prefix = Reader.readString();
                    // read the element name
                    int id = Reader.readInt();
                    this._name = FIntermediateFormat.getElementName(id);
                    // add the namespace, prefix and name to the stack
                    _stack_element_names.Push(this._name);
                    _stack_namespace_uri.Push(this._namespace_uri);
                    _stack_prefix.Push(this._prefix);
                    // move on to the attributes
                    this.readAttributes();
                    break;
                // Same layout as marker 1, except the element name is stored as a string instead
                // of an id.
                case 5:
                    // moves on a start element with a non-standard node
                    this._offsetOfCurrentElement = background_union_count;
                    this._type = ENodeType.start_element;
                    this._line_no = Reader.readInt();
                    this._line_position = Reader.readInt();
                    // the Namespace URI of this node, or null if it has no Namespace URI.
                    t = Reader.readInt();
                    this._namespace_uri = IntermediateFormat.getNamespaceURI(t);
                    // get the prefix				
                    this._prefix = Reader.readString();
                    // read the element name
                    this._name = Reader.readString();
                    // add the namespace, prefix and name to the stack
                    _stack_element_names.Push(this._name);
                    _stack_namespace_uri.Push(this._namespace_uri);
                    _stack_prefix.Push(this._prefix);
                    // move on to the attributes
                    this.readAttributes();
                    break;
                // endOfIterator is checked before popping, so when it halts the closing element
                // stays on the stack and its name is still reported.
                case 2:
                    // moves on to the next end-element
                    this._type = ENodeType.end_element;
                    // pop the previous name off the stack
                    if (this._stack_element_names.size() > 0)
                    {
                        this._name = this._stack_element_names.Peek();
                        this._namespace_uri = this._stack_namespace_uri.Peek();
                        this._prefix = this._stack_prefix.Peek();
                        if (this.endOfIterator(IntermediateFormat, this._namespace_uri, this._name))
                        {
                            this._finished = true; return false;
                        }
                    }
                    // Pops even when the stack is empty, so what happens on an unbalanced end
                    // marker depends on StringStack.Pop.
                    _stack_element_names.Pop();
                    _stack_namespace_uri.Pop();
                    _stack_prefix.Pop();
                    break;
                // Marker 41 ends the stream. Further read calls also return false because
                // _finished is set.
                case 41:
                    // found end of file
                    this._finished = true;
                    return false;
                case 3:
                    // read string
                    this._characters = Reader.readString();
                    this._type = ENodeType.characters;
                    return true;
                // Markers 3 and 8 are read the same way. Both yield a characters node without
                // touching the element stacks.
                case 8:
                    // read string
                    this._characters = Reader.readString();
                    this._type = ENodeType.characters;
                    return true;
                default:
                    throw new System.Exception("failed to read element from XML - no support for marker type " + marker);
            }
            return true;
        }

        /// <summary>
        /// Hook for subclasses to stop at a closing element. The base version never halts, so it
        /// reads until marker 41.
        /// </summary>
        protected virtual bool endOfIterator(FIntermediateFormat inter, string namespace_uri, string element_name)
        {
            return false; // default to loading the entire page-sequence
        }

        public string getCharacters()
        {
            return this._characters;
        }

        public ExtendedMap<string, string> getAttributes()
        {
            return this.m_attributes;
        }

        /// <summary>
        /// Reads subsequent nodes and ignores them until an end node is encountered which
        /// satisfies the constraints that the name and namespace uri are the same as the
        /// current node, after the current node has been moved to this node via read().
        /// </summary>
        public void skipRestOfCurrentElement()
        {
            String tag_name = this._name;
            String tag_namespace = this._namespace_uri;
            ENodeType type;
            // Counts nesting of same-named elements so inner ones do not end the skip early. It
            // also stops if read returns false, which includes the halting element of a subset
            // iterator.
            int n = 1;
            while (n > 0)
            {
                if (!this.read()) break;
                type = this.getType();
                if ((tag_name != null) &&
                        tag_name.Equals(this._name) && (tag_namespace == null ||
                                        tag_namespace.Equals(this._namespace_uri)))
                {
                    if (type == ENodeType.start_element)
                    {
                        n++;
                    }
                    else if (type == ENodeType.end_element)
                    {
                        n--;
                    }
                }
            }
        }
    }
}
