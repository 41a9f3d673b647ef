/*
 * Supplies fixed metrics for one standard font face by overriding members of LogicalStandardFont:
 * per-character advance widths, vertical metrics, kerning pairs, a base-font name, and a Windows
 * name with bold and italic flags. A static constructor fills a shared 256-entry width table once
 * for the type. Each instance constructor then registers its name and kerning pairs through
 * base-class setters. Width and support queries both read that table behind the same 32..255 range
 * test. Codes outside that range, and in-range codes that were never given a width, get width 0
 * and are reported unsupported.
 */
namespace ibex4.fonts.generated
{
    /// <summary>
    /// Internal, so only code in this assembly can use the type directly; callers work with it
    /// through the LogicalStandardFont overrides below.
    /// </summary>
    internal class TimesBoldItalic : LogicalStandardFont
    {
        /// <summary>
        /// Bounds of the character codes the width table answers for. getWidthOf and
        /// getSupportsCodePoint both test against them before indexing widths. The upper bound of
        /// 255 is also the last index of the 256-entry array, so changing either bound without
        /// resizing the array would make those lookups index outside it or leave entries
        /// unreachable.
        /// </summary>
        private static int mincharCode = 32;
        private static int maxcharCode = 255;
        /// <summary>
        /// Vertical metrics held as shared public statics: DESCENDER is negative while the other
        /// three are positive. Only ASCENDER and DESCENDER are returned by overrides in this class;
        /// XHEIGHT and CAPHEIGHT are exposed only as fields.
        /// </summary>
        public static int ASCENDER = 699;
        public static int DESCENDER =  -205;
        public static int XHEIGHT = 462;
        public static int CAPHEIGHT = 669;

        /// <summary>
        /// Returns the shared static value, so every instance reports the same ascender, and any
        /// assignment to the public static field is seen by all instances at once.
        /// </summary>
        public override int getAscender()
        {
            return ASCENDER;
        }

        public override int getDescender()
        {
            return DESCENDER;
        }


        /// <summary>
        /// Advance width for each character code, indexed directly by the code. Entries that are
        /// never assigned keep the array default of 0. getWidthOf returns that 0 as is, and
        /// getSupportsCodePoint treats it as no glyph. For example, widths[127] is never set, so
        /// code 127 has width 0 and is reported unsupported.
        /// </summary>
        private static int[] widths = new int[256];

