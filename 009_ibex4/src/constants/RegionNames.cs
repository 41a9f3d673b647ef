using ibex4;

namespace ibex4.constants {

    /// <summary>
    ///     This class provides the set of region names used by FO.
    /// </summary>
    internal abstract class RegionNames {
        /// <summary>
        /// These must agree with EFlowMapRegionNames, which repeats the same strings.
        /// </summary>
        public static readonly string XSL_REGION_BODY = "xsl-region-body";
        public static readonly string XSL_REGION_BEFORE = "xsl-region-before";
        public static readonly string XSL_REGION_AFTER = "xsl-region-after";
        public static readonly string XSL_REGION_START = "xsl-region-start";
        public static readonly string XSL_REGION_END = "xsl-region-end";

        /// <summary>
        ///     The region name for a before float separator.
        ///     There is no renderer for this region.  
        /// </summary>
        public readonly static string XSL_BEFORE_FLOAT_SEPARATOR = "xsl-before-float-separator";

        /// <summary>
        ///     The region name for a footnote separator.  
        /// There is no actual 'designated' region with this name; it is merely a placeholder
        /// to help identify locations in the logical object tree where a footnote separation exists.
        /// </summary>
        public readonly static string XSL_FOOTNOTE_SEPARATOR = "xsl-footnote-separator";

        /// <summary>
        ///     The region name for the start extension.  
        /// </summary>
        public readonly static string XSL_REGION_EXTENSION_START = "xsl-region-extension-start";

        /// <summary>
        ///     The region name for the end extension.  
        /// </summary>
        public readonly static string XSL_REGION_EXTENSION_END = "xsl-region-extension-end";
    }
}
