
/*
 * Supplies the metrics of a bold, upright standard font to the LogicalStandardFont machinery:
 * fixed ascender and descender values, a width for each supported character code, a set of kerning
 * pairs, and the names and style flags that identify the face. Character widths live in one static
 * 256-entry table. The static constructor fills it once, before any member of the class is used,
 * and both getWidthOf and getSupportsCodePoint read it. Kerning data is handled per object
 * instead: every new instance hands its pairs to the base class in its constructor, after the base
 * constructor has run. Callers need no setup order, since the runtime fills the static table
 * first.
 */
namespace ibex4.fonts.generated
{
    /// <summary>
    /// Overrides the base class's metric and identity queries with constants for one face. The only
    /// state it owns is the static widths table and the public static metric fields.
    /// </summary>
    internal class TimesBold : LogicalStandardFont
    {
        /// <summary>
        /// Lowest code that has a width. Codes below it, including negative values, are rejected by
        /// getWidthOf and getSupportsCodePoint before the table is indexed.
        /// </summary>
        private static readonly int mincharCode = 32;
        /// <summary>
        /// Highest accepted code. It equals widths.Length - 1, so every code that passes the range
        /// check is a valid array index.
        /// </summary>
        private static readonly int maxcharCode = 255;
        /// <summary>
        /// The new modifier hides any inherited member of the same name. Code reading
        /// TimesBold.ASCENDER sees this value, while code going through the base type sees the base
        /// one. getAscender reads the field at call time, so assigning it changes what the override
        /// returns.
        /// </summary>
        public static new int ASCENDER = 676;
        /// <summary>
        /// Stored with its sign. getDescender returns it unchanged, so callers get -205, not 205.
        /// </summary>
        public static new int DESCENDER = -205;
        public static new int XHEIGHT = 461;
        /// <summary>
        /// Holds the same value as ASCENDER, 676. Like the other three metric fields it is public,
        /// static and writable, so an assignment anywhere affects every instance.
        /// </summary>
        public static new int CAPHEIGHT = 676;
        /// <summary>
        /// Indexed directly by character code. Entries the static constructor never sets stay at
        /// the default 0. getSupportsCodePoint treats such entries as unsupported, and getWidthOf
        /// returns 0 for them at any size.
        /// </summary>
        private static readonly int[] widths = new int[256];

        public override int getAscender()
        {
            return ASCENDER;
        }

        public override int getDescender()
        {
            return DESCENDER;
        }

        /// <summary>
        /// Looks up the stored width for ch and multiplies it by size. glyphIndex takes no part, so
        /// the same code always yields the same width whatever glyph index accompanies it.
        /// </summary>
        public override int getWidthOf(int ch, int glyphIndex, float size)
        {
            // Guards the array access. Out-of-range codes such as 10 or 300 return 0 instead of
            // throwing IndexOutOfRangeException, which makes them look the same here as in-range
            // codes that have no width.
            if (ch < mincharCode || ch > maxcharCode)
            {
                return 0;
            }
            // The float product is truncated toward zero by the cast, not rounded. widths[32] is
            // 250, so size 10.5 gives exactly 2625, while size 0.013 gives about 3.25 and returns
            // 3. A size of 0 returns 0 for every code, and a negative size gives a negative width.
            return (int)(widths[ch] * size);
        }

        /// <summary>
        /// Returned verbatim as the face's full name, unlike the short form passed to setUniqueName
        /// and the lower-case name returned by getWindowsName.
        /// </summary>
        public override string getBaseFont()
        {
            return "Times-Bold";
        }

