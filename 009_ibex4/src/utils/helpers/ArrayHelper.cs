/*
 * Linear search for an exact, case-sensitive string in an array; a null array or a null target
 * gives false.
 */
using System;

namespace ibex4.utils.helpers;

internal abstract class ArrayHelper
{
    public static bool contains(string[] array, string target)
    {
        if (array == null || target == null) return false;
        foreach (var cursor in array)
            if (target.Equals(cursor))
                return true;
        return false;
    }
}
