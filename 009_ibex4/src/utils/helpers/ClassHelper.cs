/*
 * Reflection helpers on runtime types. sameClass is true only for two non-null objects of exactly
 * the same type, so a subclass never matches its base.
 */
using System;
using System.Reflection;

namespace ibex4.utils.helpers;

internal abstract class ClassHelper
{
    public static bool sameClass(object a, object b)
    {
        if (a == null) return false;
        if (b == null) return false;
        var atype = a.GetType();
        var btype = b.GetType();
        if (atype.Equals(btype)) return true;
        return false;
    }

    /// <summary>
    /// Builds a new instance through the type's public parameterless constructor and throws if
    /// there is none.
    /// </summary>
    public static object createObjectOfSameClass(object invoker)
    {
        var emptyArgs = new object[0];

        var invokerType = invoker.GetType();

        var emptyTypes = new Type[0];
        var constructor = invokerType.GetConstructor(emptyTypes);
        if (constructor == null)
            throw new Exception("error type '" + invokerType.Name +
                                "' does not have a no-argument constructor");

        return constructor.Invoke(emptyArgs);
    }
}
