/*
 * Walks through the matches of a regular expression over one string. The constructor finds the
 * first match, more reports whether the current match succeeded, getValue reads its text, and next
 * moves on to the following match.
 */
using System.Text.RegularExpressions;
namespace ibex4.regularex;

class RegexMatchIterator {

    Regex _impl;
    Match _match;
    
    public RegexMatchIterator(Regex impl, string str) {
        _impl = impl;
        _match = _impl.Match(str);

    }

    /** More matches? */
    public bool more() {
        return _match != null && _match.Success;
    }

    public string getValue() {
        if (_match == null) {
            return null;
        }
        return _match.Value;
    }

    public string getValue(string default_value) {
        if (_match == null) {
            return default_value;
        }
        return _match.Value;
    }

    public void next() {
        if (_match != null) {
            _match = _match.NextMatch();
        }
    }

}
