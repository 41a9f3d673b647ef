/*
 * Groups integer character-set identifiers as constants on an abstract class that is never
 * instantiated. Type1PFMFile.translate switches on these values to choose a code-page table for
 * the dfCharSet byte read from a PFM header.
 */
using ibex4.collections;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.logging;
namespace ibex4.fonts
{
    internal abstract class CodePages
    {
        /// <summary>
        /// The dfCharSet value is read as a single byte, so each of these constants fits in the
        /// range 0 to 255.
        /// </summary>
        public const int ANSI_CHARSET = 0;
        public const int DEFAULT_CHARSET = 1;
        public const int SYMBOL_CHARSET = 2;
        public const int HEBREW_CHARSET = 177;
        public const int ARABIC_CHARSET = 178;
        public const int GREEK_CHARSET = 161;
        public const int TURKISH_CHARSET = 162;
        public const int VIETNAMESE_CHARSET = 163;
        public const int THAI_CHARSET = 222;
        public const int EASTEUROPE_CHARSET = 238;
        public const int RUSSIAN_CHARSET = 204;
        public const int BALTIC_CHARSET = 186;

        private static ExtendedMap<object, object> _char_sets_to_code_pages = new ExtendedMap<object, object>();
    }
}
