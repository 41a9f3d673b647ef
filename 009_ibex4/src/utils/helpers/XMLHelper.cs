/*
 * Splits qualified names at the first colon. getPrefix returns the part before it or null, and
 * removePrefix the part after it or the whole name, so "a:b:c" gives "a" and "b:c".
 */
namespace ibex4.utils.helpers;

internal abstract class XMLHelper
{
    public static string getPrefix(string localname)
    {
        if (localname == null)
            return null;
        var i = localname.IndexOf(":");
        if (i < 0)
            return null;
        return localname.Substring(0, i);
    }

    public static string removePrefix(string localname)
    {
        if (localname == null)
            return null;
        var i = localname.IndexOf(":");
        if (i < 0)
            return localname;
        return localname.Substring(i + 1);
    }
}
