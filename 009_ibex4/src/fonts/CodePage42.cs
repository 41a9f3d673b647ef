using ibex4.collections;

namespace ibex4.fonts
{
    /// <summary>
    /// http://ftp.unicode.org/Public/MAPPINGS/VENDORS/ADOBE/symbol.txt
    /// </summary>
    public abstract class CodePage42
    {
        /// <summary>
        /// Keys are Unicode code points and values are byte positions in the classic symbol font
        /// encoding. Many ASCII positions hold Greek letters or math signs instead of the ASCII
        /// character.
        /// </summary>
        private static ExtendedMap<int, int> _unicode_to_glyph_index;

        /// <summary>
        /// The runtime runs this once, before the first lookup. Nothing below 0x20 is added, so
        /// control characters always return 0.
        /// </summary>
        static CodePage42()
        {

            _unicode_to_glyph_index = new ExtendedMap<int, int>();

            _unicode_to_glyph_index.Add(0x0020, 0x20);	//	#SPACE
            _unicode_to_glyph_index.Add(0x0021, 0x21);	//	#EXCLAMATION MARK
            // Byte 0x22 holds FOR ALL. The quotation mark U+0022 has no key and returns 0. The
            // same holds for 0x24, 0x27, 0x2A, 0x2D, 0x40, 0x5C, 0x5E, 0x60 and 0x7E, where the
            // ASCII code point is replaced by the symbol listed.
            _unicode_to_glyph_index.Add(0x2200, 0x22);	//	#FOR ALL
            _unicode_to_glyph_index.Add(0x0023, 0x23);	//	#NUMBER SIGN
            _unicode_to_glyph_index.Add(0x2203, 0x24);	//	#THERE EXISTS
            _unicode_to_glyph_index.Add(0x0025, 0x25);	//	#PERCENT SIGN
            _unicode_to_glyph_index.Add(0x0026, 0x26);	//	#AMPERSAND
            _unicode_to_glyph_index.Add(0x220D, 0x27);	//	#SMALL CONTAINS AS MEMBER
            _unicode_to_glyph_index.Add(0x0028, 0x28);	//	#LEFT PARENTHESIS
            _unicode_to_glyph_index.Add(0x0029, 0x29);	//	#RIGHT PARENTHESIS
            _unicode_to_glyph_index.Add(0x2217, 0x2A);	//	#ASTERISK OPERATOR
            _unicode_to_glyph_index.Add(0x002B, 0x2B);	//	#PLUS SIGN
            _unicode_to_glyph_index.Add(0x002C, 0x2C);	//	#COMMA
            // A hyphen typed as U+002D returns 0. Only the minus sign U+2212 reaches byte 0x2D.
            _unicode_to_glyph_index.Add(0x2212, 0x2D);	//	#MINUS SIGN
            _unicode_to_glyph_index.Add(0x002E, 0x2E);	//	#FULL STOP
            _unicode_to_glyph_index.Add(0x002F, 0x2F);	//	#SOLIDUS
            _unicode_to_glyph_index.Add(0x0030, 0x30);	//	#DIGIT ZERO
            _unicode_to_glyph_index.Add(0x0031, 0x31);	//	#DIGIT ONE
            _unicode_to_glyph_index.Add(0x0032, 0x32);	//	#DIGIT TWO
            _unicode_to_glyph_index.Add(0x0033, 0x33);	//	#DIGIT THREE
            _unicode_to_glyph_index.Add(0x0034, 0x34);	//	#DIGIT FOUR
            _unicode_to_glyph_index.Add(0x0035, 0x35);	//	#DIGIT FIVE
            _unicode_to_glyph_index.Add(0x0036, 0x36);	//	#DIGIT SIX
            _unicode_to_glyph_index.Add(0x0037, 0x37);	//	#DIGIT SEVEN
            _unicode_to_glyph_index.Add(0x0038, 0x38);	//	#DIGIT EIGHT
            _unicode_to_glyph_index.Add(0x0039, 0x39);	//	#DIGIT NINE
            _unicode_to_glyph_index.Add(0x003A, 0x3A);	//	#COLON
            _unicode_to_glyph_index.Add(0x003B, 0x3B);	//	#SEMICOLON
            _unicode_to_glyph_index.Add(0x003C, 0x3C);	//	#LESS-THAN SIGN
            _unicode_to_glyph_index.Add(0x003D, 0x3D);	//	#EQUALS SIGN
            _unicode_to_glyph_index.Add(0x003E, 0x3E);	//	#GREATER-THAN SIGN
            _unicode_to_glyph_index.Add(0x003F, 0x3F);	//	#QUESTION MARK
            _unicode_to_glyph_index.Add(0x2245, 0x40);	//	#APPROXIMATELY EQUAL TO
            // Latin capital letters have no keys. Greek capitals take their places, following
            // Latin letter shapes rather than Greek alphabetical order. For example, alpha U+0391
            // gives 0x41 and chi U+03A7 gives 0x43.
            _unicode_to_glyph_index.Add(0x0391, 0x41);	//	#GREEK CAPITAL LETTER ALPHA
            _unicode_to_glyph_index.Add(0x0392, 0x42);	//	#GREEK CAPITAL LETTER BETA
            _unicode_to_glyph_index.Add(0x03A7, 0x43);	//	#GREEK CAPITAL LETTER CHI
            _unicode_to_glyph_index.Add(0x0394, 0x44);	//	#GREEK CAPITAL LETTER DELTA
            _unicode_to_glyph_index.Add(0x0395, 0x45);	//	#GREEK CAPITAL LETTER EPSILON
            _unicode_to_glyph_index.Add(0x03A6, 0x46);	//	#GREEK CAPITAL LETTER PHI
            _unicode_to_glyph_index.Add(0x0393, 0x47);	//	#GREEK CAPITAL LETTER GAMMA
            _unicode_to_glyph_index.Add(0x0397, 0x48);	//	#GREEK CAPITAL LETTER ETA
            _unicode_to_glyph_index.Add(0x0399, 0x49);	//	#GREEK CAPITAL LETTER IOTA
            _unicode_to_glyph_index.Add(0x03D1, 0x4A);	//	#GREEK THETA SYMBOL
            _unicode_to_glyph_index.Add(0x039A, 0x4B);	//	#GREEK CAPITAL LETTER KAPPA
            _unicode_to_glyph_index.Add(0x039B, 0x4C);	//	#GREEK CAPITAL LETTER LAMDA
            _unicode_to_glyph_index.Add(0x039C, 0x4D);	//	#GREEK CAPITAL LETTER MU
            _unicode_to_glyph_index.Add(0x039D, 0x4E);	//	#GREEK CAPITAL LETTER NU
            _unicode_to_glyph_index.Add(0x039F, 0x4F);	//	#GREEK CAPITAL LETTER OMICRON
            _unicode_to_glyph_index.Add(0x03A0, 0x50);	//	#GREEK CAPITAL LETTER PI
            _unicode_to_glyph_index.Add(0x0398, 0x51);	//	#GREEK CAPITAL LETTER THETA
            _unicode_to_glyph_index.Add(0x03A1, 0x52);	//	#GREEK CAPITAL LETTER RHO
            _unicode_to_glyph_index.Add(0x03A3, 0x53);	//	#GREEK CAPITAL LETTER SIGMA
            _unicode_to_glyph_index.Add(0x03A4, 0x54);	//	#GREEK CAPITAL LETTER TAU
            _unicode_to_glyph_index.Add(0x03A5, 0x55);	//	#GREEK CAPITAL LETTER UPSILON
            _unicode_to_glyph_index.Add(0x03C2, 0x56);	//	#GREEK SMALL LETTER FINAL SIGMA
            _unicode_to_glyph_index.Add(0x03A9, 0x57);	//	#GREEK CAPITAL LETTER OMEGA
            _unicode_to_glyph_index.Add(0x039E, 0x58);	//	#GREEK CAPITAL LETTER XI
            _unicode_to_glyph_index.Add(0x03A8, 0x59);	//	#GREEK CAPITAL LETTER PSI
            _unicode_to_glyph_index.Add(0x0396, 0x5A);	//	#GREEK CAPITAL LETTER ZETA
            _unicode_to_glyph_index.Add(0x005B, 0x5B);	//	#LEFT SQUARE BRACKET
            _unicode_to_glyph_index.Add(0x2234, 0x5C);	//	#THEREFORE
            _unicode_to_glyph_index.Add(0x005D, 0x5D);	//	#RIGHT SQUARE BRACKET
            _unicode_to_glyph_index.Add(0x22A5, 0x5E);	//	#UP TACK
            _unicode_to_glyph_index.Add(0x005F, 0x5F);	//	#LOW LINE
            // U+F8E5 is a private-use code point. It only matches if the text itself carries that
            // code point.
            _unicode_to_glyph_index.Add(0xF8E5, 0x60);	//	#RADICAL EXTENDER
            // Latin small letters also have no keys. Greek small letters take 0x61 to 0x7A in the
            // same Latin-shape order as the capitals.
            _unicode_to_glyph_index.Add(0x03B1, 0x61);	//	#GREEK SMALL LETTER ALPHA
            _unicode_to_glyph_index.Add(0x03B2, 0x62);	//	#GREEK SMALL LETTER BETA
            _unicode_to_glyph_index.Add(0x03C7, 0x63);	//	#GREEK SMALL LETTER CHI
            _unicode_to_glyph_index.Add(0x03B4, 0x64);	//	#GREEK SMALL LETTER DELTA
            _unicode_to_glyph_index.Add(0x03B5, 0x65);	//	#GREEK SMALL LETTER EPSILON
            _unicode_to_glyph_index.Add(0x03C6, 0x66);	//	#GREEK SMALL LETTER PHI
            _unicode_to_glyph_index.Add(0x03B3, 0x67);	//	#GREEK SMALL LETTER GAMMA
            _unicode_to_glyph_index.Add(0x03B7, 0x68);	//	#GREEK SMALL LETTER ETA
            _unicode_to_glyph_index.Add(0x03B9, 0x69);	//	#GREEK SMALL LETTER IOTA
            _unicode_to_glyph_index.Add(0x03D5, 0x6A);	//	#GREEK PHI SYMBOL
            _unicode_to_glyph_index.Add(0x03BA, 0x6B);	//	#GREEK SMALL LETTER KAPPA
            _unicode_to_glyph_index.Add(0x03BB, 0x6C);	//	#GREEK SMALL LETTER LAMDA
            _unicode_to_glyph_index.Add(0x03BC, 0x6D);	//	#GREEK SMALL LETTER MU
            _unicode_to_glyph_index.Add(0x03BD, 0x6E);	//	#GREEK SMALL LETTER NU
            _unicode_to_glyph_index.Add(0x03BF, 0x6F);	//	#GREEK SMALL LETTER OMICRON
            _unicode_to_glyph_index.Add(0x03C0, 0x70);	//	#GREEK SMALL LETTER PI
            _unicode_to_glyph_index.Add(0x03B8, 0x71);	//	#GREEK SMALL LETTER THETA
            _unicode_to_glyph_index.Add(0x03C1, 0x72);	//	#GREEK SMALL LETTER RHO
            _unicode_to_glyph_index.Add(0x03C3, 0x73);	//	#GREEK SMALL LETTER SIGMA
            _unicode_to_glyph_index.Add(0x03C4, 0x74);	//	#GREEK SMALL LETTER TAU
            _unicode_to_glyph_index.Add(0x03C5, 0x75);	//	#GREEK SMALL LETTER UPSILON
            _unicode_to_glyph_index.Add(0x03D6, 0x76);	//	#GREEK PI SYMBOL
            _unicode_to_glyph_index.Add(0x03C9, 0x77);	//	#GREEK SMALL LETTER OMEGA
            _unicode_to_glyph_index.Add(0x03BE, 0x78);	//	#GREEK SMALL LETTER XI
            _unicode_to_glyph_index.Add(0x03C8, 0x79);	//	#GREEK SMALL LETTER PSI
            _unicode_to_glyph_index.Add(0x03B6, 0x7A);	//	#GREEK SMALL LETTER ZETA
            _unicode_to_glyph_index.Add(0x007B, 0x7B);	//	#LEFT CURLY BRACKET
            _unicode_to_glyph_index.Add(0x007C, 0x7C);	//	#VERTICAL LINE
            _unicode_to_glyph_index.Add(0x007D, 0x7D);	//	#RIGHT CURLY BRACKET
            _unicode_to_glyph_index.Add(0x223C, 0x7E);	//	#TILDE OPERATOR
            // Bytes 0x7F to 0x9F get no entry, so the next value jumps to 0xA0.
            _unicode_to_glyph_index.Add(0x20AC, 0xA0);	//	#EURO SIGN
            _unicode_to_glyph_index.Add(0x03D2, 0xA1);	//	#GREEK UPSILON WITH HOOK SYMBOL
            _unicode_to_glyph_index.Add(0x2032, 0xA2);	//	#PRIME
            _unicode_to_glyph_index.Add(0x2264, 0xA3);	//	#LESS-THAN OR EQUAL TO
            _unicode_to_glyph_index.Add(0x2044, 0xA4);	//	#FRACTION SLASH
            _unicode_to_glyph_index.Add(0x221E, 0xA5);	//	#INFINITY
            _unicode_to_glyph_index.Add(0x0192, 0xA6);	//	#LATIN SMALL LETTER SCRIPT F
            _unicode_to_glyph_index.Add(0x2663, 0xA7);	//	#BLACK CLUB SUIT
            _unicode_to_glyph_index.Add(0x2666, 0xA8);	//	#BLACK DIAMOND SUIT
            _unicode_to_glyph_index.Add(0x2665, 0xA9);	//	#BLACK HEART SUIT
            _unicode_to_glyph_index.Add(0x2660, 0xAA);	//	#BLACK SPADE SUIT
            _unicode_to_glyph_index.Add(0x2194, 0xAB);	//	#LEFT RIGHT ARROW
            _unicode_to_glyph_index.Add(0x2190, 0xAC);	//	#LEFTWARDS ARROW
            _unicode_to_glyph_index.Add(0x2191, 0xAD);	//	#UPWARDS ARROW
            _unicode_to_glyph_index.Add(0x2192, 0xAE);	//	#RIGHTWARDS ARROW
            _unicode_to_glyph_index.Add(0x2193, 0xAF);	//	#DOWNWARDS ARROW
            _unicode_to_glyph_index.Add(0x00B0, 0xB0);	//	#DEGREE SIGN
            _unicode_to_glyph_index.Add(0x00B1, 0xB1);	//	#PLUS-MINUS SIGN
            _unicode_to_glyph_index.Add(0x2033, 0xB2);	//	#DOUBLE PRIME
            _unicode_to_glyph_index.Add(0x2265, 0xB3);	//	#GREATER-THAN OR EQUAL TO
            _unicode_to_glyph_index.Add(0x00D7, 0xB4);	//	#MULTIPLICATION SIGN
            _unicode_to_glyph_index.Add(0x221D, 0xB5);	//	#PROPORTIONAL TO
            _unicode_to_glyph_index.Add(0x2202, 0xB6);	//	#PARTIAL DIFFERENTIAL
            _unicode_to_glyph_index.Add(0x2022, 0xB7);	//	#BULLET
            _unicode_to_glyph_index.Add(0x00F7, 0xB8);	//	#DIVISION SIGN
            _unicode_to_glyph_index.Add(0x2260, 0xB9);	//	#NOT EQUAL TO
            _unicode_to_glyph_index.Add(0x2261, 0xBA);	//	#IDENTICAL TO
            _unicode_to_glyph_index.Add(0x2248, 0xBB);	//	#ALMOST EQUAL TO
            _unicode_to_glyph_index.Add(0x2026, 0xBC);	//	#HORIZONTAL ELLIPSIS
            // These extension pieces are separate glyphs for building tall brackets and bars. A
            // plain code point such as U+007C still maps only to 0x7C.
            _unicode_to_glyph_index.Add(0x23D0, 0xBD);	//	#VERTICAL LINE EXTENSION
            _unicode_to_glyph_index.Add(0x23AF, 0xBE);	//	#HORIZONTAL LINE EXTENSION
            _unicode_to_glyph_index.Add(0x21B5, 0xBF);	//	#DOWNWARDS ARROW WITH CORNER LEFTWARDS
            _unicode_to_glyph_index.Add(0x2135, 0xC0);	//	#ALEF SYMBOL
            _unicode_to_glyph_index.Add(0x2111, 0xC1);	//	#BLACK-LETTER CAPITAL I
            _unicode_to_glyph_index.Add(0x211C, 0xC2);	//	#BLACK-LETTER CAPITAL R
            _unicode_to_glyph_index.Add(0x2118, 0xC3);	//	#SCRIPT CAPITAL P
            _unicode_to_glyph_index.Add(0x2297, 0xC4);	//	#CIRCLED TIMES
            _unicode_to_glyph_index.Add(0x2295, 0xC5);	//	#CIRCLED PLUS
            _unicode_to_glyph_index.Add(0x2205, 0xC6);	//	#EMPTY SET
            _unicode_to_glyph_index.Add(0x2229, 0xC7);	//	#INTERSECTION
            _unicode_to_glyph_index.Add(0x222A, 0xC8);	//	#UNION
            _unicode_to_glyph_index.Add(0x2283, 0xC9);	//	#SUPERSET OF
            _unicode_to_glyph_index.Add(0x2287, 0xCA);	//	#SUPERSET OF OR EQUAL TO
            _unicode_to_glyph_index.Add(0x2284, 0xCB);	//	#NOT A SUBSET OF
            _unicode_to_glyph_index.Add(0x2282, 0xCC);	//	#SUBSET OF
            _unicode_to_glyph_index.Add(0x2286, 0xCD);	//	#SUBSET OF OR EQUAL TO
            _unicode_to_glyph_index.Add(0x2208, 0xCE);	//	#ELEMENT OF
            _unicode_to_glyph_index.Add(0x2209, 0xCF);	//	#NOT AN ELEMENT OF
            _unicode_to_glyph_index.Add(0x2220, 0xD0);	//	#ANGLE
            _unicode_to_glyph_index.Add(0x2207, 0xD1);	//	#NABLA
            _unicode_to_glyph_index.Add(0x00AE, 0xD2);	//	#REGISTERED SIGN
            _unicode_to_glyph_index.Add(0x00A9, 0xD3);	//	#COPYRIGHT SIGN
            _unicode_to_glyph_index.Add(0x2122, 0xD4);	//	#TRADE MARK SIGN
            _unicode_to_glyph_index.Add(0x220F, 0xD5);	//	#N-ARY PRODUCT
            _unicode_to_glyph_index.Add(0x221A, 0xD6);	//	#SQUARE ROOT
            _unicode_to_glyph_index.Add(0x22C5, 0xD7);	//	#DOT OPERATOR
            _unicode_to_glyph_index.Add(0x00AC, 0xD8);	//	#NOT SIGN
            _unicode_to_glyph_index.Add(0x2227, 0xD9);	//	#LOGICAL AND
            _unicode_to_glyph_index.Add(0x2228, 0xDA);	//	#LOGICAL OR
            _unicode_to_glyph_index.Add(0x21D4, 0xDB);	//	#LEFT RIGHT DOUBLE ARROW
            _unicode_to_glyph_index.Add(0x21D0, 0xDC);	//	#LEFTWARDS DOUBLE ARROW
            _unicode_to_glyph_index.Add(0x21D1, 0xDD);	//	#UPWARDS DOUBLE ARROW
            _unicode_to_glyph_index.Add(0x21D2, 0xDE);	//	#RIGHTWARDS DOUBLE ARROW
            _unicode_to_glyph_index.Add(0x21D3, 0xDF);	//	#DOWNWARDS DOUBLE ARROW
            _unicode_to_glyph_index.Add(0x25CA, 0xE0);	//	#LOZENGE
            // The angle brackets U+3008 and U+3009 take bytes 0xE1 and 0xF1.
            _unicode_to_glyph_index.Add(0x3008, 0xE1);	//	#LEFT ANGLE BRACKET
            // Bytes 0xE2 to 0xE4 are the sans-serif forms. U+00AE, U+00A9 and U+2122 keep the
            // serif forms at 0xD2 to 0xD4; the sans-serif forms each have a private-use code point.
            _unicode_to_glyph_index.TryAdd(0x00AE, 0xE2);	//	#REGISTERED SIGN
            _unicode_to_glyph_index.Add(0xF8E8, 0xE2);	//	#REGISTERED SIGN SANS SERIF
            _unicode_to_glyph_index.TryAdd(0x00A9, 0xE3);	//	#COPYRIGHT SIGN
            _unicode_to_glyph_index.Add(0xF8E9, 0xE3);	//	#COPYRIGHT SIGN SANS SERIF
            _unicode_to_glyph_index.TryAdd(0x2122, 0xE4);	//	#TRADE MARK SIGN
            _unicode_to_glyph_index.Add(0xF8EA, 0xE4);	//	#TRADE MARK SIGN SANS SERIF
            _unicode_to_glyph_index.Add(0x2211, 0xE5);	//	#N-ARY SUMMATION
            // Bytes 0xE6 to 0xEF and 0xF3 to 0xFE are the pieces for assembling large parentheses,
            // brackets, braces and integrals. Each piece has its own code point.
            _unicode_to_glyph_index.Add(0x239B, 0xE6);	//	#LEFT PARENTHESIS UPPER HOOK
            _unicode_to_glyph_index.Add(0x239C, 0xE7);	//	#LEFT PARENTHESIS EXTENSION
            _unicode_to_glyph_index.Add(0x239D, 0xE8);	//	#LEFT PARENTHESIS LOWER HOOK
            _unicode_to_glyph_index.Add(0x23A1, 0xE9);	//	#LEFT SQUARE BRACKET UPPER CORNER
            _unicode_to_glyph_index.Add(0x23A2, 0xEA);	//	#LEFT SQUARE BRACKET EXTENSION
            _unicode_to_glyph_index.Add(0x23A3, 0xEB);	//	#LEFT SQUARE BRACKET LOWER CORNER
            _unicode_to_glyph_index.Add(0x23A7, 0xEC);	//	#LEFT CURLY BRACKET UPPER HOOK
            _unicode_to_glyph_index.Add(0x23A8, 0xED);	//	#LEFT CURLY BRACKET MIDDLE PIECE
            _unicode_to_glyph_index.Add(0x23A9, 0xEE);	//	#LEFT CURLY BRACKET LOWER HOOK
            _unicode_to_glyph_index.Add(0x23AA, 0xEF);	//	#CURLY BRACKET EXTENSION
            // U+F8FF is a private-use code point, and it takes byte 0xF0.
            _unicode_to_glyph_index.Add(0xF8FF, 0xF0);	//	#PRIVATE USE LOGO
            _unicode_to_glyph_index.Add(0x3009, 0xF1);	//	#RIGHT ANGLE BRACKET
            _unicode_to_glyph_index.Add(0x222B, 0xF2);	//	#INTEGRAL
            _unicode_to_glyph_index.Add(0x2320, 0xF3);	//	#TOP HALF INTEGRAL
            _unicode_to_glyph_index.Add(0x23AE, 0xF4);	//	#INTEGRAL EXTENSION
            _unicode_to_glyph_index.Add(0x2321, 0xF5);	//	#BOTTOM HALF INTEGRAL
            _unicode_to_glyph_index.Add(0x239E, 0xF6);	//	#RIGHT PARENTHESIS UPPER HOOK
            _unicode_to_glyph_index.Add(0x239F, 0xF7);	//	#RIGHT PARENTHESIS EXTENSION
            _unicode_to_glyph_index.Add(0x23A0, 0xF8);	//	#RIGHT PARENTHESIS LOWER HOOK
            _unicode_to_glyph_index.Add(0x23A4, 0xF9);	//	#RIGHT SQUARE BRACKET UPPER CORNER
            _unicode_to_glyph_index.Add(0x23A5, 0xFA);	//	#RIGHT SQUARE BRACKET EXTENSION
            _unicode_to_glyph_index.Add(0x23A6, 0xFB);	//	#RIGHT SQUARE BRACKET LOWER CORNER
            _unicode_to_glyph_index.Add(0x23AB, 0xFC);	//	#RIGHT CURLY BRACKET UPPER HOOK
            _unicode_to_glyph_index.Add(0x23AC, 0xFD);	//	#RIGHT CURLY BRACKET MIDDLE PIECE
            _unicode_to_glyph_index.Add(0x23AD, 0xFE);	//	#RIGHT CURLY BRACKET LOWER HOOK
        
        }

        /// <summary>
        /// Returns the symbol-font byte position for a code point, or 0 when there is no entry. For
        /// example, 0x03C0 returns 0x70, while 'A' (0x41) and any control character return 0.
        /// </summary>
        public static int getGlyphIndex(int code_point)
        {
            // Checking ContainsKey first keeps the indexer from being used on an absent key.
            if (_unicode_to_glyph_index.ContainsKey(code_point))
            {
                return _unicode_to_glyph_index[code_point];
            }

            return 0;
        }

        
    }
}
