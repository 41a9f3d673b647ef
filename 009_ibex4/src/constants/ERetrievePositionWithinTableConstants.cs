/*
 * Holds the four retrieve-position-within-table strings; the starting and ending values carry no
 * within suffix, unlike those in MarkerPositions and TableMarkerPositions.
 */
using ibex4;

namespace ibex4.constants {
    internal class ERetrievePositionWithinTableConstants {
        public static readonly string FIRST_STARTING = "first-starting";
        public static readonly string FIRST_INCLUDING_CARRYOVER = "first-including-carryover";
        public static readonly string LAST_STARTING = "last-starting";
        public static readonly string LAST_ENDING = "last-ending";
    }
}
