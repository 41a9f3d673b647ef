/*
 * The four retrieve-position values for markers; only first-including-carryover lacks the
 * within-page suffix, and it equals the same-named value in TableMarkerPositions.
 */
using ibex4;
using ibex4.constants;

namespace ibex4.constants {
    internal class MarkerPositions {
        public const string FIRST_INCLUDING_CARRYOVER = "first-including-carryover";
        public const string LAST_STARTING_WITHIN_PAGE = "last-starting-within-page";
        public const string FIRST_STARTING_WITHIN_PAGE = "first-starting-within-page";
        public const string LAST_ENDING_WITHIN_PAGE = "last-ending-within-page";
    }
}
