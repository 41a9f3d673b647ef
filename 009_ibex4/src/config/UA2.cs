/*
 * Holds process-wide rendering and logging defaults as static members: a minimum width string, a
 * default image quality, a default foreground color, and boolean switches that any code can change
 * at run time.
 */
using ibex4.exceptions;
using ibex4.licensing;
using ibex4.config;
using ibex4.interfaces;
using ibex4.parser;
using ibex4.logical;
using ibex4.logging;


namespace ibex4.config
{
    internal class UA2
    {
        public UA2() { }
        public static readonly string MinimumWidth = "1cm";

        public const int IMAGE_QUALITY_DEFAULT = 100;

        public static bool PreferColumnsSpannedOverWidthOnCells = true;
        public static bool SecurityEnableDigitalSigning = false;
        public static bool LinkToFirstPageOfIDBlockNotLast = true;
        public static bool LogFontRegistryDetails = false;

        public static readonly string DefaultForegroundColor = "black";
        public static bool LogFontMatchingProcess = false;
    }
}
