/*
 * A trie node: child lookup by character, plus an optional string value.
 */
namespace ibex4.svg.css
{
	interface ITrieNode
	{
        ITrieNode get(char key);
        string getValue();
        bool getHasValue();
        bool Contains(char key);
	}
}
