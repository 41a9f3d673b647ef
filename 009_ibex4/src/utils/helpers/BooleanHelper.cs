/*
 * Boolean parsing; boolFromObject maps null to false and unboxes anything else as bool.
 */
namespace ibex4.utils.helpers;

internal class BooleanHelper
{
    public static bool Parse(string s)
    {
        return bool.Parse(s);
    }

    public static bool boolFromObject(object obj)
    {
        if (obj == null)
            return false;
        return (bool)obj;
    }
}
