/*
 * Character tests where, unlike Char.IsWhiteSpace, the non-breaking space U+00A0 does not count as
 * whitespace.
 */
using System;

namespace ibex4.utils.helpers;

internal class CharHelper
{
    public static bool IsWhiteSpace(char c)
    {
        if (c == '\u00A0')
            return false;
        return Char.IsWhiteSpace(c);
    }

    public static bool IsDigit(char c)
    {
        return Char.IsDigit(c);
    }
}
