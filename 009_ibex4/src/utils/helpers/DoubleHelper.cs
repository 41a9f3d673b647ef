/*
 * Parses doubles and unboxes objects: null gives 0, a boxed float is widened, and any type other
 * than double fails to unbox.
 */
namespace ibex4.utils.helpers;

internal class DoubleHelper
{
    public static double Parse(string s)
    {
        return double.Parse(s);
    }

    public static double doubleFromObject(object obj)
    {
        if (obj == null)
            return 0;
        if (obj is float)
            return (float)obj;
        return (double)obj;
    }
}