        /// <summary>
        /// A static constructor runs once before the type is first used, so the table is complete
        /// before any instance constructor or width query reads it. The assignments are not in
        /// numeric order. To find the width of a code, search the list for its index rather than
        /// counting positions.
        /// </summary>
        static TimesBoldItalic() {
        	widths[32] = 250;
        	widths[33] = 389;
        	widths[34] = 555;
        	widths[35] = 500;
        	widths[36] = 500;
        	widths[37] = 833;
        	widths[38] = 778;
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
        	widths[64] = 832;
        	widths[65] = 667;
        	widths[66] = 667;
        	widths[67] = 667;
        	widths[68] = 722;
        	widths[69] = 667;
        	widths[70] = 667;
        	widths[71] = 722;
        	widths[72] = 778;
        	widths[73] = 389;
        	widths[74] = 500;
        	widths[75] = 667;
        	widths[76] = 611;
        	widths[77] = 889;
        	widths[78] = 722;
        	widths[79] = 722;
        	widths[80] = 611;
        	widths[81] = 722;
        	widths[82] = 667;
        	widths[83] = 556;
        	widths[84] = 611;
        	widths[85] = 722;
        	widths[86] = 667;
        	widths[87] = 889;
        	widths[88] = 667;
        	widths[89] = 611;
        	widths[90] = 611;
        	widths[91] = 333;
        	widths[92] = 278;
        	widths[93] = 333;
        	widths[94] = 570;
        	widths[95] = 500;
        	widths[145] = 333;
        	widths[97] = 500;
        	widths[98] = 500;
        	widths[99] = 444;
        	widths[100] = 500;
        	widths[101] = 444;
        	widths[102] = 333;
        	widths[103] = 500;
        	widths[104] = 556;
        	widths[105] = 278;
        	widths[106] = 278;
        	widths[107] = 500;
        	widths[108] = 278;
        	widths[109] = 778;
        	widths[110] = 556;
        	widths[111] = 500;
        	widths[112] = 500;
        	widths[113] = 500;
        	widths[114] = 389;
        	widths[115] = 389;
        	widths[116] = 278;
        	widths[117] = 556;
        	widths[118] = 444;
        	widths[119] = 667;
        	widths[120] = 500;
        	widths[121] = 444;
        	widths[122] = 389;
        	widths[123] = 348;
        	widths[124] = 220;
        	widths[125] = 348;
        	widths[126] = 570;
        	widths[161] = 389;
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
        	widths[182] = 500;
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
        	widths[198] = 944;
        	widths[170] = 266;
        	widths[216] = 722;
        	widths[140] = 944;
        	widths[186] = 300;
        	widths[230] = 722;
        	widths[248] = 500;
        	widths[156] = 722;
        	widths[223] = 500;
        	widths[142] = 611;
        	widths[231] = 444;
        	widths[255] = 444;
        	widths[227] = 500;
        	widths[238] = 278;
        	widths[179] = 300;
        	widths[234] = 444;
        	widths[254] = 500;
        	widths[232] = 444;
        	widths[178] = 300;
        	widths[233] = 444;
        	widths[245] = 500;
        	widths[193] = 667;
        	widths[244] = 500;
        	widths[253] = 444;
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
        	widths[158] = 389;
        	widths[206] = 389;
        	widths[209] = 722;
        	widths[251] = 556;
        	widths[202] = 667;
        	widths[205] = 389;
        	widths[199] = 667;
        	widths[214] = 722;
        	widths[138] = 556;
        	widths[203] = 667;
        	widths[204] = 389;
        	widths[228] = 500;
        	widths[210] = 722;
        	widths[200] = 667;
        	widths[159] = 611;
        	widths[174] = 747;
        	widths[213] = 722;
        	widths[188] = 750;
        	widths[217] = 722;
        	widths[219] = 722;
        	widths[222] = 611;
        	widths[247] = 570;
        	widths[195] = 667;
        	widths[218] = 722;
        	widths[212] = 722;
        	widths[172] = 606;
        	widths[197] = 667;
        	widths[239] = 278;
        	widths[237] = 278;
        	widths[225] = 500;
        	widths[177] = 570;
        	widths[215] = 570;
        	widths[220] = 722;
        	widths[185] = 300;
        	widths[201] = 667;
        	widths[194] = 667;
        	widths[169] = 747;
        	widths[192] = 667;
        	widths[246] = 500;
        	widths[243] = 500;
        	widths[176] = 400;
        	widths[236] = 278;
        	widths[181] = 576;
        	widths[211] = 722;
        	widths[240] = 500;
        	widths[196] = 667;
        	widths[221] = 611;
        	widths[166] = 220;
        	widths[189] = 750;

        }

