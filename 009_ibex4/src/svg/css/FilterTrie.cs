/*
 * Builds a character trie in which each start token is a path from the root and its last node
 * holds the matching end token. Input can then be walked one character at a time to find which end
 * token closes a section. ReadFilter carries one such pair.
 */
using ibex4.exceptions;
using ibex4.svg.css;
using ibex4.utils.helpers;
using System;
using System.Collections;

namespace ibex4.svg.css
{
    public class ReadFilter
    {
        public string StartToken;
        public string EndToken;

        public ReadFilter(string start, string end)
        {
            // An empty start token would store its end token on the root node itself.
            if (StringHelper.empty(start))
            {
                throw new IbexSvgException("ReadFilter::start is null");
            }

            if (StringHelper.empty(end))
            {
                throw new IbexSvgException("ReadFilter::end is null");
            }

            StartToken = start;
            EndToken = end;
        }
    }

    internal class FilterTrie : TrieNode
    {
        private const int DefaultTrieWidth = -1;

        public FilterTrie(IEnumerable filters)
            : base(DefaultTrieWidth)
        {
            foreach (ReadFilter filter in filters)
            {
                TrieNode node = this;
                string start = filter.StartToken;
                string end = filter.EndToken;

                for (int i = 0; i < start.Length; i++)
                {
                    char ch = start[i];

                    if (!node.Contains(ch))
                    {
                        node.set(ch, new TrieNode(DefaultTrieWidth));
                    }

                    node = (TrieNode)node.get(ch);
                }

                node.setValue(end);
            }
        }
    }
}
