namespace ibex4.constants {
    /// <summary>
    ///     Class with constants for some unicode code points.
    /// </summary>
    internal class Unicode {
        /// <summary>
        ///     With respect to surrogates, the Unicode Standard has divided the surrogate 
        ///     range into two sub-ranges: high surrogates and low surrogates. 
        /// </summary>
        public const int SURROGATE_HIGH_RANGE_START = 0xD800;

        /// <summary>
        ///     Read the SURROGATE_HIGH_RANGE_START comment for details.
        /// </summary>
        public const int SURROGATE_HIGH_RANGE_END = 0xDBFF;

        /// <summary>
        ///     Read the SURROGATE_HIGH_RANGE_START comment for details.
        /// </summary>
        public const int SURROGATE_LOW_RANGE_START = 0xDC00;

        /// <summary>
        ///     Read the SURROGATE_HIGH_RANGE_START comment for details.
        /// </summary>
        public const int SURROGATE_LOW_RANGE_END = 0xDFFF;

        /// <summary>
        /// A non-breaking space keeps the words on each side of it together.
        /// </summary>
        public const char        NON_BREAKING_SPACE = '\u00A0';
        public const char        TAB                  = '\u0009';
        public const char        LINEFEED             = '\u000A';

        public const char        CARRIAGE_RETURN      = '\u000D';

        /// <summary>
        /// The Unicode hyphen and the ASCII hyphen are different characters, so checks for a hyphen
        /// must test both.
        /// </summary>
        public const char UNICODE_HYPHEN = '\u2010';
        public const char ASCII_HYPHEN = '-';
        /// <summary>
        /// A soft hyphen marks a place where a word may break and is shown only if a break happens
        /// there.
        /// </summary>
        public const char        SOFT_HYPHEN          = '\u00AD';
        public const char        SPACE                = '\u0020';
        /// <summary>
        /// These are Unicode separators and are different from LINEFEED.
        /// </summary>
        public const char        UNICODE_LINE_BREAK         = '\u2028';

        public const char UNICODE_PARAGRAPH_SEPARATOR = '\u2029';
        
        public const char        ZERO_WIDTH_SPACE           = '\u200B';
        /// <summary>
        /// U+2060 is the word joiner; it prevents a break and adds no width.
        /// </summary>
        public const char        ZERO_WIDTH_NON_BREAKING_SPACE = '\u2060';

        /// <summary>
        /// The comma and period are the characters used for string alignment.
        /// </summary>
        public const char COMMA               = ',';
        public const char AMPERSAND           = '&';
        public const char LESS_THAN           = '<';
        public const char GREATER_THAN        = '>';

        public const char PERIOD              = '.';
        
        public const char LRM                 = '\u200E'; // LEFT-TO-RIGHT MARK
        public const char RLM                 = '\u200F'; // RIGHT-TO-LEFT MARK
        public const char LRE                 = '\u202A'; // LEFT-TO-RIGHT EMBEDDING
        public const char RLE                 = '\u202B'; // RIGHT-TO-LEFT EMBEDDING
        /// <summary>
        /// The name PDF here means pop directional formatting, not the output format.
        /// </summary>
        public const char PDF                 = '\u202C'; // POP DIRECTIONAL FORMATTING
        public const char LRO                 = '\u202D'; // LEFT-TO-RIGHT OVERRIDE
        public const char RLO                 = '\u202E'; // RIGHT-TO-LEFT OVERRIDE
        
        /// <summary>
        /// MIN and MAX cover the embedding and override controls U+202A to U+202E. LRM and RLM fall
        /// outside this range.
        /// </summary>
        public const char BIDI_CONTROL_CODE_MIN = '\u202A';
        public const char BIDI_CONTROL_CODE_MAX = '\u202E';
        
        public const char COMBINING_GRAPHEME_JOINER = '\u034F';
        /// <summary>
        /// CGJ is a short alias for the same character.
        /// </summary>
        public const char CGJ                 = COMBINING_GRAPHEME_JOINER;

        /// <summary>
        ///     Unicode planes 15 and 16 : Private Use Area (PUA). 
        ///     See http://www.unicode.org/unicode/reports/tr27/#supplementaryPUA
        /// </summary>
        public const int SUPPLEMENTARY_PRIVATE_USE_AREA_PLANES_START = 0x0100000;

        /// <summary>
        ///     Read the SUPPLEMENTARY_PRIVATE_USE_AREA_PLANES_START comment for details.
        /// </summary>
        public const int SUPPLEMENTARY_PRIVATE_USE_AREA_PLANES_END = 0x010FFFF;
    
        /// <summary>
        /// Stored as an int, unlike the other characters, which are stored as char.
        /// </summary>
        public const int EN_DASH                   = 0x2013;
    }
}
