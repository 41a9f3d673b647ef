/*
 * Sorts table cells left to right by lowest zero-based column; identical references compare equal,
 * and a null on either side sorts first.
 */
using ibex4.formattingobjects.tables;

namespace ibex4.utils;

class CellByStartColumnComparer : IComparer<FOTableCell>
{
    public int Compare(FOTableCell o1, FOTableCell o2)
    {
        if (o1 == o2)
        {
            return 0;
        }

        if (o1 == null || o2 == null)
        {
            return -1;
        }
        return o1.getColumnNumberLowestZeroBased() - o2.getColumnNumberLowestZeroBased();
    }
}
