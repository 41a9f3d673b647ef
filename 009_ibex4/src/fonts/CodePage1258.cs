using ibex4.collections;

namespace ibex4.fonts
{
    /// <summary>
    /// http://ftp.unicode.org/Public/MAPPINGS/VENDORS/MICSFT/WINDOWS/CP1258.TXT
    /// </summary>
    public abstract class CodePage1258
    {
        /// <summary>
        /// Keys are Unicode code points and values are byte positions in the Vietnamese Windows
        /// encoding, so every value lies in 0x00 to 0xFF. It is filled once in the static
        /// constructor and only read afterwards.
        /// </summary>
        private static ExtendedMap<int, int> _unicode_to_glyph_index;

        /// <summary>
        /// The runtime runs this static constructor once, before the first call to getGlyphIndex,
        /// so the table is always complete before any lookup.
        /// </summary>
        static CodePage1258()
        {
            _unicode_to_glyph_index = new ExtendedMap<int, int>();

            // Code point 0 maps to glyph 0, the same value getGlyphIndex returns for an unmapped
            // character. Callers cannot tell a NUL from a missing character by the result alone.
            _unicode_to_glyph_index.Add(0x0000, 0x00);	//	#NULL
            _unicode_to_glyph_index.Add(0x0001, 0x01);	//	#START OF HEADING
            _unicode_to_glyph_index.Add(0x0002, 0x02);	//	#START OF TEXT
            _unicode_to_glyph_index.Add(0x0003, 0x03);	//	#END OF TEXT
            _unicode_to_glyph_index.Add(0x0004, 0x04);	//	#END OF TRANSMISSION
            _unicode_to_glyph_index.Add(0x0005, 0x05);	//	#ENQUIRY
            _unicode_to_glyph_index.Add(0x0006, 0x06);	//	#ACKNOWLEDGE
            _unicode_to_glyph_index.Add(0x0007, 0x07);	//	#BELL
            _unicode_to_glyph_index.Add(0x0008, 0x08);	//	#BACKSPACE
            _unicode_to_glyph_index.Add(0x0009, 0x09);	//	#CHARACTER TABULATION
            _unicode_to_glyph_index.Add(0x000A, 0x0A);	//	#LINE FEED (LF)
            _unicode_to_glyph_index.Add(0x000B, 0x0B);	//	#LINE TABULATION
            _unicode_to_glyph_index.Add(0x000C, 0x0C);	//	#FORM FEED (FF)
            _unicode_to_glyph_index.Add(0x000D, 0x0D);	//	#CARRIAGE RETURN (CR)
            _unicode_to_glyph_index.Add(0x000E, 0x0E);	//	#SHIFT OUT
            _unicode_to_glyph_index.Add(0x000F, 0x0F);	//	#SHIFT IN
            _unicode_to_glyph_index.Add(0x0010, 0x10);	//	#DATA LINK ESCAPE
            _unicode_to_glyph_index.Add(0x0011, 0x11);	//	#DEVICE CONTROL ONE
            _unicode_to_glyph_index.Add(0x0012, 0x12);	//	#DEVICE CONTROL TWO
            _unicode_to_glyph_index.Add(0x0013, 0x13);	//	#DEVICE CONTROL THREE
            _unicode_to_glyph_index.Add(0x0014, 0x14);	//	#DEVICE CONTROL FOUR
            _unicode_to_glyph_index.Add(0x0015, 0x15);	//	#NEGATIVE ACKNOWLEDGE
            _unicode_to_glyph_index.Add(0x0016, 0x16);	//	#SYNCHRONOUS IDLE
            _unicode_to_glyph_index.Add(0x0017, 0x17);	//	#END OF TRANSMISSION BLOCK
            _unicode_to_glyph_index.Add(0x0018, 0x18);	//	#CANCEL
            _unicode_to_glyph_index.Add(0x0019, 0x19);	//	#END OF MEDIUM
            _unicode_to_glyph_index.Add(0x001A, 0x1A);	//	#SUBSTITUTE
            _unicode_to_glyph_index.Add(0x001B, 0x1B);	//	#ESCAPE
            _unicode_to_glyph_index.Add(0x001C, 0x1C);	//	#INFORMATION SEPARATOR FOUR
            _unicode_to_glyph_index.Add(0x001D, 0x1D);	//	#INFORMATION SEPARATOR THREE
            _unicode_to_glyph_index.Add(0x001E, 0x1E);	//	#INFORMATION SEPARATOR TWO
            _unicode_to_glyph_index.Add(0x001F, 0x1F);	//	#INFORMATION SEPARATOR ONE
            _unicode_to_glyph_index.Add(0x0020, 0x20);	//	#SPACE
            _unicode_to_glyph_index.Add(0x0021, 0x21);	//	#EXCLAMATION MARK
            _unicode_to_glyph_index.Add(0x0022, 0x22);	//	#QUOTATION MARK
            _unicode_to_glyph_index.Add(0x0023, 0x23);	//	#NUMBER SIGN
            _unicode_to_glyph_index.Add(0x0024, 0x24);	//	#DOLLAR SIGN
            _unicode_to_glyph_index.Add(0x0025, 0x25);	//	#PERCENT SIGN
            _unicode_to_glyph_index.Add(0x0026, 0x26);	//	#AMPERSAND
            _unicode_to_glyph_index.Add(0x0027, 0x27);	//	#APOSTROPHE
            _unicode_to_glyph_index.Add(0x0028, 0x28);	//	#LEFT PARENTHESIS
            _unicode_to_glyph_index.Add(0x0029, 0x29);	//	#RIGHT PARENTHESIS
            _unicode_to_glyph_index.Add(0x002A, 0x2A);	//	#ASTERISK
            _unicode_to_glyph_index.Add(0x002B, 0x2B);	//	#PLUS SIGN
            _unicode_to_glyph_index.Add(0x002C, 0x2C);	//	#COMMA
            _unicode_to_glyph_index.Add(0x002D, 0x2D);	//	#HYPHEN-MINUS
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
            _unicode_to_glyph_index.Add(0x0040, 0x40);	//	#COMMERCIAL AT
            _unicode_to_glyph_index.Add(0x0041, 0x41);	//	#LATIN CAPITAL LETTER A
            _unicode_to_glyph_index.Add(0x0042, 0x42);	//	#LATIN CAPITAL LETTER B
            _unicode_to_glyph_index.Add(0x0043, 0x43);	//	#LATIN CAPITAL LETTER C
            _unicode_to_glyph_index.Add(0x0044, 0x44);	//	#LATIN CAPITAL LETTER D
            _unicode_to_glyph_index.Add(0x0045, 0x45);	//	#LATIN CAPITAL LETTER E
            _unicode_to_glyph_index.Add(0x0046, 0x46);	//	#LATIN CAPITAL LETTER F
            _unicode_to_glyph_index.Add(0x0047, 0x47);	//	#LATIN CAPITAL LETTER G
            _unicode_to_glyph_index.Add(0x0048, 0x48);	//	#LATIN CAPITAL LETTER H
            _unicode_to_glyph_index.Add(0x0049, 0x49);	//	#LATIN CAPITAL LETTER I
            _unicode_to_glyph_index.Add(0x004A, 0x4A);	//	#LATIN CAPITAL LETTER J
            _unicode_to_glyph_index.Add(0x004B, 0x4B);	//	#LATIN CAPITAL LETTER K
            _unicode_to_glyph_index.Add(0x004C, 0x4C);	//	#LATIN CAPITAL LETTER L
            _unicode_to_glyph_index.Add(0x004D, 0x4D);	//	#LATIN CAPITAL LETTER M
            _unicode_to_glyph_index.Add(0x004E, 0x4E);	//	#LATIN CAPITAL LETTER N
            _unicode_to_glyph_index.Add(0x004F, 0x4F);	//	#LATIN CAPITAL LETTER O
            _unicode_to_glyph_index.Add(0x0050, 0x50);	//	#LATIN CAPITAL LETTER P
            _unicode_to_glyph_index.Add(0x0051, 0x51);	//	#LATIN CAPITAL LETTER Q
            _unicode_to_glyph_index.Add(0x0052, 0x52);	//	#LATIN CAPITAL LETTER R
            _unicode_to_glyph_index.Add(0x0053, 0x53);	//	#LATIN CAPITAL LETTER S
            _unicode_to_glyph_index.Add(0x0054, 0x54);	//	#LATIN CAPITAL LETTER T
            _unicode_to_glyph_index.Add(0x0055, 0x55);	//	#LATIN CAPITAL LETTER U
            _unicode_to_glyph_index.Add(0x0056, 0x56);	//	#LATIN CAPITAL LETTER V
            _unicode_to_glyph_index.Add(0x0057, 0x57);	//	#LATIN CAPITAL LETTER W
            _unicode_to_glyph_index.Add(0x0058, 0x58);	//	#LATIN CAPITAL LETTER X
            _unicode_to_glyph_index.Add(0x0059, 0x59);	//	#LATIN CAPITAL LETTER Y
            _unicode_to_glyph_index.Add(0x005A, 0x5A);	//	#LATIN CAPITAL LETTER Z
            _unicode_to_glyph_index.Add(0x005B, 0x5B);	//	#LEFT SQUARE BRACKET
            _unicode_to_glyph_index.Add(0x005C, 0x5C);	//	#REVERSE SOLIDUS
            _unicode_to_glyph_index.Add(0x005D, 0x5D);	//	#RIGHT SQUARE BRACKET
            _unicode_to_glyph_index.Add(0x005E, 0x5E);	//	#CIRCUMFLEX ACCENT
            _unicode_to_glyph_index.Add(0x005F, 0x5F);	//	#LOW LINE
            _unicode_to_glyph_index.Add(0x0060, 0x60);	//	#GRAVE ACCENT
            _unicode_to_glyph_index.Add(0x0061, 0x61);	//	#LATIN SMALL LETTER A
            _unicode_to_glyph_index.Add(0x0062, 0x62);	//	#LATIN SMALL LETTER B
            _unicode_to_glyph_index.Add(0x0063, 0x63);	//	#LATIN SMALL LETTER C
            _unicode_to_glyph_index.Add(0x0064, 0x64);	//	#LATIN SMALL LETTER D
            _unicode_to_glyph_index.Add(0x0065, 0x65);	//	#LATIN SMALL LETTER E
            _unicode_to_glyph_index.Add(0x0066, 0x66);	//	#LATIN SMALL LETTER F
            _unicode_to_glyph_index.Add(0x0067, 0x67);	//	#LATIN SMALL LETTER G
            _unicode_to_glyph_index.Add(0x0068, 0x68);	//	#LATIN SMALL LETTER H
            _unicode_to_glyph_index.Add(0x0069, 0x69);	//	#LATIN SMALL LETTER I
            _unicode_to_glyph_index.Add(0x006A, 0x6A);	//	#LATIN SMALL LETTER J
            _unicode_to_glyph_index.Add(0x006B, 0x6B);	//	#LATIN SMALL LETTER K
            _unicode_to_glyph_index.Add(0x006C, 0x6C);	//	#LATIN SMALL LETTER L
            _unicode_to_glyph_index.Add(0x006D, 0x6D);	//	#LATIN SMALL LETTER M
            _unicode_to_glyph_index.Add(0x006E, 0x6E);	//	#LATIN SMALL LETTER N
            _unicode_to_glyph_index.Add(0x006F, 0x6F);	//	#LATIN SMALL LETTER O
            _unicode_to_glyph_index.Add(0x0070, 0x70);	//	#LATIN SMALL LETTER P
            _unicode_to_glyph_index.Add(0x0071, 0x71);	//	#LATIN SMALL LETTER Q
            _unicode_to_glyph_index.Add(0x0072, 0x72);	//	#LATIN SMALL LETTER R
            _unicode_to_glyph_index.Add(0x0073, 0x73);	//	#LATIN SMALL LETTER S
            _unicode_to_glyph_index.Add(0x0074, 0x74);	//	#LATIN SMALL LETTER T
            _unicode_to_glyph_index.Add(0x0075, 0x75);	//	#LATIN SMALL LETTER U
            _unicode_to_glyph_index.Add(0x0076, 0x76);	//	#LATIN SMALL LETTER V
            _unicode_to_glyph_index.Add(0x0077, 0x77);	//	#LATIN SMALL LETTER W
            _unicode_to_glyph_index.Add(0x0078, 0x78);	//	#LATIN SMALL LETTER X
            _unicode_to_glyph_index.Add(0x0079, 0x79);	//	#LATIN SMALL LETTER Y
            _unicode_to_glyph_index.Add(0x007A, 0x7A);	//	#LATIN SMALL LETTER Z
            _unicode_to_glyph_index.Add(0x007B, 0x7B);	//	#LEFT CURLY BRACKET
            _unicode_to_glyph_index.Add(0x007C, 0x7C);	//	#VERTICAL LINE
            _unicode_to_glyph_index.Add(0x007D, 0x7D);	//	#RIGHT CURLY BRACKET
            _unicode_to_glyph_index.Add(0x007E, 0x7E);	//	#TILDE
            _unicode_to_glyph_index.Add(0x007F, 0x7F);	//	#DELETE
            // From here on the keys stop being equal to their byte. Bytes 0x81, 0x8A, 0x8D to
            // 0x90, 0x9A, 0x9D and 0x9E have no entry, so no character ever yields them.
            _unicode_to_glyph_index.Add(0x20AC, 0x80);	//	#EURO SIGN
            _unicode_to_glyph_index.Add(0x201A, 0x82);	//	#SINGLE LOW-9 QUOTATION MARK
            _unicode_to_glyph_index.Add(0x0192, 0x83);	//	#LATIN SMALL LETTER F WITH HOOK
            _unicode_to_glyph_index.Add(0x201E, 0x84);	//	#DOUBLE LOW-9 QUOTATION MARK
            _unicode_to_glyph_index.Add(0x2026, 0x85);	//	#HORIZONTAL ELLIPSIS
            _unicode_to_glyph_index.Add(0x2020, 0x86);	//	#DAGGER
            _unicode_to_glyph_index.Add(0x2021, 0x87);	//	#DOUBLE DAGGER
            _unicode_to_glyph_index.Add(0x02C6, 0x88);	//	#MODIFIER LETTER CIRCUMFLEX ACCENT
            _unicode_to_glyph_index.Add(0x2030, 0x89);	//	#PER MILLE SIGN
            _unicode_to_glyph_index.Add(0x2039, 0x8B);	//	#SINGLE LEFT-POINTING ANGLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x0152, 0x8C);	//	#LATIN CAPITAL LIGATURE OE
            _unicode_to_glyph_index.Add(0x2018, 0x91);	//	#LEFT SINGLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x2019, 0x92);	//	#RIGHT SINGLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x201C, 0x93);	//	#LEFT DOUBLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x201D, 0x94);	//	#RIGHT DOUBLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x2022, 0x95);	//	#BULLET
            _unicode_to_glyph_index.Add(0x2013, 0x96);	//	#EN DASH
            _unicode_to_glyph_index.Add(0x2014, 0x97);	//	#EM DASH
            _unicode_to_glyph_index.Add(0x02DC, 0x98);	//	#SMALL TILDE
            _unicode_to_glyph_index.Add(0x2122, 0x99);	//	#TRADE MARK SIGN
            _unicode_to_glyph_index.Add(0x203A, 0x9B);	//	#SINGLE RIGHT-POINTING ANGLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x0153, 0x9C);	//	#LATIN SMALL LIGATURE OE
            _unicode_to_glyph_index.Add(0x0178, 0x9F);	//	#LATIN CAPITAL LETTER Y WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x00A0, 0xA0);	//	#NO-BREAK SPACE
            _unicode_to_glyph_index.Add(0x00A1, 0xA1);	//	#INVERTED EXCLAMATION MARK
            _unicode_to_glyph_index.Add(0x00A2, 0xA2);	//	#CENT SIGN
            _unicode_to_glyph_index.Add(0x00A3, 0xA3);	//	#POUND SIGN
            _unicode_to_glyph_index.Add(0x00A4, 0xA4);	//	#CURRENCY SIGN
            _unicode_to_glyph_index.Add(0x00A5, 0xA5);	//	#YEN SIGN
            _unicode_to_glyph_index.Add(0x00A6, 0xA6);	//	#BROKEN BAR
            _unicode_to_glyph_index.Add(0x00A7, 0xA7);	//	#SECTION SIGN
            _unicode_to_glyph_index.Add(0x00A8, 0xA8);	//	#DIAERESIS
            _unicode_to_glyph_index.Add(0x00A9, 0xA9);	//	#COPYRIGHT SIGN
            _unicode_to_glyph_index.Add(0x00AA, 0xAA);	//	#FEMININE ORDINAL INDICATOR
            _unicode_to_glyph_index.Add(0x00AB, 0xAB);	//	#LEFT-POINTING DOUBLE ANGLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x00AC, 0xAC);	//	#NOT SIGN
            _unicode_to_glyph_index.Add(0x00AD, 0xAD);	//	#SOFT HYPHEN
            _unicode_to_glyph_index.Add(0x00AE, 0xAE);	//	#REGISTERED SIGN
            _unicode_to_glyph_index.Add(0x00AF, 0xAF);	//	#MACRON
            _unicode_to_glyph_index.Add(0x00B0, 0xB0);	//	#DEGREE SIGN
            _unicode_to_glyph_index.Add(0x00B1, 0xB1);	//	#PLUS-MINUS SIGN
            _unicode_to_glyph_index.Add(0x00B2, 0xB2);	//	#SUPERSCRIPT TWO
            _unicode_to_glyph_index.Add(0x00B3, 0xB3);	//	#SUPERSCRIPT THREE
            _unicode_to_glyph_index.Add(0x00B4, 0xB4);	//	#ACUTE ACCENT
            _unicode_to_glyph_index.Add(0x00B5, 0xB5);	//	#MICRO SIGN
            _unicode_to_glyph_index.Add(0x00B6, 0xB6);	//	#PILCROW SIGN
            _unicode_to_glyph_index.Add(0x00B7, 0xB7);	//	#MIDDLE DOT
            _unicode_to_glyph_index.Add(0x00B8, 0xB8);	//	#CEDILLA
            _unicode_to_glyph_index.Add(0x00B9, 0xB9);	//	#SUPERSCRIPT ONE
            _unicode_to_glyph_index.Add(0x00BA, 0xBA);	//	#MASCULINE ORDINAL INDICATOR
            _unicode_to_glyph_index.Add(0x00BB, 0xBB);	//	#RIGHT-POINTING DOUBLE ANGLE QUOTATION MARK
            _unicode_to_glyph_index.Add(0x00BC, 0xBC);	//	#VULGAR FRACTION ONE QUARTER
            _unicode_to_glyph_index.Add(0x00BD, 0xBD);	//	#VULGAR FRACTION ONE HALF
            _unicode_to_glyph_index.Add(0x00BE, 0xBE);	//	#VULGAR FRACTION THREE QUARTERS
            _unicode_to_glyph_index.Add(0x00BF, 0xBF);	//	#INVERTED QUESTION MARK
            _unicode_to_glyph_index.Add(0x00C0, 0xC0);	//	#LATIN CAPITAL LETTER A WITH GRAVE
            _unicode_to_glyph_index.Add(0x00C1, 0xC1);	//	#LATIN CAPITAL LETTER A WITH ACUTE
            _unicode_to_glyph_index.Add(0x00C2, 0xC2);	//	#LATIN CAPITAL LETTER A WITH CIRCUMFLEX
            // The A-with-tilde code point U+00C3 has no key, because byte 0xC3 holds A with breve
            // (U+0102). So getGlyphIndex(0x00C3) returns 0.
            _unicode_to_glyph_index.Add(0x0102, 0xC3);	//	#LATIN CAPITAL LETTER A WITH BREVE
            _unicode_to_glyph_index.Add(0x00C4, 0xC4);	//	#LATIN CAPITAL LETTER A WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x00C5, 0xC5);	//	#LATIN CAPITAL LETTER A WITH RING ABOVE
            _unicode_to_glyph_index.Add(0x00C6, 0xC6);	//	#LATIN CAPITAL LIGATURE AE
            _unicode_to_glyph_index.Add(0x00C7, 0xC7);	//	#LATIN CAPITAL LETTER C WITH CEDILLA
            _unicode_to_glyph_index.Add(0x00C8, 0xC8);	//	#LATIN CAPITAL LETTER E WITH GRAVE
            _unicode_to_glyph_index.Add(0x00C9, 0xC9);	//	#LATIN CAPITAL LETTER E WITH ACUTE
            _unicode_to_glyph_index.Add(0x00CA, 0xCA);	//	#LATIN CAPITAL LETTER E WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x00CB, 0xCB);	//	#LATIN CAPITAL LETTER E WITH DIAERESIS
            // Tone marks are mapped as separate combining characters (U+0300, U+0309, U+0303,
            // U+0301, U+0323). Precomposed Vietnamese letters such as U+1EA0 have no key and come
            // back as 0. Text must be decomposed into base letter plus mark to be drawn with this
            // encoding.
            _unicode_to_glyph_index.Add(0x0300, 0xCC);	//	#COMBINING GRAVE ACCENT
            _unicode_to_glyph_index.Add(0x00CD, 0xCD);	//	#LATIN CAPITAL LETTER I WITH ACUTE
            _unicode_to_glyph_index.Add(0x00CE, 0xCE);	//	#LATIN CAPITAL LETTER I WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x00CF, 0xCF);	//	#LATIN CAPITAL LETTER I WITH DIAERESIS
            // D with stroke (U+0110) takes byte 0xD0. The code point U+00D0 has no key, so it
            // returns 0.
            _unicode_to_glyph_index.Add(0x0110, 0xD0);	//	#LATIN CAPITAL LETTER D WITH STROKE
            _unicode_to_glyph_index.Add(0x00D1, 0xD1);	//	#LATIN CAPITAL LETTER N WITH TILDE
            _unicode_to_glyph_index.Add(0x0309, 0xD2);	//	#COMBINING HOOK ABOVE
            _unicode_to_glyph_index.Add(0x00D3, 0xD3);	//	#LATIN CAPITAL LETTER O WITH ACUTE
            _unicode_to_glyph_index.Add(0x00D4, 0xD4);	//	#LATIN CAPITAL LETTER O WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x01A0, 0xD5);	//	#LATIN CAPITAL LETTER O WITH HORN
            _unicode_to_glyph_index.Add(0x00D6, 0xD6);	//	#LATIN CAPITAL LETTER O WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x00D7, 0xD7);	//	#MULTIPLICATION SIGN
            _unicode_to_glyph_index.Add(0x00D8, 0xD8);	//	#LATIN CAPITAL LETTER O WITH STROKE
            _unicode_to_glyph_index.Add(0x00D9, 0xD9);	//	#LATIN CAPITAL LETTER U WITH GRAVE
            _unicode_to_glyph_index.Add(0x00DA, 0xDA);	//	#LATIN CAPITAL LETTER U WITH ACUTE
            _unicode_to_glyph_index.Add(0x00DB, 0xDB);	//	#LATIN CAPITAL LETTER U WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x00DC, 0xDC);	//	#LATIN CAPITAL LETTER U WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x01AF, 0xDD);	//	#LATIN CAPITAL LETTER U WITH HORN
            _unicode_to_glyph_index.Add(0x0303, 0xDE);	//	#COMBINING TILDE
            _unicode_to_glyph_index.Add(0x00DF, 0xDF);	//	#LATIN SMALL LETTER SHARP S
            _unicode_to_glyph_index.Add(0x00E0, 0xE0);	//	#LATIN SMALL LETTER A WITH GRAVE
            _unicode_to_glyph_index.Add(0x00E1, 0xE1);	//	#LATIN SMALL LETTER A WITH ACUTE
            _unicode_to_glyph_index.Add(0x00E2, 0xE2);	//	#LATIN SMALL LETTER A WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x0103, 0xE3);	//	#LATIN SMALL LETTER A WITH BREVE
            _unicode_to_glyph_index.Add(0x00E4, 0xE4);	//	#LATIN SMALL LETTER A WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x00E5, 0xE5);	//	#LATIN SMALL LETTER A WITH RING ABOVE
            _unicode_to_glyph_index.Add(0x00E6, 0xE6);	//	#LATIN SMALL LIGATURE AE
            _unicode_to_glyph_index.Add(0x00E7, 0xE7);	//	#LATIN SMALL LETTER C WITH CEDILLA
            _unicode_to_glyph_index.Add(0x00E8, 0xE8);	//	#LATIN SMALL LETTER E WITH GRAVE
            _unicode_to_glyph_index.Add(0x00E9, 0xE9);	//	#LATIN SMALL LETTER E WITH ACUTE
            _unicode_to_glyph_index.Add(0x00EA, 0xEA);	//	#LATIN SMALL LETTER E WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x00EB, 0xEB);	//	#LATIN SMALL LETTER E WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x0301, 0xEC);	//	#COMBINING ACUTE ACCENT
            _unicode_to_glyph_index.Add(0x00ED, 0xED);	//	#LATIN SMALL LETTER I WITH ACUTE
            _unicode_to_glyph_index.Add(0x00EE, 0xEE);	//	#LATIN SMALL LETTER I WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x00EF, 0xEF);	//	#LATIN SMALL LETTER I WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x0111, 0xF0);	//	#LATIN SMALL LETTER D WITH STROKE
            _unicode_to_glyph_index.Add(0x00F1, 0xF1);	//	#LATIN SMALL LETTER N WITH TILDE
            _unicode_to_glyph_index.Add(0x0323, 0xF2);	//	#COMBINING DOT BELOW
            _unicode_to_glyph_index.Add(0x00F3, 0xF3);	//	#LATIN SMALL LETTER O WITH ACUTE
            _unicode_to_glyph_index.Add(0x00F4, 0xF4);	//	#LATIN SMALL LETTER O WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x01A1, 0xF5);	//	#LATIN SMALL LETTER O WITH HORN
            _unicode_to_glyph_index.Add(0x00F6, 0xF6);	//	#LATIN SMALL LETTER O WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x00F7, 0xF7);	//	#DIVISION SIGN
            _unicode_to_glyph_index.Add(0x00F8, 0xF8);	//	#LATIN SMALL LETTER O WITH STROKE
            _unicode_to_glyph_index.Add(0x00F9, 0xF9);	//	#LATIN SMALL LETTER U WITH GRAVE
            _unicode_to_glyph_index.Add(0x00FA, 0xFA);	//	#LATIN SMALL LETTER U WITH ACUTE
            _unicode_to_glyph_index.Add(0x00FB, 0xFB);	//	#LATIN SMALL LETTER U WITH CIRCUMFLEX
            _unicode_to_glyph_index.Add(0x00FC, 0xFC);	//	#LATIN SMALL LETTER U WITH DIAERESIS
            _unicode_to_glyph_index.Add(0x01B0, 0xFD);	//	#LATIN SMALL LETTER U WITH HORN
            // The dong sign U+20AB takes byte 0xFE. U+00FE has no key.
            _unicode_to_glyph_index.Add(0x20AB, 0xFE);	//	#DONG SIGN
            _unicode_to_glyph_index.Add(0x00FF, 0xFF);	//	#LATIN SMALL LETTER Y WITH DIAERESIS
        
        }

        /// <summary>
        /// Returns the byte position for a code point, or 0 when the table has no entry. Negative
        /// or out-of-range ints simply miss and return 0. For example, 0x20AC returns 0x80 and
        /// 0x1EA0 returns 0.
        /// </summary>
        public static int getGlyphIndex(int code_point)
        {
            // Checking ContainsKey first keeps the indexer from being used on a key that is
            // absent.
            if (_unicode_to_glyph_index.ContainsKey(code_point))
            {
                return _unicode_to_glyph_index[code_point];
            }

            return 0;
        }

        
    }
}
