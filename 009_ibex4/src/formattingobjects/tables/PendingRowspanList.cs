/*
 * A list of pending rowspans with an emptiness test that treats null as empty, and a Clone that
 * clones each entry so a copy's entries are separate objects.
 */
using ibex4.collections;
using ibex4.logging;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.formattingobjects.tables
{
    internal sealed class PendingRowspanList : ExtendedList<PendingRowspan>, ICloneable
    {
        public static bool empty(PendingRowspanList other)
        {
            if (other == null)
                return true;
            return other.Count == 0;
        }

        public override Object Clone()
        {
            PendingRowspanList new_one = new PendingRowspanList();

            foreach(ICloneable c in this)
            {
                new_one.push_back((PendingRowspan)c.Clone());
            }

            return new_one;
        }
    }
}
