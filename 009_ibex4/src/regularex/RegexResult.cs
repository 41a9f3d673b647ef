/*
 * Holds the groups of each match as a jagged array, indexed by match and then by group. It starts
 * empty, so nomatch is true and value returns null for any index.
 */
namespace ibex4.regularex;

class RegexResult {

    public string[][] matches;

    public RegexResult() {
        matches = new string[0][];
    }

    /// <summary>
    /// Falls back to the default when there is no first match or that match has no group 1.
    /// </summary>
    public string getMatchZeroGroupOne(string default_value) {
        string value= this.value(0, 1);
        if (value == null) {
            value = default_value;
        }
        return value;
    }

    public int matchCount() {
        return matches.GetLength(0);
    }

    public int groupCount(int match) {
        if (matches.GetLength(0) > match) {
            return matches[0].Length;
        }
        return 0;
    }

    public bool nomatch() {
        return matches.GetLength(0) == 0;
    }

    public string? value(int match, int group) {
        if (matches.GetLength(0) > match && matches[match].Length > group) {
            return matches[match][group];
        }
        return null;
    }


}
