/*
 * Null-tolerant string utilities for emptiness tests, splitting, case mapping and trimming known
 * prefixes or suffixes. Most of them accept null and return null, 0, false or a default instead of
 * throwing.
 */
using System;
using System.Text;

namespace ibex4.utils.helpers;

internal class StringHelper
{
    private StringHelper()
    {
    }

    public static bool empty(string s)
    {
        return s == null || s.Length == 0;
    }

    public static bool empty(char[] arry)
    {
        return arry == null || arry.Length == 0;
    }

    /// <summary>
    /// Null or empty input yields a space rather than an exception.
    /// </summary>
    public static char first_char(string s)
    {
        if (empty(s))
            return ' ';
        return s[0];
    }

    /// <summary>
    /// Empty entries are kept: "a,,b" split on ',' gives "a", "", "b".
    /// </summary>
    public static string[] Split(string value, char[] seps)
    {
        if (value == null)
            return null;
        return value.Split(seps);
    }

    public static string[] Split(string value, char separator)
    {
        var seps = new[] { separator };
        return Split(value, seps);
    }

    public static int length(string value)
    {
        if (value == null)
            return 0;
        return value.Length;
    }

    /// <summary>
    /// Null and empty count as all spaces. Only U+0020 counts as a space, so a tab gives false.
    /// </summary>
    public static bool isAllSpaces(string str)
    {
        if (str == null || str.Length == 0)
            return true;
        for (var i = 0; i < str.Length; i++)
            if (' ' != str[i])
                return false;

        return true;
    }

    /// <summary>
    /// An empty str gives false even when ending is empty.
    /// </summary>
    public static bool endsWidth(string str, string ending)
    {
        if (str == null || str.Length == 0)
            return false;
        return str.EndsWith(ending);
    }

    public static string make(char c)
    {
        return new string(c, 1);
    }

    public static string make_ascii(byte[] bytes, int start_offset, int length)
    {
        return new string(Encoding.ASCII.GetChars(bytes, start_offset, length));
    }

    /// <summary>
    /// Code points above 0x20000 are returned unchanged; others are cased as a single char using
    /// the current culture.
    /// </summary>
    public static int getUppercaseCharacter(int ch)
    {
        if (ch > 0x20000)
            return ch;
        var cur = new string((char)ch, 1);
        return cur.ToUpper()[0];
    }

    public static int getLowercaseCharacter(int ch)
    {
        if (ch > 0x20000)
            return ch;
        var cur = new string((char)ch, 1);
        return cur.ToLower()[0];
    }

    /// <summary>
    /// Does not check that str begins with leading; it drops leading.Length characters, so a
    /// leading longer than str throws.
    /// </summary>
    public static string removeLeading(string str, string leading)
    {
        if (str == null || leading == null)
            return str;
        return str.Substring(leading.Length);
    }

    /// <summary>
    /// Also does not compare text: it drops trailing.Length characters, so ("12pt","pt") gives
    /// "12". It returns "" when trailing is as long as str or longer.
    /// </summary>
    public static string removeTrailing(string str, string trailing)
    {
        if (str == null || trailing == null)
            return str;
        if (trailing.Length >= str.Length)
            return "";
        return str.Substring(0, str.Length - trailing.Length);
    }

    public static string sub(string str, int start)
    {
        return str.Substring(start);
    }

    public static string sub(string str, int start, int len)
    {
        return str.Substring(start, len);
    }

    public static string removeLast(string str, string tail)
    {
        if (tail == null)
            return str;
        return removeLast(str, tail.Length);
    }

    /// <summary>
    /// Drops count characters from the end, returning "" when count is at least the string's
    /// length.
    /// </summary>
    public static string removeLast(string str, int count)
    {
        if (str == null)
            return str;
        if (str.Length <= count)
            return "";
        return str.Substring(0, str.Length - count);
    }
}
