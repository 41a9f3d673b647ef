/*
 * Retrieve-boundary values for marker retrieval: page, page sequence or whole document.
 */
using ibex4;
using ibex4.constants;

namespace ibex4.constants {
    internal class MarkerBoundaries {
        public const string DOCUMENT = "document";
        public const string PAGE = "page";
        public const string PAGE_SEQUENCE = "page-sequence";
    }
}
