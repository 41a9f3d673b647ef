/*
 * Holds an array of anchor tables beside an integer offset array.
 */
namespace ibex4.fonts
{
    internal class BaseRecord
    {
        internal AnchorTable[] AnchorTables;
        internal int[] AnchorTableOffsets;
    }
}
