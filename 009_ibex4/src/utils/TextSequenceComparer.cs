/*
 * Sorts items by ascending sub-priority, so 3 comes before 7 since 3 - 7 = -4. Identical
 * references and items lacking IHasSubPriority compare equal.
 */
using ibex4.interfaces;

namespace ibex4.utils;

class TextSequenceComparer : IComparer<object>
{
    public int Compare(object o1, object o2)
    {
        if (o1 == o2)
        {
            return 0;
        }
        int result = 0;
        IHasSubPriority h1 = o1 as IHasSubPriority;
        IHasSubPriority h2 = o2 as IHasSubPriority;

        if (h1 == null || h2 == null)
        {
            return result;
        }
        int i1 = h1.getSubPriority();
        int i2 = h2.getSubPriority();
        result = i1 - i2;
        return result;

    }
}
