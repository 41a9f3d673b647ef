/*
 * Integer conversions and page-number formatting. FormatNumberMaybeRoman picks a formatter from
 * the format string unless the rendering context supplies its own callback; the object and string
 * converters turn null into 0.
 */
using ibex4.logging;
using ibex4.renderer;
using System;

namespace ibex4.utils.helpers;

internal class IntHelper
{
    private IntHelper()
    {
    }

    public static int ceiling(double value)
    {
        return (int)Math.Ceiling(value);
    }

    /// <summary>
    /// A page-number callback on the rendering context replaces all built-in formats. Otherwise
    /// "i"/"I" select Roman and "e"/"E" English numerals. "1" or an empty format gives plain
    /// digits, with null treated as empty, and anything else goes to the complex parser.
    /// </summary>
    public static string FormatNumberMaybeRoman(FRenderingContext rc, string number_format, int number)
    {
        if (number_format == null) number_format = string.Empty;
        var res = "";
        var cb = rc.getPageNumberFormatCallback();
        if (cb != null)
        {
            res = cb.Format(number_format, number);
        }
        else
        {
            FormatDiviner format_diviner = null;
            if ("i".Equals(number_format) || "I".Equals(number_format))
                format_diviner = new FormatDivinerRoman(number_format, number);
            else if ("e".Equals(number_format) || "E".Equals(number_format))
                format_diviner = new FormatDivinerEnglish(number_format, number);
            else
            {
                if ("1".Equals(number_format))
                    format_diviner = new FormatDivinerDefault(number);
                else if (number_format.Length == 0)
                    format_diviner = new FormatDivinerDefault(number);
                else
                    format_diviner = new FormatDivinerComplex(number_format, number, rc);
            }

            res = format_diviner.GetResult();
        }

        return res;
    }

    public static int intFromObject(object obj)
    {
        if (obj == null)
            return 0;
        return (int)obj;
    }

    /// <summary>
    /// Parses with NZFormat. Text that fails to parse is logged and yields 0, so the result alone
    /// cannot tell "0" from a failure.
    /// </summary>
    public static int intFromString(string str)
    {
        if (str == null)
            return 0;
        var res = 0;
        try
        {
            res = Convert.ToInt32(str, ByteHelper.NZFormat);
        }
        catch (Exception)
        {
            Logger.getLogger().warning("cannot parse \"" + str + "\"");
        }

        return res;
    }

    /// <summary>
    /// Only digits count, so "-5" is false, and an empty string is true since there is nothing to
    /// reject.
    /// </summary>
    public static bool isInt(string str)
    {
        if (str == null)
            return false;
        for (var i = 0; i < str.Length; i++)
        {
            if (!CharHelper.IsDigit(str[i]))
                return false;
        }

        return true;
    }

    public static string stringFromLong(long n)
    {
        return Convert.ToString(n, ByteHelper.NZFormat);
    }

    /// <summary>
    /// The object must be a boxed int; a boxed short does not unbox as int.
    /// </summary>
    public static int shortFromObject(object obj)
    {
        if (obj == null)
            return 0;
        return (int)obj;
    }
}
