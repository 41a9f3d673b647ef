/*
 * Sorts cited pages by ascending page number; identical references, nulls and objects that are not
 * cited pages compare equal.
 */
using ibex4.indexing;

namespace ibex4.utils;

class CitedPageComparer : IComparer<object>
{
    public int Compare(object o1, object o2)
    {
        if (o1 == o2)
            return 0;
        int result = 0;
        CitedPage cp1 = o1 as CitedPage;
        CitedPage cp2 = o2 as CitedPage;

        if (cp1 == null || cp2 == null)
			return result;
        return cp1.PageNumber.Value - cp2.PageNumber.Value;

    }
}