        /// <summary>
        /// Runs once, before the first instance is created or any static member is accessed. Static
        /// field initializers, including the allocation of widths, run before this body, so the
        /// array already exists and its bounds are fixed when it is filled.
        /// </summary>
        static TimesBold()
        {
            // Each assignment sets one independent entry, so the statements need not follow index
            // order. Codes absent from the list, such as 128 or 129, keep the default 0 and count
            // as unsupported.
            widths[32] = 250;
            widths[33] = 333;
            widths[34] = 555;
            widths[35] = 500;
            widths[36] = 500;
            widths[37] = 1000;
            widths[38] = 833;
            widths[146] = 333;
            widths[40] = 333;
            widths[41] = 333;
            widths[42] = 500;
            widths[43] = 570;
            widths[44] = 250;
            widths[45] = 333;
            widths[46] = 250;
            widths[47] = 278;
            widths[48] = 500;
            widths[49] = 500;
            widths[50] = 500;
            widths[51] = 500;
            widths[52] = 500;
            widths[53] = 500;
            widths[54] = 500;
            widths[55] = 500;
            widths[56] = 500;
            widths[57] = 500;
            widths[58] = 333;
            widths[59] = 333;
            widths[60] = 570;
            widths[61] = 570;
            widths[62] = 570;
            widths[63] = 500;
            widths[64] = 930;
            widths[65] = 722;
            widths[66] = 667;
            widths[67] = 722;
            widths[68] = 722;
            widths[69] = 667;
            widths[70] = 611;
            widths[71] = 778;
            widths[72] = 778;
            widths[73] = 389;
            widths[74] = 500;
            widths[75] = 778;
            widths[76] = 667;
            widths[77] = 944;
            widths[78] = 722;
            widths[79] = 778;
            widths[80] = 611;
            widths[81] = 778;
            widths[82] = 722;
            widths[83] = 556;
            widths[84] = 667;
            widths[85] = 722;
            widths[86] = 722;
            widths[87] = 1000;
            widths[88] = 722;
            widths[89] = 722;
            widths[90] = 667;
            widths[91] = 333;
            widths[92] = 278;
            widths[93] = 333;
            widths[94] = 581;
            widths[95] = 500;
            widths[145] = 333;
            widths[97] = 500;
            widths[98] = 556;
            widths[99] = 444;
            widths[100] = 556;
            widths[101] = 444;
            widths[102] = 333;
            widths[103] = 500;
            widths[104] = 556;
            widths[105] = 278;
            widths[106] = 333;
            widths[107] = 556;
            widths[108] = 278;
            widths[109] = 833;
            widths[110] = 556;
            widths[111] = 500;
            widths[112] = 556;
            widths[113] = 556;
            widths[114] = 444;
            widths[115] = 389;
            widths[116] = 333;
            widths[117] = 556;
            widths[118] = 500;
            widths[119] = 722;
            widths[120] = 500;
            widths[121] = 500;
            widths[122] = 444;
            widths[123] = 394;
            widths[124] = 220;
            widths[125] = 394;
            widths[126] = 520;
            // From here the assignments cover codes above 126 in no numeric order. A code between
            // 127 and 255 has a width only if it appears somewhere in this block or earlier in the
            // body.
            widths[161] = 333;
            widths[162] = 500;
            widths[163] = 500;
            widths[165] = 500;
            widths[131] = 500;
            widths[167] = 500;
            widths[164] = 500;
            widths[39] = 278;
            widths[147] = 500;
            widths[171] = 500;
            widths[139] = 333;
            widths[155] = 333;
            widths[150] = 500;
            widths[134] = 500;
            widths[135] = 500;
            widths[183] = 250;
            widths[182] = 540;
            widths[149] = 350;
            widths[130] = 333;
            widths[132] = 500;
            widths[148] = 500;
            widths[187] = 500;
            widths[133] = 1000;
            widths[137] = 1000;
            widths[191] = 500;
            widths[96] = 333;
            widths[180] = 333;
            widths[136] = 333;
            widths[152] = 333;
            widths[175] = 333;
            widths[168] = 333;
            widths[176] = 333;
            widths[184] = 333;
            widths[151] = 1000;
            widths[198] = 1000;
            widths[170] = 300;
            widths[216] = 778;
            widths[140] = 1000;
            widths[186] = 330;
            widths[230] = 722;
            widths[248] = 500;
            widths[156] = 722;
            widths[223] = 556;
            widths[142] = 667;
            widths[231] = 444;
            widths[255] = 500;
            widths[227] = 500;
            widths[238] = 278;
            widths[179] = 300;
            widths[234] = 444;
            widths[254] = 556;
            widths[232] = 444;
            widths[178] = 300;
            widths[233] = 444;
            widths[245] = 500;
            widths[193] = 722;
            widths[244] = 500;
            widths[253] = 500;
            widths[252] = 556;
            widths[190] = 750;
            widths[226] = 500;
            widths[208] = 722;
            widths[235] = 444;
            widths[249] = 556;
            widths[153] = 1000;
            widths[242] = 500;
            widths[154] = 389;
            widths[207] = 389;
            widths[250] = 556;
            widths[224] = 500;
            widths[241] = 556;
            widths[229] = 500;
            widths[158] = 444;
            widths[206] = 389;
            widths[209] = 722;
            widths[251] = 556;
            widths[202] = 667;
            widths[205] = 389;
            widths[199] = 722;
            widths[214] = 778;
            widths[138] = 556;
            widths[203] = 667;
            widths[204] = 389;
            widths[228] = 500;
            widths[210] = 778;
            widths[200] = 667;
            widths[159] = 722;
            widths[174] = 747;
            widths[213] = 778;
            widths[188] = 750;
            widths[217] = 722;
            widths[219] = 722;
            widths[222] = 611;
            widths[247] = 570;
            widths[195] = 722;
            widths[218] = 722;
            widths[212] = 778;
            widths[172] = 570;
            widths[197] = 722;
            widths[239] = 278;
            widths[237] = 278;
            widths[225] = 500;
            widths[177] = 570;
            widths[215] = 570;
            widths[220] = 722;
            widths[185] = 300;
            widths[201] = 667;
            widths[194] = 722;
            widths[169] = 747;
            widths[192] = 722;
            widths[246] = 500;
            widths[243] = 500;
            widths[176] = 400;
            widths[236] = 278;
            widths[181] = 556;
            widths[211] = 778;
            widths[240] = 500;
            widths[196] = 722;
            widths[221] = 722;
            widths[166] = 220;
            widths[189] = 750;
        }