        /// <summary>
        /// Each call registers the unique name and the full set of kerning pairs through base-class
        /// setters, so every new instance repeats this work. The width table, by contrast, is
        /// filled once per type.
        /// </summary>
        public TimesBoldItalic()
        {
            // The name is passed to the base class exactly as written, before any kerning pair is
            // registered.
            setUniqueName("TiBI");

        	// Each call passes a left character, a right character, then an integer adjustment,
        	// grouped by left character. Most values are negative, and zero-valued pairs are
        	// passed to the setter alongside non-zero ones. The escaped characters used here are
        	// codes 145 to 148, and each of those also has an entry in the width table.
        	setKerningX('A', 'y', -74);
        	setKerningX('A', 'w', -74);
        	setKerningX('A', 'v', -74);
        	setKerningX('A', 'u', -30);
        	setKerningX('A', '\u0092',-74);
        	setKerningX('A', '\u0094',0);
        	setKerningX('A', 'p', 0);
        	setKerningX('A', 'Y', -70);
        	setKerningX('A', 'W', -100);
        	setKerningX('A', 'V', -95);
        	setKerningX('A', 'U', -50);
        	setKerningX('A', 'T', -55);
        	setKerningX('A', 'Q', -55);
        	setKerningX('A', 'O', -50);
        	setKerningX('A', 'G', -60);
        	setKerningX('A', 'C', -65);
        	setKerningX('B', '.', 0);
        	setKerningX('B', ',', 0);
        	setKerningX('B', 'U', -10);
        	setKerningX('B', 'A', -25);
        	setKerningX('D', '.', 0);
        	setKerningX('D', ',', 0);
        	setKerningX('D', 'Y', -50);
        	setKerningX('D', 'W', -40);
        	setKerningX('D', 'V', -50);
        	setKerningX('D', 'A', -25);
        	setKerningX('F', 'r', -50);
        	setKerningX('F', '.', -129);
        	setKerningX('F', 'o', -70);
        	setKerningX('F', 'i', -40);
        	setKerningX('F', 'e', -100);
        	setKerningX('F', ',', -129);
        	setKerningX('F', 'a', -95);
        	setKerningX('F', 'A', -100);
        	setKerningX('G', '.', 0);
        	setKerningX('G', ',', 0);
        	setKerningX('J', 'u', -40);
        	setKerningX('J', '.', -10);
        	setKerningX('J', 'o', -40);
        	setKerningX('J', 'e', -40);
        	setKerningX('J', ',', -10);
        	setKerningX('J', 'a', -40);
        	setKerningX('J', 'A', -25);
        	setKerningX('K', 'y', -20);
        	setKerningX('K', 'u', -20);
        	setKerningX('K', 'o', -25);
        	setKerningX('K', 'e', -25);
        	setKerningX('K', 'O', -30);
        	setKerningX('L', 'y', -37);
        	setKerningX('L', '\u0092',-55);
        	setKerningX('L', '\u0094',0);
        	setKerningX('L', 'Y', -37);
        	setKerningX('L', 'W', -37);
        	setKerningX('L', 'V', -37);
        	setKerningX('L', 'T', -18);
        	setKerningX('N', '.', 0);
        	setKerningX('N', ',', 0);
        	setKerningX('N', 'A', -30);
        	setKerningX('O', '.', 0);
        	setKerningX('O', ',', 0);
        	setKerningX('O', 'Y', -50);
        	setKerningX('O', 'X', -40);
        	setKerningX('O', 'W', -50);
        	setKerningX('O', 'V', -50);
        	setKerningX('O', 'T', -40);
        	setKerningX('O', 'A', -40);
        	setKerningX('P', '.', -129);
        	setKerningX('P', 'o', -55);
        	setKerningX('P', 'e', -50);
        	setKerningX('P', ',', -129);
        	setKerningX('P', 'a', -40);
        	setKerningX('P', 'A', -85);
        	setKerningX('Q', '.', 0);
        	setKerningX('Q', ',', 0);
        	setKerningX('Q', 'U', -10);
        	setKerningX('R', 'Y', -18);
        	setKerningX('R', 'W', -18);
        	setKerningX('R', 'V', -18);
        	setKerningX('R', 'U', -40);
        	setKerningX('R', 'T', -30);
        	setKerningX('R', 'O', -40);
        	setKerningX('S', '.', 0);
        	setKerningX('S', ',', 0);
        	setKerningX('T', 'y', -37);
        	setKerningX('T', 'w', -37);
        	setKerningX('T', 'u', -37);
        	setKerningX('T', ';', -74);
        	setKerningX('T', 'r', -37);
        	setKerningX('T', '.', -92);
        	setKerningX('T', 'o', -95);
        	setKerningX('T', 'i', -37);
        	setKerningX('T', '-', -92);
        	setKerningX('T', 'h', 0);
        	setKerningX('T', 'e', -92);
        	setKerningX('T', ',', -92);
        	setKerningX('T', ':', -74);
        	setKerningX('T', 'a', -92);
        	setKerningX('T', 'O', -18);
        	setKerningX('T', 'A', -55);
        	setKerningX('U', '.', 0);
        	setKerningX('U', ',', 0);
        	setKerningX('U', 'A', -45);
        	setKerningX('V', 'u', -55);
        	setKerningX('V', ';', -74);
        	setKerningX('V', '.', -129);
        	setKerningX('V', 'o', -111);
        	setKerningX('V', 'i', -55);
        	setKerningX('V', '-', -70);
        	setKerningX('V', 'e', -111);
        	setKerningX('V', ',', -129);
        	setKerningX('V', ':', -74);
        	setKerningX('V', 'a', -111);
        	setKerningX('V', 'O', -30);
        	setKerningX('V', 'G', -10);
        	setKerningX('V', 'A', -85);
        	setKerningX('W', 'y', -55);
        	setKerningX('W', 'u', -55);
        	setKerningX('W', ';', -55);
        	setKerningX('W', '.', -74);
        	setKerningX('W', 'o', -80);
        	setKerningX('W', 'i', -37);
        	setKerningX('W', '-', -50);
        	setKerningX('W', 'h', 0);
        	setKerningX('W', 'e', -90);
        	setKerningX('W', ',', -74);
        	setKerningX('W', ':', -55);
        	setKerningX('W', 'a', -85);
        	setKerningX('W', 'O', -15);
        	setKerningX('W', 'A', -74);
        	setKerningX('Y', 'u', -92);
        	setKerningX('Y', ';', -92);
        	setKerningX('Y', '.', -74);
        	setKerningX('Y', 'o', -111);
        	setKerningX('Y', 'i', -55);
        	setKerningX('Y', '-', -92);
        	setKerningX('Y', 'e', -111);
        	setKerningX('Y', ',', -92);
        	setKerningX('Y', ':', -92);
        	setKerningX('Y', 'a', -92);
        	setKerningX('Y', 'O', -25);
        	setKerningX('Y', 'A', -74);
        	setKerningX('a', 'y', 0);
        	setKerningX('a', 'w', 0);
        	setKerningX('a', 'v', 0);
        	setKerningX('a', 't', 0);
        	setKerningX('a', 'p', 0);
        	setKerningX('a', 'g', 0);
        	setKerningX('a', 'b', 0);
        	setKerningX('b', 'y', 0);
        	setKerningX('b', 'v', 0);
        	setKerningX('b', 'u', -20);
        	setKerningX('b', '.', -40);
        	setKerningX('b', 'l', 0);
        	setKerningX('b', ',', 0);
        	setKerningX('b', 'b', -10);
        	setKerningX('c', 'y', 0);
        	setKerningX('c', '.', 0);
        	setKerningX('c', 'l', 0);
        	setKerningX('c', 'k', -10);
        	setKerningX('c', 'h', -10);
        	setKerningX('c', ',', 0);
        	// Pairs in this group have punctuation as the left character and a space or an escaped
        	// code on the right. Space is code 32, the lowest code the width table covers.
        	setKerningX(':', ' ', 0);
        	setKerningX(',', ' ', 0);
        	setKerningX(',', '\u0092',-95);
        	setKerningX(',', '\u0094',-95);
        	setKerningX('d', 'y', 0);
        	setKerningX('d', 'w', 0);
        	setKerningX('d', 'v', 0);
        	setKerningX('d', '.', 0);
        	setKerningX('d', 'd', 0);
        	setKerningX('d', ',', 0);
        	setKerningX('e', 'y', 0);
        	setKerningX('e', 'x', 0);
        	setKerningX('e', 'w', 0);
        	setKerningX('e', 'v', 0);
        	setKerningX('e', '.', 0);
        	setKerningX('e', 'p', 0);
        	setKerningX('e', 'g', 0);
        	setKerningX('e', ',', 0);
        	setKerningX('e', 'b', -10);
        	setKerningX('f', '\u0092',55);
        	setKerningX('f', '\u0094',0);
        	setKerningX('f', '.', -10);
        	setKerningX('f', 'o', -10);
        	setKerningX('f', 'l', 0);
        	setKerningX('f', 'i', 0);
        	setKerningX('f', 'f', -18);
        	setKerningX('f', 'e', -10);
        	setKerningX('f', '\0',-30);
        	setKerningX('f', ',', -10);
        	setKerningX('f', 'a', 0);
        	setKerningX('g', 'y', 0);
        	setKerningX('g', 'r', 0);
        	setKerningX('g', '.', 0);
        	setKerningX('g', 'o', 0);
        	setKerningX('g', 'i', 0);
        	setKerningX('g', 'g', 0);
        	setKerningX('g', 'e', 0);
        	setKerningX('g', ',', 0);
        	setKerningX('g', 'a', 0);
        	setKerningX('h', 'y', 0);
        	setKerningX('i', 'v', 0);
        	setKerningX('k', 'y', 0);
        	setKerningX('k', 'o', -10);
        	setKerningX('k', 'e', -30);
        	setKerningX('l', 'y', 0);
        	setKerningX('l', 'w', 0);
        	setKerningX('m', 'y', 0);
        	setKerningX('m', 'u', 0);
        	setKerningX('n', 'y', 0);
        	setKerningX('n', 'v', -40);
        	setKerningX('n', 'u', 0);
        	setKerningX('o', 'y', -10);
        	setKerningX('o', 'x', -10);
        	setKerningX('o', 'w', -25);
        	setKerningX('o', 'v', -15);
        	setKerningX('o', 'g', 0);
        	setKerningX('p', 'y', 0);
        	setKerningX('.', '\u0092',-95);
        	setKerningX('.', '\u0094',-95);
        	setKerningX('\u0093','\u0091',0);
        	setKerningX('\u0093','A',0);
        	setKerningX('\u0094',' ',0);
        	setKerningX('\u0091','\u0091',-74);
        	setKerningX('\u0091','A',0);
        	setKerningX('\u0092','v', -15);
        	setKerningX('\u0092','t', -37);
        	setKerningX('\u0092',' ', -74);
        	setKerningX('\u0092','s', -74);
        	setKerningX('\u0092','r', -15);
        	setKerningX('\u0092','\u0092',-74);
        	setKerningX('\u0092','\u0094',0);
        	setKerningX('\u0092','l', 0);
        	setKerningX('\u0092','d', -15);
        	setKerningX('r', 'y', 0);
        	setKerningX('r', 'v', 0);
        	setKerningX('r', 'u', 0);
        	setKerningX('r', 't', 0);
        	setKerningX('r', 's', 0);
        	setKerningX('r', 'r', 0);
        	setKerningX('r', 'q', 0);
        	setKerningX('r', '.', -65);
        	setKerningX('r', 'p', 0);
        	setKerningX('r', 'o', 0);
        	setKerningX('r', 'n', 0);
        	setKerningX('r', 'm', 0);
        	setKerningX('r', 'l', 0);
        	setKerningX('r', 'k', 0);
        	setKerningX('r', 'i', 0);
        	setKerningX('r', '-', 0);
        	setKerningX('r', 'g', 0);
        	setKerningX('r', 'e', 0);
        	setKerningX('r', 'd', 0);
        	setKerningX('r', ',', -65);
        	setKerningX('r', 'c', 0);
        	setKerningX('r', 'a', 0);
        	setKerningX('s', 'w', 0);
        	// Space as the left character: these adjustments pair a preceding space with the
        	// capitals and escaped codes listed.
        	setKerningX(' ', '\u0091',0);
        	setKerningX(' ', '\u0093',0);
        	setKerningX(' ', 'Y', -70);
        	setKerningX(' ', 'W', -70);
        	setKerningX(' ', 'V', -70);
        	setKerningX(' ', 'T', 0);
        	setKerningX(' ', 'A', -37);
        	setKerningX('v', '.', -37);
        	setKerningX('v', 'o', -15);
        	setKerningX('v', 'e', -15);
        	setKerningX('v', ',', -37);
        	setKerningX('v', 'a', 0);
        	setKerningX('w', '.', -37);
        	setKerningX('w', 'o', -15);
        	setKerningX('w', 'h', 0);
        	setKerningX('w', 'e', -10);
        	setKerningX('w', ',', -37);
        	setKerningX('w', 'a', -10);
        	setKerningX('x', 'e', -10);
        	setKerningX('y', '.', -37);
        	setKerningX('y', 'o', 0);
        	setKerningX('y', 'e', 0);
        	setKerningX('y', ',', -37);
        	setKerningX('y', 'a', 0);
        	setKerningX('z', 'o', 0);
        	setKerningX('z', 'e', 0);

        }

