/*
 * Supplies fixed metrics for an italic Times font: a static table of advance widths for character
 * codes 32–255, vertical metrics, and per-instance kerning pairs. The static constructor fills the
 * width table once for the type, before any instance or static member is used, so every instance
 * reads the same table. The instance constructor registers a unique name and then the kerning
 * pairs through the setUniqueName and setKerningX helpers. getWidthOf scales a stored width by the
 * requested size, getSupportsCodePoint treats any code whose width stayed 0 as unsupported, and
 * the remaining overrides return constant names, style flags and metrics.
 */
namespace ibex4.fonts.generated
{
	/// <summary>
	/// Holds constant font data; instances differ only in what the constructor registers, and all
	/// of them read the one static width table.
	/// </summary>
	internal class TimesItalic : LogicalStandardFont
	{
		/// <summary>
		/// Inclusive bounds shared by getSupportsCodePoint and getWidthOf; 255 is the last index
		/// the 256-slot widths array can hold, so raising maxcharCode without enlarging the array
		/// would let those methods index past its end.
		/// </summary>
		static int mincharCode = 32;
        static int maxcharCode = 0x00ff;
        /// <summary>
        /// Returned as-is by getAscender and getDescender, on the same scale as the widths table;
        /// the descender is negative because it lies below the baseline, so the full extent from
        /// descender to ascender is 683 - (-205) = 888.
        /// </summary>
        public static int ASCENDER = 683;
        public static int DESCENDER = -205;
        public static int XHEIGHT = 441;
        public static int CAPHEIGHT = 653;
        /// <summary>
        /// Indexed directly by character code. Every slot starts at 0 and only assigned codes
        /// change, so 0 means no glyph to both getSupportsCodePoint and getWidthOf, and codes below
        /// 32 are never assigned here.
        /// </summary>
        static int[] widths = new int[256];

