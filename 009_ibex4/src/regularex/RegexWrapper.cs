using System.Text.RegularExpressions;
namespace ibex4.regularex;

class RegexWrapper {

    private string _pattern;
    private Regex _impl;

    /** Split up a comma and/or space separated list of coordinate pairs. Where the two values may be separated by a space, a comma, or a dash. */
    private static string[] EMPTY= new string[0];
    /// <summary>
    /// Splits on a comma with optional spaces around it, on runs of whitespace, or just before a
    /// minus sign that follows a digit. For example, "10-5" splits into "10" and "-5", keeping the
    /// sign. ExplicitCapture stops the groups from being put into the Split output.
    /// </summary>
    private static Regex coordSplit= new Regex("(\\s*,\\s*)|(\\s+)|((?<=[0-9])(?=-))", RegexOptions.ExplicitCapture);

    public RegexWrapper(string pattern) {
        _pattern = pattern;
        _impl = new Regex(pattern);
    }

    /// <summary>
    /// Indicates whether the regular expression finds a match in the input string/
    /// </summary>
    public bool getIsMatch(string str) {
        return _impl.IsMatch(str);
    }

    public RegexResult execute(string str) {
        
        var res = new RegexResult();
        // Returns the empty result when there is no match, so nomatch() is true and value()
        // returns null.
        if (_impl.IsMatch(str) == false) {
            return res;
        }


        var matches = _impl.Matches(str);
        if (matches.Count < 1) {
            return res;
        }

        // One row per match and one column per group. A group that took no part in the match holds
        // an empty string, not null.
        res.matches = new string[matches.Count][]; /* populate empty 2D array */
        for (var i = 0; i < matches.Count; i++) {
            Match match = matches[i];
            res.matches[i] = new string[match.Groups.Count];

            for (var j = 0; j < match.Groups.Count; j++) {
                res.matches[i][j] = match.Groups[j].Value;
            }
        }
        return res;
    }

    public static string[] Split(string str, string separators) {
        // separators is read as a regular expression pattern, not as a set of literal characters.
        return Regex.Split(str, separators);
    }

    /**
     * Split a list of coordinates into its values, leaving out empty entries.
     * @param str The string to split.
     * @return The non-empty values, or an empty array if there are none.
     */
    public static string[] getTokens(string str) {
        // Leading or trailing separators make empty strings in the output. These are dropped
        // below, so " 1, 2 " gives ["1","2"].
        string[] strs = coordSplit.Split(str);
        if (strs == null) {
            return EMPTY;
        }
        var count = 0;
        foreach (string s in strs) {
            if (s != null && s.Length > 0) {
                count++;
            }
        }
        // Every input that gives no values returns the same shared empty array.
        if (count == 0) {
            return EMPTY;
        }
        var result= new string[count];
        var residx = 0;
        foreach (string s in strs) {
            if (s != null && s.Length > 0) {
                result[residx++] =s;
            }
        }
        return result;
    }

    public RegexMatchIterator getMatchIterator(string str) {
        return new RegexMatchIterator(_impl, str);
    }

    /// <summary>
    /// Split a string at each match of the given regular expression pattern.
    /// </summary>
    public static string[] SplitString(string str, string regex_pattern) {
        // The pattern is compiled again on every call and is not cached by the factory.
        var regex = new Regex(regex_pattern);
        return regex.Split(str);
    }

}
