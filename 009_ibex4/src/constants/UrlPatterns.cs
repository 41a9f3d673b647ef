/*
 * Regex texts for url(...) values; each captures the whole call as group 1 and the address as
 * group 2. RAW equals NO_QUOTES.
 */
namespace ibex4.constants {

    class UrlPatterns {
        public const string RAW                   = "(url\\((.+)\\))";
        public const string DOUBLE_QUOTES         = "(url\\(\\\"(.+)\\\"\\))";
        public const string SINGLE_QUOTES         = "(url\\(\\'(.+)\\'\\))";
        public const string NO_QUOTES             = "(url\\((.+)\\))";
        public const string REMOTE                = "http://|https://|ftp://";
    }
}
