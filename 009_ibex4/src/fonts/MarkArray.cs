/*
 * Holds a mark count plus arrays of class values, anchor offsets and anchor tables.
 */
namespace ibex4.fonts
{
    internal class MarkArray
    {
        public int MarkCount;
        public int[] Classs;
        public int[] AnchorTableOffset;
        public AnchorTable[] AnchorTables;
    }
}
