/*
 * Holds a base count and an array of base records.
 */
namespace ibex4.fonts
{
    internal class BaseArray
    {
        public int BaseCount;
        public BaseRecord[] BaseRecords;
    }
}