    /// <summary>
    /// Scales the table width for code ch by size; the int cast truncates toward zero. Example: 'A'
    /// is code 65 and widths[65] = 667, so size 12 gives 8004, and size 0.5f gives 333.5, truncated
    /// to 333. The glyphIndex argument is not read.
    /// </summary>
    public override int getWidthOf(int ch, int glyphIndex, float size)
        {
            // The range guard runs before indexing. A code below 32, such as tab (9), or above
            // 255, such as 300, returns 0 without touching the array. Without the guard, an index
            // below 0 or above 255 would throw.
            if (ch < mincharCode || ch > maxcharCode)
                return 0;
            // Nothing clamps size, so a negative size yields a negative width, and size 0 yields 0
            // for every code.
            return (int)(widths[ch] * size);
        }

    	public override string getBaseFont() { return "Times-BoldItalic"; }
    	/// <summary>
    	/// The Windows name alone carries no weight or slant; the two overrides at the end of this
    	/// class return true for bold and italic to supply that.
    	/// </summary>
    	public override string getWindowsName() { return "times"; }


    /// <summary>
    /// Returns true only when the code lies in 32..255 and its table width is non-zero.
    /// </summary>
    public override bool getSupportsCodePoint(int code_point)
    {
        // The && operators short-circuit left to right, so widths is indexed only after both
        // bounds hold; moving the array test first would let 256 or -1 throw. Examples: 65 gives
        // true, 127 gives false because its slot was never filled, and 31 gives false from the
        // range test alone.
        return code_point >= mincharCode && code_point <= maxcharCode && widths[code_point] != 0;
    }
    /// <summary>
    /// Both style flags are constant true and do not depend on any instance state.
    /// </summary>
    public override bool getWindowsIsBold() 	{ return true; }
    	public override bool getWindowsIsItalic() 	{ return true; }

}
}
