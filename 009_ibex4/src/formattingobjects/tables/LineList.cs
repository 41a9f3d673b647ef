using ibex4.collections;

namespace ibex4.formattingobjects.tables
{
    /// <summary>
    /// Used when measuring areas for table cells
    /// </summary>
    internal class LineList : ExtendedList<object>
    {
        /// <summary>
        /// An ExtendedList subclass whose type marks which lists hold measured cell lines.
        /// </summary>
        public LineList() {}
    }
}