        /// <summary>
        /// Runs once per type before first use, so the table is complete before any width lookup or
        /// instance constructor reads it.
        /// </summary>
        static TimesItalic()
        {
            // default width is 0
            widths[' '] = 250;
            widths['!'] = 333;
            widths['"'] = 420;
            widths['#'] = 500;
            widths['$'] = 500;
            widths['%'] = 833;
            widths['&'] = 778;
            // Codes are written either as char literals or as plain numbers and are not in code
            // order. Search the whole block before adding or changing a code, because a later
            // assignment to the same index replaces an earlier one.
            widths[146] = 333;
            widths['('] = 333;
            widths[')'] = 333;
            widths['*'] = 500;
            widths['+'] = 675;
            widths[','] = 250;
            widths['-'] = 333;
            widths['.'] = 250;
            widths['/'] = 278;
            // All ten digits share width 500, so figures line up in columns; for example "12.50"
            // measures 4 × 500 + 250 = 2250 at size 1.
            widths['0'] = 500;
            widths['1'] = 500;
            widths['2'] = 500;
            widths['3'] = 500;
            widths['4'] = 500;
            widths['5'] = 500;
            widths['6'] = 500;
            widths['7'] = 500;
            widths['8'] = 500;
            widths['9'] = 500;
            widths[':'] = 333;
            widths[';'] = 333;
            widths['<'] = 675;
            widths['='] = 675;
            widths['>'] = 675;
            widths['?'] = 500;
            // The widest glyph among the printable ASCII entries; capitals here range from 333 for
            // 'I' up to 833 for 'M' and 'W'.
            widths['@'] = 920;
            widths['A'] = 611;
            widths['B'] = 611;
            widths['C'] = 667;
            widths['D'] = 722;
            widths['E'] = 611;
            widths['F'] = 611;
            widths['G'] = 722;
            widths['H'] = 722;
            widths['I'] = 333;
            widths['J'] = 444;
            widths['K'] = 667;
            widths['L'] = 556;
            widths['M'] = 833;
            widths['N'] = 667;
            widths['O'] = 722;
            widths['P'] = 611;
            widths['Q'] = 722;
            widths['R'] = 611;
            widths['S'] = 500;
            widths['T'] = 556;
            widths['U'] = 722;
            widths['V'] = 611;
            widths['W'] = 833;
            widths['X'] = 611;
            widths['Y'] = 556;
            widths['Z'] = 556;
            widths['['] = 389;
            widths['\\'] = 278;
            widths[']'] = 389;
            widths['^'] = 422;
            widths['_'] = 500;
            widths[145] = 333;
            widths['a'] = 500;
            widths['b'] = 500;
            widths['c'] = 444;
            widths['d'] = 500;
            widths['e'] = 444;
            widths['f'] = 278;
            widths['g'] = 500;
            widths['h'] = 500;
            widths['i'] = 278;
            widths['j'] = 278;
            widths['k'] = 444;
            widths['l'] = 278;
            widths['m'] = 722;
            widths['n'] = 500;
            widths['o'] = 500;
            widths['p'] = 500;
            widths['q'] = 500;
            widths['r'] = 389;
            widths['s'] = 389;
            widths['t'] = 278;
            widths['u'] = 500;
            widths['v'] = 444;
            widths['w'] = 667;
            widths['x'] = 444;
            widths['y'] = 444;
            widths['z'] = 389;
            widths['{'] = 400;
            widths['|'] = 275;
            widths['}'] = 400;
            widths['~'] = 541;
            // From here on, the entries cover codes above 126 and are all written numerically.
            widths[161] = 389;
            widths[162] = 500;
            widths[163] = 500;
            widths[165] = 500;
            widths[131] = 500;
            widths[167] = 500;
            widths[164] = 500;
            widths[39] = 214;
            widths[147] = 556;
            widths[171] = 500;
            widths[139] = 333;
            widths[155] = 333;
            widths[150] = 500;
            widths[134] = 500;
            widths[135] = 500;
            widths[183] = 250;
            widths[182] = 523;
            widths[149] = 350;
            widths[130] = 333;
            widths[132] = 556;
            widths[148] = 556;
            widths[187] = 500;
            widths[133] = 889;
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
            widths[151] = 889;
            widths[198] = 889;
            widths[170] = 276;
            widths[216] = 722;
            widths[140] = 944;
            widths[186] = 310;
            widths[230] = 667;
            widths[248] = 500;
            widths[156] = 667;
            widths[223] = 500;
            widths[142] = 556;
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
            widths[193] = 611;
            widths[244] = 500;
            widths[253] = 444;
            widths[252] = 500;
            widths[190] = 750;
            widths[226] = 500;
            widths[208] = 722;
            widths[235] = 444;
            widths[249] = 500;
            widths[153] = 980;
            widths[242] = 500;
            widths[154] = 389;
            widths[207] = 333;
            widths[250] = 500;
            widths[224] = 500;
            widths[241] = 500;
            widths[229] = 500;
            widths[158] = 389;
            widths[206] = 333;
            widths[209] = 667;
            widths[251] = 500;
            widths[202] = 611;
            widths[205] = 333;
            widths[199] = 667;
            widths[214] = 722;
            widths[138] = 500;
            widths[203] = 611;
            widths[204] = 333;
            widths[228] = 500;
            widths[210] = 722;
            widths[200] = 611;
            widths[159] = 556;
            widths[174] = 760;
            widths[213] = 722;
            widths[188] = 750;
            widths[217] = 722;
            widths[219] = 722;
            widths[222] = 611;
            widths[247] = 675;
            widths[195] = 611;
            widths[218] = 722;
            widths[212] = 722;
            widths[172] = 675;
            widths[197] = 611;
            widths[239] = 278;
            widths[237] = 278;
            widths[225] = 500;
            widths[177] = 675;
            widths[215] = 675;
            widths[220] = 722;
            widths[185] = 300;
            widths[201] = 611;
            widths[194] = 611;
            widths[169] = 760;
            widths[192] = 611;
            widths[246] = 500;
            widths[243] = 500;
            widths[176] = 400;
            widths[236] = 278;
            widths[181] = 500;
            widths[211] = 722;
            widths[240] = 500;
            widths[196] = 611;
            widths[221] = 556;
            widths[166] = 275;
            widths[189] = 750;
        }
		/// <summary>
		/// Each instance registers the same name and the same kerning pairs, so constructing
		/// several instances repeats this work without changing the widths table.
		/// </summary>
		public TimesItalic()
		{
			// Set before any kerning pair is registered.
			setUniqueName("TiIt");

			// Each call pairs a left character with the character that follows it, using the same
			// scale as the widths table. Pairs with amount 0 are still registered. For example,
			// "AV" has widths 611 + 611 and the pair entry -105.
			setKerningX('A', 'y', -55);
			setKerningX('A', 'w', -55);
			setKerningX('A', 'v', -55);
			setKerningX('A', 'u', -20);
			setKerningX('A', '\u0092', -37);
			setKerningX('A', '\u0094', 0);
			setKerningX('A', 'p', 0);
			setKerningX('A', 'Y', -55);
			setKerningX('A', 'W', -95);
			setKerningX('A', 'V', -105);
			setKerningX('A', 'U', -50);
			setKerningX('A', 'T', -37);
			setKerningX('A', 'Q', -40);
			setKerningX('A', 'O', -40);
			setKerningX('A', 'G', -35);
			setKerningX('A', 'C', -30);
			setKerningX('B', '.', 0);
			setKerningX('B', ',', 0);
			setKerningX('B', 'U', -10);
			setKerningX('B', 'A', -25);
			setKerningX('D', '.', 0);
			setKerningX('D', ',', 0);
			setKerningX('D', 'Y', -40);
			setKerningX('D', 'W', -40);
			setKerningX('D', 'V', -40);
			setKerningX('D', 'A', -35);
			setKerningX('F', 'r', -55);
			// Period and comma after 'F' get -135, among the largest adjustments in the table; 'P'
			// gets the same values for those two.
			setKerningX('F', '.', -135);
			setKerningX('F', 'o', -105);
			setKerningX('F', 'i', -45);
			setKerningX('F', 'e', -75);
			setKerningX('F', ',', -135);
			setKerningX('F', 'a', -75);
			setKerningX('F', 'A', -115);
			setKerningX('G', '.', 0);
			setKerningX('G', ',', 0);
			setKerningX('J', 'u', -35);
			setKerningX('J', '.', -25);
			setKerningX('J', 'o', -25);
			setKerningX('J', 'e', -25);
			setKerningX('J', ',', -25);
			setKerningX('J', 'a', -35);
			setKerningX('J', 'A', -40);
			setKerningX('K', 'y', -40);
			setKerningX('K', 'u', -40);
			setKerningX('K', 'o', -40);
			setKerningX('K', 'e', -35);
			setKerningX('K', 'O', -50);
			setKerningX('L', 'y', -30);
			setKerningX('L', '\u0092', -37);
			setKerningX('L', '\u0094', 0);
			setKerningX('L', 'Y', -20);
			setKerningX('L', 'W', -55);
			setKerningX('L', 'V', -55);
			setKerningX('L', 'T', -20);
			setKerningX('N', '.', 0);
			setKerningX('N', ',', 0);
			setKerningX('N', 'A', -27);
			setKerningX('O', '.', 0);
			setKerningX('O', ',', 0);
			setKerningX('O', 'Y', -50);
			setKerningX('O', 'X', -40);
			setKerningX('O', 'W', -50);
			setKerningX('O', 'V', -50);
			setKerningX('O', 'T', -40);
			setKerningX('O', 'A', -55);
			setKerningX('P', '.', -135);
			setKerningX('P', 'o', -80);
			setKerningX('P', 'e', -80);
			setKerningX('P', ',', -135);
			setKerningX('P', 'a', -80);
			setKerningX('P', 'A', -90);
			setKerningX('Q', '.', 0);
			setKerningX('Q', ',', 0);
			setKerningX('Q', 'U', -10);
			setKerningX('R', 'Y', -18);
			setKerningX('R', 'W', -18);
			setKerningX('R', 'V', -18);
			setKerningX('R', 'U', -40);
			setKerningX('R', 'T', 0);
			setKerningX('R', 'O', -40);
			setKerningX('S', '.', 0);
			setKerningX('S', ',', 0);
			setKerningX('T', 'y', -74);
			setKerningX('T', 'w', -74);
			setKerningX('T', 'u', -55);
			setKerningX('T', ';', -65);
			setKerningX('T', 'r', -55);
			setKerningX('T', '.', -74);
			setKerningX('T', 'o', -92);
			setKerningX('T', 'i', -55);
			setKerningX('T', '-', -74);
			setKerningX('T', 'h', 0);
			setKerningX('T', 'e', -92);
			setKerningX('T', ',', -74);
			setKerningX('T', ':', -55);
			setKerningX('T', 'a', -92);
			setKerningX('T', 'O', -18);
			setKerningX('T', 'A', -50);
			setKerningX('U', '.', -25);
			setKerningX('U', ',', -25);
			setKerningX('U', 'A', -40);
			setKerningX('V', 'u', -74);
			setKerningX('V', ';', -74);
			// 'V' followed by period or comma gets -129, deeper than the -111 used for 'V' before
			// the round lowercase letters a, e and o.
			setKerningX('V', '.', -129);
			setKerningX('V', 'o', -111);
			setKerningX('V', 'i', -74);
			setKerningX('V', '-', -55);
			setKerningX('V', 'e', -111);
			setKerningX('V', ',', -129);
			setKerningX('V', ':', -65);
			setKerningX('V', 'a', -111);
			setKerningX('V', 'O', -30);
			setKerningX('V', 'G', 0);
			setKerningX('V', 'A', -60);
			setKerningX('W', 'y', -70);
			setKerningX('W', 'u', -55);
			setKerningX('W', ';', -65);
			setKerningX('W', '.', -92);
			setKerningX('W', 'o', -92);
			setKerningX('W', 'i', -55);
			setKerningX('W', '-', -37);
			setKerningX('W', 'h', 0);
			setKerningX('W', 'e', -92);
			setKerningX('W', ',', -92);
			setKerningX('W', ':', -65);
			setKerningX('W', 'a', -92);
			setKerningX('W', 'O', -25);
			setKerningX('W', 'A', -60);
			setKerningX('Y', 'u', -92);
			setKerningX('Y', ';', -65);
			setKerningX('Y', '.', -92);
			setKerningX('Y', 'o', -92);
			setKerningX('Y', 'i', -74);
			setKerningX('Y', '-', -74);
			setKerningX('Y', 'e', -92);
			setKerningX('Y', ',', -92);
			setKerningX('Y', ':', -65);
			setKerningX('Y', 'a', -92);
			setKerningX('Y', 'O', -15);
			setKerningX('Y', 'A', -50);
			setKerningX('a', 'y', 0);
			setKerningX('a', 'w', 0);
			setKerningX('a', 'v', 0);
			setKerningX('a', 't', 0);
			setKerningX('a', 'p', 0);
			setKerningX('a', 'g', -10);
			setKerningX('a', 'b', 0);
			setKerningX('b', 'y', 0);
			setKerningX('b', 'v', 0);
			setKerningX('b', 'u', -20);
			setKerningX('b', '.', -40);
			setKerningX('b', 'l', 0);
			setKerningX('b', ',', 0);
			setKerningX('b', 'b', 0);
			setKerningX('c', 'y', 0);
			setKerningX('c', '.', 0);
			setKerningX('c', 'l', 0);
			setKerningX('c', 'k', -20);
			setKerningX('c', 'h', -15);
			setKerningX('c', ',', 0);
			setKerningX(':', ' ', 0);
			setKerningX(',', ' ', 0);
			setKerningX(',', '\u0092', -140);
			setKerningX(',', '\u0094', -140);
			setKerningX('d', 'y', 0);
			setKerningX('d', 'w', 0);
			setKerningX('d', 'v', 0);
			setKerningX('d', '.', 0);
			setKerningX('d', 'd', 0);
			setKerningX('d', ',', 0);
			setKerningX('e', 'y', -30);
			setKerningX('e', 'x', -20);
			setKerningX('e', 'w', -15);
			setKerningX('e', 'v', -15);
			setKerningX('e', '.', -15);
			setKerningX('e', 'p', 0);
			setKerningX('e', 'g', -40);
			setKerningX('e', ',', -10);
			setKerningX('e', 'b', 0);
			// The only positive amount in the list, so this pair moves the other way from every
			// other entry.
			setKerningX('f', '\u0092', 92);
			setKerningX('f', '\u0094', 0);
			setKerningX('f', '.', -15);
			setKerningX('f', 'o', 0);
			setKerningX('f', 'l', 0);
			setKerningX('f', 'i', -20);
			setKerningX('f', 'f', -18);
			setKerningX('f', 'e', 0);
			setKerningX('f', '\0', -60);
			setKerningX('f', ',', -10);
			setKerningX('f', 'a', 0);
			setKerningX('g', 'y', 0);
			setKerningX('g', 'r', 0);
			setKerningX('g', '.', -15);
			setKerningX('g', 'o', 0);
			setKerningX('g', 'i', 0);
			setKerningX('g', 'g', -10);
			setKerningX('g', 'e', -10);
			setKerningX('g', ',', -10);
			setKerningX('g', 'a', 0);
			setKerningX('h', 'y', 0);
			setKerningX('i', 'v', 0);
			setKerningX('k', 'y', -10);
			setKerningX('k', 'o', -10);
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
			setKerningX('o', 'w', 0);
			setKerningX('o', 'v', -10);
			setKerningX('o', 'g', -10);
			setKerningX('p', 'y', 0);
			setKerningX('.', '\u0092', -140);
			setKerningX('.', '\u0094', -140);
			setKerningX('\u0093', '\u0091', 0);
			setKerningX('\u0093', 'A', 0);
			setKerningX('\u0094', ' ', 0);
			setKerningX('\u0091', '\u0091', -111);
			setKerningX('\u0091', 'A', 0);
			setKerningX('\u0092', 'v', -10);
			setKerningX('\u0092', 't', -30);
			setKerningX('\u0092', ' ', -111);
			setKerningX('\u0092', 's', -40);
			setKerningX('\u0092', 'r', -25);
			setKerningX('\u0092', '\u0092', -111);
			setKerningX('\u0092', '\u0094', 0);
			setKerningX('\u0092', 'l', 0);
			setKerningX('\u0092', 'd', -25);
			setKerningX('r', 'y', 0);
			setKerningX('r', 'v', 0);
			setKerningX('r', 'u', 0);
			setKerningX('r', 't', 0);
			setKerningX('r', 's', -10);
			setKerningX('r', 'r', 0);
			setKerningX('r', 'q', -37);
			// 'r' before period or comma gets -111, much deeper than its -37 before round letters
			// such as c, d, e, g and q.
			setKerningX('r', '.', -111);
			setKerningX('r', 'p', 0);
			setKerningX('r', 'o', -45);
			setKerningX('r', 'n', 0);
			setKerningX('r', 'm', 0);
			setKerningX('r', 'l', 0);
			setKerningX('r', 'k', 0);
			setKerningX('r', 'i', 0);
			setKerningX('r', '-', -20);
			setKerningX('r', 'g', -37);
			setKerningX('r', 'e', -37);
			setKerningX('r', 'd', -37);
			setKerningX('r', ',', -111);
			setKerningX('r', 'c', -37);
			setKerningX('r', 'a', -15);
			setKerningX('s', 'w', 0);
			setKerningX(' ', '\u0091', 0);
			setKerningX(' ', '\u0093', 0);
			// Space before 'Y' gets -75, the deepest of the five space entries; before 'T' and 'A'
			// it is only -18.
			setKerningX(' ', 'Y', -75);
			setKerningX(' ', 'W', -40);
			setKerningX(' ', 'V', -35);
			setKerningX(' ', 'T', -18);
			setKerningX(' ', 'A', -18);
			setKerningX('v', '.', -74);
			setKerningX('v', 'o', 0);
			setKerningX('v', 'e', 0);
			setKerningX('v', ',', -74);
			setKerningX('v', 'a', 0);
			setKerningX('w', '.', -74);
			setKerningX('w', 'o', 0);
			setKerningX('w', 'h', 0);
			setKerningX('w', 'e', 0);
			setKerningX('w', ',', -74);
			setKerningX('w', 'a', 0);
			setKerningX('x', 'e', 0);
			setKerningX('y', '.', -55);
			setKerningX('y', 'o', 0);
			setKerningX('y', 'e', 0);
			setKerningX('y', ',', -55);
			setKerningX('y', 'a', 0);
			setKerningX('z', 'o', 0);
			setKerningX('z', 'e', 0);
		}

