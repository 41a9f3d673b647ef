/*
 * Maps a few misspelt or non-standard attribute names to the property names the reader expects,
 * and logs a hint when one of them is met. The static constructor fills the shared map once.
 * suggest looks up the lower-cased name and logs only when a mapping exists.
 */
using System;
using ibex4.collections;
using ibex4.logging;

namespace ibex4.utils;
internal class AttributeSuggester
{
    static ExtendedMap<string, string> _attribute_to_suggestion_map;

    AttributeSuggester()
    {
    }

    static AttributeSuggester()
    {
        _attribute_to_suggestion_map = new ExtendedMap<string, string>();

        _attribute_to_suggestion_map["indent-left"] = "start-indent";
        _attribute_to_suggestion_map["indent-right"] = "end-indent";

        _attribute_to_suggestion_map["left-indent"] = "start-indent";
        _attribute_to_suggestion_map["right-indent"] = "end-indent";

        _attribute_to_suggestion_map["align"] = "text-align";

        _attribute_to_suggestion_map["refid"] = "ref-id";
    }

    /// <summary>
    /// Suggest a fo attribute name in place of the unrecognized attribute we just read.
    /// Output to the logger.
    /// </summary>
    public static void suggest(string badName)
    {
        if (badName == null)
        {
            return;
        }
        // Lower-casing means "Align", "ALIGN" and "align" all find the "text-align" entry.
        string? goodName = _attribute_to_suggestion_map[badName.ToLower()];
        if (goodName != null)
        {
            Logger.getLogger().info(
                "The attribute '" + badName +
                "' is not recognised, try '" + goodName + "'");
        }
    }
}
