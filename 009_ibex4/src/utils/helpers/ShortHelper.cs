/*
 * Returns the larger of two shorts, and b when they are equal.
 */
namespace ibex4.utils.helpers;

internal class ShortHelper
{
    private ShortHelper()
    {
    }

    public static short Max(short a, short b)
    {
        if (a > b)
            return a;
        return b;
    }
}
