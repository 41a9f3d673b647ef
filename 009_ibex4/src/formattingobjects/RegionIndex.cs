namespace ibex4.formattingobjects
{
    /// <summary>
    /// an array of indexed static region FOs.  Which index is which static region is
    /// BEFORE, AFTER, START, END, and there is one of each.
    /// </summary>

    internal class RegionIndex
    {
        /// <summary>
        /// Negative values mark regions that do not use a slot in the static region array; 0 to 3
        /// index that array.
        /// </summary>
        public const int BODIES = -1;
        public const int EXTENSION_START = -2;
        public const int EXTENSION_END = -3;

        public const int BEFORE = 0;
        public const int AFTER = 1;
        public const int START = 2;
        public const int END = 3;
        public const int COUNT = 4;

        private RegionIndex(){}
    }
}
