/*
 * Builds a fixed lookup from Unicode code points to numbers from 0 to 255 and answers queries
 * against it. A static constructor fills one shared map once, before the first call to
 * getGlyphIndex. The map holds 244 pairs: ASCII keeps its own values, and the upper half holds
 * Latin-1 symbols, Baltic and Central European letters and spacing accents. Twelve values in the
 * upper half (129, 131, 136, 138, 140, 144, 152, 154, 156, 159, 161 and 165) are never assigned.
 * getGlyphIndex only reads the map and returns 0 for any code point without an entry.
 */
using ibex4;
using ibex4.collections;



namespace ibex4.fonts
{
    /// <summary>
    /// Abstract with only static members, so no instance can be created; all use goes through the
    /// static getGlyphIndex.
    /// </summary>
    public abstract class CodePage1257
    {
        /// <summary>
        /// Keyed by the integer code point of a character, with the value it is assigned in the
        /// range 0 to 255. It is filled only by the static constructor, and afterwards
        /// getGlyphIndex only reads it.
        /// </summary>
        private static ExtendedMap<int, int> _unicode_to_glyph_index;

        /// <summary>
        /// The runtime runs this once, before any static member is first used, so every entry
        /// exists before the first lookup.
        /// </summary>
        static CodePage1257()
        {
            // Index 0 into each one-character literal below. char.ConvertToUtf32 returns the code
            // point of the character at that index.
            int tpChar = 0;
            _unicode_to_glyph_index = new ExtendedMap<int, int>();
            // From NUL up to DEL each code point maps to the same number, so U+0000 gives 0. A
            // lookup result of 0 is therefore also what a miss returns.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\0", tpChar), 0);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1", tpChar), 1);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x2", tpChar), 2);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x3", tpChar), 3);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x4", tpChar), 4);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x5", tpChar), 5);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x6", tpChar), 6);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\a", tpChar), 7);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\b", tpChar), 8);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\t", tpChar), 9);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\n", tpChar), 10);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\v", tpChar), 11);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\f", tpChar), 12);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\r", tpChar), 13);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\xe", tpChar), 14);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\xf", tpChar), 15);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x10", tpChar), 16);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x11", tpChar), 17);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x12", tpChar), 18);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x13", tpChar), 19);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x14", tpChar), 20);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x15", tpChar), 21);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x16", tpChar), 22);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x17", tpChar), 23);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x18", tpChar), 24);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x19", tpChar), 25);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1a", tpChar), 26);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1b", tpChar), 27);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1c", tpChar), 28);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1d", tpChar), 29);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1e", tpChar), 30);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x1f", tpChar), 31);
            // Printable ASCII keeps identity too: the space is 32, and 'A' further down is 65.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(" ", tpChar), 32);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("!", tpChar), 33);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\"", tpChar), 34);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("#", tpChar), 35);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("$", tpChar), 36);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("%", tpChar), 37);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("&", tpChar), 38);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("'", tpChar), 39);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("(", tpChar), 40);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(")", tpChar), 41);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("*", tpChar), 42);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("+", tpChar), 43);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(",", tpChar), 44);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("-", tpChar), 45);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(".", tpChar), 46);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("/", tpChar), 47);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("0", tpChar), 48);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("1", tpChar), 49);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("2", tpChar), 50);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("3", tpChar), 51);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("4", tpChar), 52);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("5", tpChar), 53);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("6", tpChar), 54);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("7", tpChar), 55);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("8", tpChar), 56);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("9", tpChar), 57);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(":", tpChar), 58);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(";", tpChar), 59);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("<", tpChar), 60);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("=", tpChar), 61);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32(">", tpChar), 62);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("?", tpChar), 63);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("@", tpChar), 64);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("A", tpChar), 65);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("B", tpChar), 66);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("C", tpChar), 67);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("D", tpChar), 68);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("E", tpChar), 69);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("F", tpChar), 70);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("G", tpChar), 71);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("H", tpChar), 72);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("I", tpChar), 73);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("J", tpChar), 74);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("K", tpChar), 75);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("L", tpChar), 76);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("M", tpChar), 77);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("N", tpChar), 78);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("O", tpChar), 79);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("P", tpChar), 80);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Q", tpChar), 81);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("R", tpChar), 82);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("S", tpChar), 83);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("T", tpChar), 84);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("U", tpChar), 85);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("V", tpChar), 86);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("W", tpChar), 87);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("X", tpChar), 88);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Y", tpChar), 89);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Z", tpChar), 90);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("[", tpChar), 91);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\\", tpChar), 92);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("]", tpChar), 93);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("^", tpChar), 94);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("_", tpChar), 95);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("`", tpChar), 96);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("a", tpChar), 97);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("b", tpChar), 98);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("c", tpChar), 99);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("d", tpChar), 100);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("e", tpChar), 101);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("f", tpChar), 102);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("g", tpChar), 103);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("h", tpChar), 104);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("i", tpChar), 105);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("j", tpChar), 106);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("k", tpChar), 107);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("l", tpChar), 108);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("m", tpChar), 109);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("n", tpChar), 110);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("o", tpChar), 111);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("p", tpChar), 112);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("q", tpChar), 113);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("r", tpChar), 114);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("s", tpChar), 115);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("t", tpChar), 116);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("u", tpChar), 117);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("v", tpChar), 118);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("w", tpChar), 119);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("x", tpChar), 120);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("y", tpChar), 121);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("z", tpChar), 122);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("{", tpChar), 123);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("|", tpChar), 124);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("}", tpChar), 125);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("~", tpChar), 126);
            // DEL, code point 127, closes the identity range. Values above this are assigned by
            // position and no longer follow the code point.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x7f", tpChar), 127);
            // The euro sign U+20AC (8364) gets 128. The next entry jumps to 130, so 129 is never
            // produced by getGlyphIndex.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("€", tpChar), 128);
            // In the 128 to 160 range only some values are used. 131, 136, 138, 140, 144, 152,
            // 154, 156 and 159 are skipped, and no key leads to them.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‚", tpChar), 130);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("„", tpChar), 132);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("…", tpChar), 133);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("†", tpChar), 134);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‡", tpChar), 135);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‰", tpChar), 137);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‹", tpChar), 139);
            // The diaeresis ¨ (U+00A8, code point 168) gets 141 instead of its own code point. The
            // value 168 is given to Ø further down.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¨", tpChar), 141);
            // Spacing accents take the remaining low slots: caron ˇ U+02C7 gets 142, and the
            // cedilla ¸ (U+00B8) gets 143 instead of 184.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ˇ", tpChar), 142);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¸", tpChar), 143);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‘", tpChar), 145);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("’", tpChar), 146);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("“", tpChar), 147);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("”", tpChar), 148);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("•", tpChar), 149);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("–", tpChar), 150);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("—", tpChar), 151);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("™", tpChar), 153);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("›", tpChar), 155);
            // The macron ¯ (U+00AF) gets 157 and the ogonek ˛ U+02DB gets 158, because 175 and 184
            // are used for Æ and ø.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¯", tpChar), 157);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("˛", tpChar), 158);
            // The no-break space keeps 160. The next entry is 162, so 161 is never produced, and
            // 165 is skipped the same way after ¤.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00a0", tpChar), 160);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¢", tpChar), 162);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("£", tpChar), 163);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¤", tpChar), 164);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¦", tpChar), 166);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("§", tpChar), 167);
            // Ø (U+00D8, code point 216) gets 168. So the code point of a Latin-1 letter does not
            // predict its value here; 216 is used for Ų instead.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ø", tpChar), 168);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("©", tpChar), 169);
            // Ŗ (U+0156) gets 170, while its lower-case form ŗ gets 186 further down.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ŗ", tpChar), 170);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("«", tpChar), 171);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¬", tpChar), 172);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00ad", tpChar), 173);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("®", tpChar), 174);
            // Æ (U+00C6) gets 175, and æ gets 191. The pairs Ø/ø (168/184) and Ŗ/ŗ (170/186)
            // follow the same 16-apart pattern.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Æ", tpChar), 175);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("°", tpChar), 176);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("±", tpChar), 177);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("²", tpChar), 178);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("³", tpChar), 179);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("´", tpChar), 180);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("µ", tpChar), 181);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¶", tpChar), 182);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("·", tpChar), 183);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ø", tpChar), 184);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¹", tpChar), 185);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ŗ", tpChar), 186);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("»", tpChar), 187);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¼", tpChar), 188);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("½", tpChar), 189);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¾", tpChar), 190);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("æ", tpChar), 191);
            // Upper-case letters fill 192 to 222, and their lower-case forms fill 224 to 254 in
            // the same order, so lower = upper + 32. Ą (U+0104) gets 192, ą (U+0105) gets 224, and
            // 192 + 32 = 224.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ą", tpChar), 192);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Į", tpChar), 193);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ā", tpChar), 194);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ć", tpChar), 195);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ä", tpChar), 196);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Å", tpChar), 197);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ę", tpChar), 198);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ē", tpChar), 199);
            // Č (U+010C) gets 200, so č (U+010D) gets 232. This is one of the letters the +32 rule
            // pairs across the two halves.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Č", tpChar), 200);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("É", tpChar), 201);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ź", tpChar), 202);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Ė", tpChar), 203);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0122", tpChar), 204);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0136", tpChar), 205);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u012a", tpChar), 206);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u013b", tpChar), 207);
            // Š (U+0160) gets 208, and š (U+0161) gets 240, which is again 32 higher.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0160", tpChar), 208);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0143", tpChar), 209);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0145", tpChar), 210);
            // Some Latin-1 capitals keep their own code point as value: Ó U+00D3 gets 211, Õ and Ö
            // get 213 and 214, and Ü gets 220.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00d3", tpChar), 211);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u014c", tpChar), 212);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00d5", tpChar), 213);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00d6", tpChar), 214);
            // The multiplication sign × takes 215 inside the upper-case block. Its counterpart 32
            // higher, 247, is the division sign ÷, not a letter.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00d7", tpChar), 215);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0172", tpChar), 216);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0141", tpChar), 217);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u015a", tpChar), 218);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u016a", tpChar), 219);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00dc", tpChar), 220);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u017b", tpChar), 221);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u017d", tpChar), 222);
            // ß (U+00DF) gets 223. It has no upper-case partner in this block, so it marks the
            // boundary between the upper-case half and the lower-case half.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00df", tpChar), 223);
            // The lower-case block starts with ą at 224, which mirrors Ą at 192.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0105", tpChar), 224);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u012f", tpChar), 225);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0101", tpChar), 226);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0107", tpChar), 227);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00e4", tpChar), 228);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00e5", tpChar), 229);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0119", tpChar), 230);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0113", tpChar), 231);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u010d", tpChar), 232);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00e9", tpChar), 233);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u017a", tpChar), 234);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0117", tpChar), 235);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0123", tpChar), 236);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0137", tpChar), 237);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u012b", tpChar), 238);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u013c", tpChar), 239);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0161", tpChar), 240);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0144", tpChar), 241);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0146", tpChar), 242);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00f3", tpChar), 243);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u014d", tpChar), 244);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00f5", tpChar), 245);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00f6", tpChar), 246);
            // The division sign ÷ keeps its own code point as value, 247, in the same position as
            // × in the upper-case half.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00f7", tpChar), 247);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0173", tpChar), 248);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0142", tpChar), 249);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u015b", tpChar), 250);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u016b", tpChar), 251);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00fc", tpChar), 252);
            // ż (U+017C) gets 253 and ž (U+017E) gets 254, matching Ż at 221 and Ž at 222 plus 32.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u017c", tpChar), 253);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u017e", tpChar), 254);
            // The dot above ˙ U+02D9 takes the last value, 255. Counting entries, 244 of the 256
            // possible values are in use.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u02d9", tpChar), 255);
        }

        /// <summary>
        /// Returns the stored value for code_point, or 0 when the map lacks the key. Examples:
        /// 0x0161 gives 240, 0x20AC gives 128, and 0x0627 gives 0 because it has no entry. NUL also
        /// yields 0, so a 0 result alone does not show whether the character was found.
        /// </summary>
        public static int getGlyphIndex(int code_point)
        {
            // The key is checked before the indexer runs, so the indexer only ever sees code
            // points that are present, at the cost of a second lookup.
            if (_unicode_to_glyph_index.ContainsKey(code_point))
            {
                return _unicode_to_glyph_index[code_point];
            }
            else
            {
                // Result for every code point without an entry, including all Arabic, Cyrillic or
                // CJK characters. It equals the value stored for NUL.
                return 0x0000;
            }
        }
    }
}
