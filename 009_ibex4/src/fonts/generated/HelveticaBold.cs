/*
 * Supplies fixed metrics for a bold, slanted sans-serif standard font to the LogicalStandardFont
 * base: a width table indexed by character code, a list of kerning adjustments, vertical metrics
 * and name strings. The static constructor fills the shared 256-entry width table once, before any
 * static member or instance is used. The instance constructor then passes every kerning triple to
 * setKerningX, so each new object gets the same kerning set. getWidthOf and getSupportsCodePoint
 * read only that width table: codes outside 32..255, and codes whose width is still zero, give 0
 * and false.
 */
namespace ibex4.fonts.generated
{
    /// <summary>
    /// Every metric lives in static fields shared by all instances, so an entry written to widths
    /// or a public constant affects every object of this type at once.
    /// </summary>
    class HelveticaBold: LogicalStandardFont
    {
        /// <summary>
        /// Lowest code accepted by the range checks; codes 0 through 31 have slots in widths but
        /// are never read.
        /// </summary>
        private static int mincharCode = 32;

        /// <summary>
        /// Equals widths.Length - 1, and that is what keeps widths[ch] in bounds once a code passes
        /// the range checks; a larger value here without a larger array would make reads above 255
        /// throw IndexOutOfRangeException.
        /// </summary>
        private static int maxcharCode = 255;

        /// <summary>
        /// Same 1000-unit scale as the widths table; getAscender returns it without applying any
        /// size.
        /// </summary>
        public static int ASCENDER = 718;

        /// <summary>
        /// Negative because it is measured below the baseline, so the span from descender to
        /// ascender is 718 - (-207) = 925 units.
        /// </summary>
        public static int DESCENDER = -207;

        public static int XHEIGHT = 532;

        /// <summary>
        /// Has the same value as ASCENDER.
        /// </summary>
        public static int CAPHEIGHT = 718;

        /// <summary>
        /// Indexed directly by character code; C# fills a new int array with zeros, so any code the
        /// static constructor skips keeps width 0, and getSupportsCodePoint reports it unsupported.
        /// The field initializer runs before the static constructor body, so the array exists when
        /// the assignments start.
        /// </summary>
        private static int[] widths = new int[256];

