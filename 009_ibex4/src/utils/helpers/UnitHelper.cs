/*
 * Strips a trailing lowercase two-letter unit (cm, em, in, mm, pc, pt, px) or a trailing '%' from
 * a length string, so "12pt" gives "12" and "50%" gives "50". Other strings, null and empty come
 * back unchanged.
 */
namespace ibex4.utils.helpers;

internal abstract class UnitHelper
{
    public static string removeUnits(string value)
    {
        if (StringHelper.empty(value))
            return value;
        if (!(value.EndsWith("cm")
              || value.EndsWith("em")
              || value.EndsWith("in")
              || value.EndsWith("mm")
              || value.EndsWith("pc")
              || value.EndsWith("pt")
              || value.EndsWith("px")))
        {
            if (value.EndsWith("%"))
                return value.Substring(0, value.Length - 1);

            return value;
        }

        return value.Substring(0, value.Length - 2);
    }
}
