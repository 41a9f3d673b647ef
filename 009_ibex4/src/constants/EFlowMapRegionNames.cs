/*
 * Lists the five XSL region names in a fixed array, body first, for lookup by index.
 */
using ibex4;

namespace ibex4.constants {
    internal class EFlowMapRegionNames {
        public static readonly string[] names = new string[]{
            "xsl-region-body",
            "xsl-region-before",
            "xsl-region-after",
            "xsl-region-start",
            "xsl-region-end"
        };
    }
}
