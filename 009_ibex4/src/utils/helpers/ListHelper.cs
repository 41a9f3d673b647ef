/*
 * Bulk copies between the project's list and map types. The list overload appends every source
 * element in order, keeping duplicates; the map overload copies each entry, overwriting the values
 * of keys already present.
 */
using ibex4.collections;
using ibex4.formattingobjects;

namespace ibex4.utils.helpers;

internal class ListHelper
{
    private ListHelper()
    {
    }

    public static void addAll(ExtendedList<object> addee, ExtendedList<object> source)
    {
        for (var i = (System.Collections.IEnumerator)source.GetEnumerator(); i.MoveNext();)
            addee.push_back(i.Current);
    }

    public static void addAll(ExtendedMap<object, object> addee, ExtendedMap<object, object> source)
    {
        foreach (var cursor in source) addee[cursor.Key] = cursor.Value;
    }
}