        // kerning triples: first character, second character, adjustment
        private static readonly int[] kerningPairs =
        {
            'A', 'y', -30, 'A', 'w', -30, 'A', 'v', -40, 'A', 'u', -30, 'A', 'Y', -110, 'A', 'W', -60, 'A', 'V', -80,
            'A', 'U', -50, 'A', 'T', -90, 'A', 'Q', -40, 'A', 'O', -40, 'A', 'G', -50, 'A', 'C', -40,
            'B', 'U', -10, 'B', 'A', -30,
            'D', '.', -30, 'D', ',', -30, 'D', 'Y', -70, 'D', 'W', -40, 'D', 'V', -40, 'D', 'A', -40,
            'F', '.', -100, 'F', ',', -100, 'F', 'a', -20, 'F', 'A', -80,
            'J', 'u', -20, 'J', '.', -20, 'J', ',', -20, 'J', 'A', -20,
            'K', 'y', -40, 'K', 'u', -30, 'K', 'o', -35, 'K', 'e', -15, 'K', 'O', -30,
            'L', 'y', -30, 'L', '\u0092', -140, 'L', '\u0094', -140, 'L', 'Y', -120, 'L', 'W', -80, 'L', 'V', -110, 'L', 'T', -90,
            'O', '.', -40, 'O', ',', -40, 'O', 'Y', -70, 'O', 'X', -50, 'O', 'W', -50, 'O', 'V', -50, 'O', 'T', -40, 'O', 'A', -50,
            'P', '.', -120, 'P', 'o', -40, 'P', 'e', -30, 'P', ',', -120, 'P', 'a', -30, 'P', 'A', -100,
            'Q', '.', 20, 'Q', ',', 20, 'Q', 'U', -10,
            'R', 'Y', -50, 'R', 'W', -40, 'R', 'V', -50, 'R', 'U', -20, 'R', 'T', -20, 'R', 'O', -20,
            'T', 'y', -60, 'T', 'w', -60, 'T', 'u', -90, 'T', ';', -40, 'T', 'r', -80, 'T', '.', -80, 'T', 'o', -80,
            'T', '-', -120, 'T', 'e', -60, 'T', ',', -80, 'T', ':', -40, 'T', 'a', -80, 'T', 'O', -40, 'T', 'A', -90,
            'U', '.', -30, 'U', ',', -30, 'U', 'A', -50,
            'V', 'u', -60, 'V', ';', -40, 'V', '.', -120, 'V', 'o', -90, 'V', '-', -80, 'V', 'e', -50, 'V', ',', -120,
            'V', ':', -40, 'V', 'a', -60, 'V', 'O', -50, 'V', 'G', -50, 'V', 'A', -80,
            'W', 'y', -20, 'W', 'u', -45, 'W', ';', -10, 'W', '.', -80, 'W', 'o', -60, 'W', '-', -40, 'W', 'e', -35,
            'W', ',', -80, 'W', ':', -10, 'W', 'a', -40, 'W', 'O', -20, 'W', 'A', -60,
            'Y', 'u', -100, 'Y', ';', -50, 'Y', '.', -100, 'Y', 'o', -100, 'Y', 'e', -80, 'Y', ',', -100, 'Y', ':', -50,
            'Y', 'a', -90, 'Y', 'O', -70, 'Y', 'A', -110,
            'a', 'y', -20, 'a', 'w', -15, 'a', 'v', -15, 'a', 'g', -10,
            'b', 'y', -20, 'b', 'v', -20, 'b', 'u', -20, 'b', 'l', -10,
            'c', 'y', -10, 'c', 'l', -20, 'c', 'k', -20, 'c', 'h', -10,
            ':', ' ', -40,
            ',', ' ', -40, ',', '\u0092', -120, ',', '\u0094', -120,
            'd', 'y', -15, 'd', 'w', -15, 'd', 'v', -15, 'd', 'd', -10,
            'e', 'y', -15, 'e', 'x', -15, 'e', 'w', -15, 'e', 'v', -15, 'e', '.', 20, 'e', ',', 10,
            'f', '\u0092', 30, 'f', '\u0094', 30, 'f', '.', -10, 'f', 'o', -20, 'f', 'e', -10, 'f', ',', -10,
            'g', 'g', -10, 'g', 'e', 10,
            'h', 'y', -20,
            'k', 'o', -15,
            'l', 'y', -15, 'l', 'w', -15,
            'm', 'y', -30, 'm', 'u', -20,
            'n', 'y', -20, 'n', 'v', -40, 'n', 'u', -10,
            'o', 'y', -20, 'o', 'x', -30, 'o', 'w', -15, 'o', 'v', -20,
            'p', 'y', -15,
            '.', ' ', -40, '.', '\u0092', -120, '.', '\u0094', -120,
            '\u0094', ' ', -80,
            '\u0091', '\u0091', -46,
            '\u0092', 'v', -20, '\u0092', ' ', -80, '\u0092', 's', -60, '\u0092', 'r', -40, '\u0092', '\u0092', -46,
            '\u0092', 'l', -20, '\u0092', 'd', -80,
            'r', 'y', 10, 'r', 'v', 10, 'r', 't', 20, 'r', 's', -15, 'r', 'q', -20, 'r', '.', -60, 'r', 'o', -20,
            'r', '-', -20, 'r', 'g', -15, 'r', 'd', -20, 'r', ',', -60, 'r', 'c', -20,
            's', 'w', -15,
            ';', ' ', -40,
            ' ', '\u0091', -60, ' ', '\u0093', -80, ' ', 'Y', -120, ' ', 'W', -80, ' ', 'V', -80, ' ', 'T', -100,
            'v', '.', -80, 'v', 'o', -30, 'v', ',', -80, 'v', 'a', -20,
            'w', '.', -40, 'w', 'o', -20, 'w', ',', -40,
            'x', 'e', -10,
            'y', '.', -80, 'y', 'o', -25, 'y', 'e', -10, 'y', ',', -80, 'y', 'a', -30,
            'z', 'e', 10,
        };

        public override int getAscender()
        {
            return ASCENDER;
        }

        public override int getDescender()
        {
            return DESCENDER;
        }

        /// <summary>
        /// Multiplies the stored width by size and truncates toward zero through the int cast: for
        /// example, 'W' (0x57, width 944) gives 11328 at size 12, 472 at size 0.5, and 0 at size
        /// 0.001 because 0.944 truncates to 0.
        /// </summary>
        public override int getWidthOf(int ch, int glyphIndex, float size)
        {
            // The check happens before any indexing, so negative codes and codes above 255 return
            // 0 and never throw.
            if (ch < mincharCode || ch > maxcharCode)
            {
                return 0;
            }
            return (int)(widths[ch] * size);
        }

        /// <summary>
        /// Returns the hyphenated base font name; only its suffix differs from the name returned by
        /// the upright bold class.
        /// </summary>
        public override string getBaseFont()
        {
            return "Helvetica-Bold";
        }