        /// <summary>
        /// Runs after the base constructor, then hands every kerning pair to the base class. The
        /// pairs are registered again for each new instance, whereas the widths table is built only
        /// once per type.
        /// </summary>
        public TimesBold() : base()
        {
            setUniqueName("TiBo");

            // Each call passes a leading character, a following character and a signed integer
            // adjustment. Which pairs exist and how they are looked up during layout is decided by
            // setKerningX in the base class.
            setKerningX('A', 'y', -74);
            setKerningX('A', 'w', -90);
            setKerningX('A', 'v', -100);
            setKerningX('A', 'u', -50);
            setKerningX('A', '\u0092', -74);
            // Pairs with an adjustment of 0 are registered as well, so this list is longer than
            // the set of pairs that actually change spacing. Whether a zero entry behaves
            // differently from a missing pair depends on setKerningX.
            setKerningX('A', '\u0094', 0);
            setKerningX('A', 'p', -25);
            setKerningX('A', 'Y', -100);
            setKerningX('A', 'W', -130);
            setKerningX('A', 'V', -145);
            setKerningX('A', 'U', -50);
            setKerningX('A', 'T', -95);
            setKerningX('A', 'Q', -45);
            setKerningX('A', 'O', -45);
            setKerningX('A', 'G', -55);
            setKerningX('A', 'C', -55);
            setKerningX('B', '.', 0);
            setKerningX('B', ',', 0);
            setKerningX('B', 'U', -10);
            setKerningX('B', 'A', -30);
            setKerningX('D', '.', -20);
            setKerningX('D', ',', 0);
            setKerningX('D', 'Y', -40);
            setKerningX('D', 'W', -40);
            setKerningX('D', 'V', -40);
            setKerningX('D', 'A', -35);
            setKerningX('F', 'r', 0);
            setKerningX('F', '.', -110);
            setKerningX('F', 'o', -25);
            setKerningX('F', 'i', 0);
            setKerningX('F', 'e', -25);
            setKerningX('F', ',', -92);
            setKerningX('F', 'a', -25);
            setKerningX('F', 'A', -90);
            setKerningX('G', '.', 0);
            setKerningX('G', ',', 0);
            setKerningX('J', 'u', -15);
            setKerningX('J', '.', -20);
            setKerningX('J', 'o', -15);
            setKerningX('J', 'e', -15);
            setKerningX('J', ',', 0);
            setKerningX('J', 'a', -15);
            setKerningX('J', 'A', -30);
            setKerningX('K', 'y', -45);
            setKerningX('K', 'u', -15);
            setKerningX('K', 'o', -25);
            setKerningX('K', 'e', -25);
            setKerningX('K', 'O', -30);
            setKerningX('L', 'y', -55);
            setKerningX('L', '\u0092', -110);
            setKerningX('L', '\u0094', -20);
            setKerningX('L', 'Y', -92);
            setKerningX('L', 'W', -92);
            setKerningX('L', 'V', -92);
            setKerningX('L', 'T', -92);
            setKerningX('N', '.', 0);
            setKerningX('N', ',', 0);
            setKerningX('N', 'A', -20);
            setKerningX('O', '.', 0);
            setKerningX('O', ',', 0);
            setKerningX('O', 'Y', -50);
            setKerningX('O', 'X', -40);
            setKerningX('O', 'W', -50);
            setKerningX('O', 'V', -50);
            setKerningX('O', 'T', -40);
            setKerningX('O', 'A', -40);
            setKerningX('P', '.', -110);
            setKerningX('P', 'o', -20);
            setKerningX('P', 'e', -20);
            setKerningX('P', ',', -92);
            setKerningX('P', 'a', -10);
            setKerningX('P', 'A', -74);
            setKerningX('Q', '.', -20);
            setKerningX('Q', ',', 0);
            setKerningX('Q', 'U', -10);
            setKerningX('R', 'Y', -35);
            setKerningX('R', 'W', -35);
            setKerningX('R', 'V', -55);
            setKerningX('R', 'U', -30);
            setKerningX('R', 'T', -40);
            setKerningX('R', 'O', -30);
            setKerningX('S', '.', 0);
            setKerningX('S', ',', 0);
            setKerningX('T', 'y', -74);
            setKerningX('T', 'w', -74);
            setKerningX('T', 'u', -92);
            setKerningX('T', ';', -74);
            setKerningX('T', 'r', -74);
            setKerningX('T', '.', -90);
            setKerningX('T', 'o', -92);
            setKerningX('T', 'i', -18);
            setKerningX('T', '-', -92);
            setKerningX('T', 'h', 0);
            setKerningX('T', 'e', -92);
            setKerningX('T', ',', -74);
            setKerningX('T', ':', -74);
            setKerningX('T', 'a', -92);
            setKerningX('T', 'O', -18);
            setKerningX('T', 'A', -90);
            setKerningX('U', '.', -50);
            setKerningX('U', ',', -50);
            setKerningX('U', 'A', -60);
            setKerningX('V', 'u', -92);
            setKerningX('V', ';', -92);
            setKerningX('V', '.', -145);
            setKerningX('V', 'o', -100);
            setKerningX('V', 'i', -37);
            setKerningX('V', '-', -74);
            setKerningX('V', 'e', -100);
            setKerningX('V', ',', -129);
            setKerningX('V', ':', -92);
            setKerningX('V', 'a', -92);
            setKerningX('V', 'O', -45);
            setKerningX('V', 'G', -30);
            setKerningX('V', 'A', -135);
            setKerningX('W', 'y', -60);
            setKerningX('W', 'u', -50);
            setKerningX('W', ';', -55);
            setKerningX('W', '.', -92);
            setKerningX('W', 'o', -75);
            setKerningX('W', 'i', -18);
            setKerningX('W', '-', -37);
            setKerningX('W', 'h', 0);
            setKerningX('W', 'e', -65);
            setKerningX('W', ',', -92);
            setKerningX('W', ':', -55);
            setKerningX('W', 'a', -65);
            setKerningX('W', 'O', -10);
            setKerningX('W', 'A', -120);
            setKerningX('Y', 'u', -92);
            setKerningX('Y', ';', -92);
            setKerningX('Y', '.', -92);
            setKerningX('Y', 'o', -111);
            setKerningX('Y', 'i', -37);
            setKerningX('Y', '-', -92);
            setKerningX('Y', 'e', -111);
            setKerningX('Y', ',', -92);
            setKerningX('Y', ':', -92);
            setKerningX('Y', 'a', -85);
            setKerningX('Y', 'O', -35);
            setKerningX('Y', 'A', -110);
            setKerningX('a', 'y', 0);
            setKerningX('a', 'w', 0);
            setKerningX('a', 'v', -25);
            setKerningX('a', 't', 0);
            setKerningX('a', 'p', 0);
            setKerningX('a', 'g', 0);
            setKerningX('a', 'b', 0);
            setKerningX('b', 'y', 0);
            setKerningX('b', 'v', -15);
            setKerningX('b', 'u', -20);
            setKerningX('b', '.', -40);
            setKerningX('b', 'l', 0);
            setKerningX('b', ',', 0);
            setKerningX('b', 'b', -10);
            setKerningX('c', 'y', 0);
            setKerningX('c', '.', 0);
            setKerningX('c', 'l', 0);
            setKerningX('c', 'k', 0);
            setKerningX('c', 'h', 0);
            setKerningX('c', ',', 0);
            setKerningX(':', ' ', 0);
            setKerningX(',', ' ', 0);
            setKerningX(',', '\u0092', -55);
            setKerningX(',', '\u0094', -45);
            setKerningX('d', 'y', 0);
            setKerningX('d', 'w', -15);
            setKerningX('d', 'v', 0);
            setKerningX('d', '.', 0);
            setKerningX('d', 'd', 0);
            setKerningX('d', ',', 0);
            setKerningX('e', 'y', 0);
            setKerningX('e', 'x', 0);
            setKerningX('e', 'w', 0);
            setKerningX('e', 'v', -15);
            setKerningX('e', '.', 0);
            setKerningX('e', 'p', 0);
            setKerningX('e', 'g', 0);
            setKerningX('e', ',', 0);
            setKerningX('e', 'b', 0);
            // These two pairs, led by 'f', are the only positive adjustments in the list. Every
            // other call passes zero or a negative amount.
            setKerningX('f', '\u0092', 55);
            setKerningX('f', '\u0094', 50);
            setKerningX('f', '.', -15);
            setKerningX('f', 'o', -25);
            setKerningX('f', 'l', 0);
            setKerningX('f', 'i', -25);
            setKerningX('f', 'f', 0);
            setKerningX('f', 'e', 0);
            setKerningX('f', '\0', -35);
            setKerningX('f', ',', -15);
            setKerningX('f', 'a', 0);
            setKerningX('g', 'y', 0);
            setKerningX('g', 'r', 0);
            setKerningX('g', '.', -15);
            setKerningX('g', 'o', 0);
            setKerningX('g', 'i', 0);
            setKerningX('g', 'g', 0);
            setKerningX('g', 'e', 0);
            setKerningX('g', ',', 0);
            setKerningX('g', 'a', 0);
            setKerningX('h', 'y', -15);
            setKerningX('i', 'v', -10);
            setKerningX('k', 'y', -15);
            setKerningX('k', 'o', -15);
            setKerningX('k', 'e', -10);
            setKerningX('l', 'y', 0);
            setKerningX('l', 'w', 0);
            setKerningX('m', 'y', 0);
            setKerningX('m', 'u', 0);
            setKerningX('n', 'y', 0);
            setKerningX('n', 'v', -40);
            setKerningX('n', 'u', 0);
            setKerningX('o', 'y', 0);
            setKerningX('o', 'x', 0);
            setKerningX('o', 'w', -10);
            setKerningX('o', 'v', -10);
            setKerningX('o', 'g', 0);
            setKerningX('p', 'y', 0);
            setKerningX('.', '\u0092', -55);
            setKerningX('.', '\u0094', -55);
            setKerningX('\u0093', '\u0091', 0);
            setKerningX('\u0093', 'A', -10);
            setKerningX('\u0094', ' ', 0);
            setKerningX('\u0091', '\u0091', -63);
            setKerningX('\u0091', 'A', -10);
            setKerningX('\u0092', 'v', -20);
            setKerningX('\u0092', 't', 0);
            setKerningX('\u0092', ' ', -74);
            setKerningX('\u0092', 's', -37);
            setKerningX('\u0092', 'r', -20);
            setKerningX('\u0092', '\u0092', -63);
            setKerningX('\u0092', '\u0094', 0);
            setKerningX('\u0092', 'l', 0);
            setKerningX('\u0092', 'd', -20);
            setKerningX('r', 'y', 0);
            setKerningX('r', 'v', -10);
            setKerningX('r', 'u', 0);
            setKerningX('r', 't', 0);
            setKerningX('r', 's', 0);
            setKerningX('r', 'r', 0);
            setKerningX('r', 'q', -18);
            setKerningX('r', '.', -100);
            setKerningX('r', 'p', -10);
            setKerningX('r', 'o', -18);
            setKerningX('r', 'n', -15);
            setKerningX('r', 'm', 0);
            setKerningX('r', 'l', 0);
            setKerningX('r', 'k', 0);
            setKerningX('r', 'i', 0);
            setKerningX('r', '-', -37);
            setKerningX('r', 'g', -10);
            setKerningX('r', 'e', -18);
            setKerningX('r', 'd', 0);
            setKerningX('r', ',', -92);
            setKerningX('r', 'c', -18);
            setKerningX('r', 'a', 0);
            setKerningX('s', 'w', 0);
            // Pairs led by the space character, code 32, use the same call form. The first two
            // register zero adjustments, and the remaining five register negative ones.
            setKerningX(' ', '\u0091', 0);
            setKerningX(' ', '\u0093', 0);
            setKerningX(' ', 'Y', -55);
            setKerningX(' ', 'W', -30);
            setKerningX(' ', 'V', -45);
            setKerningX(' ', 'T', -30);
            setKerningX(' ', 'A', -55);
            setKerningX('v', '.', -70);
            setKerningX('v', 'o', -10);
            setKerningX('v', 'e', -10);
            setKerningX('v', ',', -55);
            setKerningX('v', 'a', -10);
            setKerningX('w', '.', -70);
            setKerningX('w', 'o', -10);
            setKerningX('w', 'h', 0);
            setKerningX('w', 'e', 0);
            setKerningX('w', ',', -55);
            setKerningX('w', 'a', 0);
            setKerningX('x', 'e', 0);
            setKerningX('y', '.', -70);
            setKerningX('y', 'o', -25);
            setKerningX('y', 'e', -10);
            setKerningX('y', ',', -55);
            setKerningX('y', 'a', 0);
            setKerningX('z', 'o', 0);
            setKerningX('z', 'e', 0);

        }

        /// <summary>
        /// The returned name carries no weight or slant. Those come from getWindowsIsBold and
        /// getWindowsIsItalic, so the three results together describe the face.
        /// </summary>
        public override string getWindowsName()
        {
            return "times";
        }

        public override bool getSupportsCodePoint(int code_point)
        {
            // Short-circuit order matters here: both range tests run before widths is indexed, so
            // 300 or -1 return false without an exception. Within range, support means a nonzero
            // stored width. For example, 65 reads 722 and returns true, while 129 was never
            // assigned, reads 0 and returns false.
            return code_point >= mincharCode && code_point <= maxcharCode && widths[code_point] != 0;
        }

        public override bool getWindowsIsBold()
        {
            // Constant true, consistent with the bold face named by getBaseFont. It does not
            // depend on the widths or kerning data.
            return true;
        }

        public override bool getWindowsIsItalic()
        {
            // Constant false. Together with the bold flag, this marks the face as bold and
            // upright.
            return false;
        }
    }
}
