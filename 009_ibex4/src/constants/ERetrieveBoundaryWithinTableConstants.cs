/*
 * Holds the three string values of the retrieve-boundary-within-table property as static fields.
 */
using ibex4;

namespace ibex4.constants {
    internal class ERetrieveBoundaryWithinTableConstants {
        public static readonly string TABLE = "table";
        public static readonly string TABLE_FRAGMENT = "table-fragment";
        public static readonly string PAGE = "page";
    }
}
