/*
 * One trie node: a map from characters to child nodes, plus an optional string value marking the
 * end of a stored key.
 */
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.svg.css;

namespace ibex4.svg.css
{
    internal class TrieNode : ITrieNode
    {
        private ibex4.collections.ExtendedMap<object, object> _children;

        private string value;

        /// <summary>
        /// Both branches build the same empty map, so the capacity argument, including FilterTrie's
        /// -1, has no effect.
        /// </summary>
        public TrieNode(int capacity)
        {
            if (capacity < 1)
            {
                _children = new ibex4.collections.ExtendedMap<object, object>();
                return;
            }

            _children = new ibex4.collections.ExtendedMap<object, object>();
        }

        public ITrieNode get(char key)
        {
            // Returns null rather than throwing for a missing child, so callers can probe with get
            // alone.
            if (!_children.ContainsKey(key))
            {
                return null;
            }

            return (ITrieNode)_children[key];
        }

        public void set(char key, TrieNode node)
        {
            _children[key] = node;
        }

        public string getValue()
        {
            return value;
        }

        /// <summary>
        /// A value can be assigned only once; assigning again after a non-null value throws, which
        /// is how duplicate start tokens in FilterTrie surface.
        /// </summary>
        public void setValue(string newvalue)
        {
            if (value != null)
            {
                throw new IbexSvgException("Trie path collision: the value for TrieNode<"
                    + newvalue.GetType().Name + "> has already been assigned.");
            }

            this.value = newvalue;
        }

        public bool getHasValue()
        {
            return this.value != null;
        }

        public bool Contains(char key)
        {
            return _children.ContainsKey(key);
        }
    }
}
