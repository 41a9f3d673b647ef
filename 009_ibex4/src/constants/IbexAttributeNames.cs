/*
 * Extension attribute names carrying the ibex: prefix, for anti-aliasing, page and image
 * subsampling settings.
 */
using ibex4;

namespace ibex4.constants {
    internal class IbexAttributeNames {
        public const string ANTI_ALIAS = "ibex:anti-alias";
        public const string PAGE = "ibex:page";
        public const string SUBSAMPLE_THRESHOLD = "ibex:subsample-threshold";
        public const string SUBSAMPLE_SAMPLE_SIZE = "ibex:subsample-size";
    }
}