        /// <summary>
        /// Together with getWindowsIsBold and getWindowsIsItalic, this reports the family "times"
        /// as not bold and italic.
        /// </summary>
        public override string getWindowsName()
		{
			return "times";
		}
        /// <summary>
        /// Returns true only when the code lies in 32–255 and has a nonzero width. For example, 31
        /// fails the range check, 'A' with width 611 passes, and 127, which is never assigned,
        /// fails because its width is 0.
        /// </summary>
        public override bool getSupportsCodePoint(int code_point)
        {
            // The && operators short-circuit left to right, so widths is indexed only after both
            // bounds pass; negative or larger codes return false instead of throwing.
            return code_point >= mincharCode && code_point <= maxcharCode && widths[code_point] != 0;
        }
		public override bool getWindowsIsBold()
		{
			return false;
		}

		public override bool getWindowsIsItalic()
		{
			return true;
		}

        /// <summary>
        /// Returns the shared static value, so it does not change between instances.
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
        /// glyphIndex is not read here; the result depends only on the code and the size.
        /// </summary>
        public override int getWidthOf(int ch, int glyphIndex, float size)
        {
            // Codes outside 32–255 return 0 before any array access, just as in-range codes that
            // were never assigned do, so a 0 width cannot tell those two cases apart.
            if (ch < mincharCode || ch > maxcharCode)
            {
                return 0;
            }
            // The int width is multiplied by the float size and then cast, which truncates toward
            // zero. For example, 'A' at size 12 gives 611 × 12 = 7332, and at size 10.5 gives
            // 6415.5, returned as 6415; the result stays on the table's per-1000 scale times the
            // size.
            return (int)(widths[ch] * size);
        }

        /// <summary>
        /// "Times-Italic" is the PDF name of one of the standard 14 fonts, as distinct from the
        /// family name that getWindowsName returns.
        /// </summary>
        public override string getBaseFont()
        {
            return "Times-Italic";
        }
    }
}
