/*
 * Compiles each distinct pattern once, and later requests for the same pattern string return the
 * cached wrapper. The cache lives as long as the factory.
 */
using ibex4.collections;
namespace ibex4.regularex;

class RegexWrapperFactory {

    private ExtendedMap<object, object> _patterns= new ExtendedMap<object, object>();

    public RegexWrapper make(string pattern) {
        RegexWrapper regex = null;
        if (_patterns.ContainsKey(pattern)) {
            regex = (RegexWrapper)_patterns.getObject(pattern);
        }
        else {
            regex = new RegexWrapper(pattern);
            _patterns.setObject(pattern, regex);
        }
        return regex;
    }
}