        static HelveticaBold()
        {
            (widths)[0x20] = 278;
            (widths)[0x21] = 333;
            (widths)[0x22] = 474;
            (widths)[0x23] = 556;
            (widths)[0x24] = 556;
            (widths)[0x25] = 889;
            (widths)[0x26] = 722;
            (widths)[0x92] = 278;
            (widths)[0x28] = 333;
            (widths)[0x29] = 333;
            (widths)[0x2a] = 389;
            (widths)[0x2b] = 584;
            (widths)[0x2c] = 278;
            (widths)[0x2d] = 333;
            (widths)[0x2e] = 278;
            (widths)[0x2f] = 278;
            (widths)[0x30] = 556;
            (widths)[0x31] = 556;
            (widths)[0x32] = 556;
            (widths)[0x33] = 556;
            (widths)[0x34] = 556;
            (widths)[0x35] = 556;
            (widths)[0x36] = 556;
            (widths)[0x37] = 556;
            (widths)[0x38] = 556;
            (widths)[0x39] = 556;
            (widths)[0x3a] = 333;
            (widths)[0x3b] = 333;
            (widths)[0x3c] = 584;
            (widths)[0x3d] = 584;
            (widths)[0x3e] = 584;
            (widths)[0x3f] = 611;
            (widths)[0x40] = 975;
            (widths)[0x41] = 722;
            (widths)[0x42] = 722;
            (widths)[0x43] = 722;
            (widths)[0x44] = 722;
            (widths)[0x45] = 667;
            (widths)[0x46] = 611;
            (widths)[0x47] = 778;
            (widths)[0x48] = 722;
            (widths)[0x49] = 278;
            (widths)[0x4a] = 556;
            (widths)[0x4b] = 722;
            (widths)[0x4c] = 611;
            (widths)[0x4d] = 833;
            (widths)[0x4e] = 722;
            (widths)[0x4f] = 778;
            (widths)[0x50] = 667;
            (widths)[0x51] = 778;
            (widths)[0x52] = 722;
            (widths)[0x53] = 667;
            (widths)[0x54] = 611;
            (widths)[0x55] = 722;
            (widths)[0x56] = 667;
            (widths)[0x57] = 944;
            (widths)[0x58] = 667;
            (widths)[0x59] = 667;
            (widths)[0x5a] = 611;
            (widths)[0x5b] = 333;
            (widths)[0x5c] = 278;
            (widths)[0x5d] = 333;
            (widths)[0x5e] = 584;
            (widths)[0x5f] = 556;
            (widths)[0x91] = 278;
            (widths)[0x61] = 556;
            (widths)[0x62] = 611;
            (widths)[0x63] = 556;
            (widths)[100] = 611;
            (widths)[0x65] = 556;
            (widths)[0x66] = 333;
            (widths)[0x67] = 611;
            (widths)[0x68] = 611;
            (widths)[0x69] = 278;
            (widths)[0x6a] = 278;
            (widths)[0x6b] = 556;
            (widths)[0x6c] = 278;
            (widths)[0x6d] = 889;
            (widths)[0x6e] = 611;
            (widths)[0x6f] = 611;
            (widths)[0x70] = 611;
            (widths)[0x71] = 611;
            (widths)[0x72] = 389;
            (widths)[0x73] = 556;
            (widths)[0x74] = 333;
            (widths)[0x75] = 611;
            (widths)[0x76] = 556;
            (widths)[0x77] = 778;
            (widths)[0x78] = 556;
            (widths)[0x79] = 556;
            (widths)[0x7a] = 500;
            (widths)[0x7b] = 389;
            (widths)[0x7c] = 280;
            (widths)[0x7d] = 389;
            (widths)[0x7e] = 584;
            (widths)[0xa1] = 333;
            (widths)[0xa2] = 556;
            (widths)[0xa3] = 556;
            (widths)[0xa5] = 556;
            (widths)[0x83] = 556;
            (widths)[0xa7] = 556;
            (widths)[0xa4] = 556;
            (widths)[0x27] = 238;
            (widths)[0x93] = 500;
            (widths)[0xab] = 556;
            (widths)[0x8b] = 333;
            (widths)[0x9b] = 333;
            (widths)[150] = 556;
            (widths)[0x86] = 556;
            (widths)[0x87] = 556;
            (widths)[0xb7] = 278;
            (widths)[0xb6] = 556;
            (widths)[0x95] = 350;
            (widths)[130] = 278;
            (widths)[0x84] = 500;
            (widths)[0x94] = 500;
            (widths)[0xbb] = 556;
            (widths)[0x85] = 1000;
            (widths)[0x89] = 1000;
            (widths)[0xbf] = 611;
            (widths)[0x60] = 333;
            (widths)[180] = 333;
            (widths)[0x88] = 333;
            (widths)[0x98] = 333;
            (widths)[0xaf] = 333;
            (widths)[0xa8] = 333;
            (widths)[0xb0] = 333;
            (widths)[0xb8] = 333;
            (widths)[0x97] = 1000;
            (widths)[0xc6] = 1000;
            (widths)[170] = 370;
            (widths)[0xd8] = 778;
            (widths)[0x8c] = 1000;
            (widths)[0xba] = 365;
            (widths)[0xe6] = 889;
            (widths)[0xf8] = 611;
            (widths)[0x9c] = 944;
            (widths)[0xdf] = 611;
            (widths)[0x8e] = 611;
            (widths)[0xe7] = 556;
            (widths)[0xff] = 556;
            (widths)[0xe3] = 556;
            (widths)[0xee] = 278;
            (widths)[0xb3] = 333;
            (widths)[0xea] = 556;
            (widths)[0xfe] = 611;
            (widths)[0xe8] = 556;
            (widths)[0xb2] = 333;
            (widths)[0xe9] = 556;
            (widths)[0xf5] = 611;
            (widths)[0xc1] = 722;
            (widths)[0xf4] = 611;
            (widths)[0xfd] = 556;
            (widths)[0xfc] = 611;
            (widths)[190] = 834;
            (widths)[0xe2] = 556;
            (widths)[0xd0] = 722;
            (widths)[0xeb] = 556;
            (widths)[0xf9] = 611;
            (widths)[0x99] = 1000;
            (widths)[0xf2] = 611;
            (widths)[0x9a] = 556;
            (widths)[0xcf] = 278;
            (widths)[250] = 611;
            (widths)[0xe0] = 556;
            (widths)[0xf1] = 611;
            (widths)[0xe5] = 556;
            (widths)[0x9e] = 500;
            (widths)[0xce] = 278;
            (widths)[0xd1] = 722;
            (widths)[0xfb] = 611;
            (widths)[0xca] = 667;
            (widths)[0xcd] = 278;
            (widths)[0xc7] = 722;
            (widths)[0xd6] = 778;
            (widths)[0x8a] = 667;
            (widths)[0xcb] = 667;
            (widths)[0xcc] = 278;
            (widths)[0xe4] = 556;
            (widths)[210] = 778;
            (widths)[200] = 667;
            (widths)[0x9f] = 667;
            (widths)[0xae] = 737;
            (widths)[0xd5] = 778;
            (widths)[0xbc] = 834;
            (widths)[0xd9] = 722;
            (widths)[0xdb] = 722;
            (widths)[0xde] = 667;
            (widths)[0xf7] = 584;
            (widths)[0xc3] = 722;
            (widths)[0xda] = 722;
            (widths)[0xd4] = 778;
            (widths)[0xac] = 584;
            (widths)[0xc5] = 722;
            (widths)[0xef] = 278;
            (widths)[0xed] = 278;
            (widths)[0xe1] = 556;
            (widths)[0xb1] = 584;
            (widths)[0xd7] = 584;
            (widths)[220] = 722;
            (widths)[0xb9] = 333;
            (widths)[0xc9] = 667;
            (widths)[0xc2] = 722;
            (widths)[0xa9] = 737;
            (widths)[0xc0] = 722;
            (widths)[0xf6] = 611;
            (widths)[0xf3] = 611;
            (widths)[0xb0] = 400;
            (widths)[0xec] = 278;
            (widths)[0xb5] = 611;
            (widths)[0xd3] = 778;
            (widths)[240] = 611;
            (widths)[0xc4] = 722;
            (widths)[0xdd] = 667;
            (widths)[0xa6] = 280;
            (widths)[0xbd] = 834;
        }

        public HelveticaBold()
        {
            setUniqueName("HeBo");
            for (int i = 0; i < kerningPairs.Length; i += 3)
            {
                setKerningX((char)kerningPairs[i], (char)kerningPairs[i + 1], kerningPairs[i + 2]);
            }
        }

        public override string getWindowsName()
        {
            return "helvetica";
        }

        public override bool getSupportsCodePoint(int code_point)
        {
            return code_point >= mincharCode && code_point <= maxcharCode && widths[code_point] != 0;
        }

        public override bool getWindowsIsBold()
        {
            return true;
        }

        public override bool getWindowsIsItalic()
        {
            return false;
        }
    }
}
