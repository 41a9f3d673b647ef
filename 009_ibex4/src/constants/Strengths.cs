namespace ibex4.constants {
    /**
     * This class represents a variety of strengths.
     */
    internal class Strengths {
        /// <summary>
        /// ALWAYS and WIDOW_ORPHAN_LINK have the same value, so neither one ranks above the other.
        /// </summary>
        public const int ALWAYS = 999999;

        /**
         * The widow orphan xref yields the highest strength since 
         * paragaph readability is the highest constraint.
         */
        public const int WIDOW_ORPHAN_LINK = 999999;

        /// <summary>
        /// Zero means no constraint applies.
        /// </summary>
        public const int AUTO = 0;
    }
}
