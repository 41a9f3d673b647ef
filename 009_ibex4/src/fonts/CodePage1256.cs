/*
 * Builds a fixed lookup from Unicode code points to numbers from 0 to 255 and answers queries
 * against it. A static constructor fills one shared map once, before the first call to
 * getGlyphIndex, with 256 pairs: ASCII keeps its own values, and the upper half mixes Arabic
 * letters and marks, Latin-1 symbols, accented Latin letters and typographic punctuation.
 * getGlyphIndex only reads that map and returns 0 for any code point without an entry. Because
 * every value from 0 to 255 is used exactly once, each number names one character.
 */
using ibex4;
using ibex4.collections;



namespace ibex4.fonts
{
    /// <summary>
    /// Marked abstract and holding only static members, so it can never be instantiated; callers go
    /// through the static getGlyphIndex, and the map stays hidden behind it.
    /// </summary>
    public abstract class CodePage1256
    {
        /// <summary>
        /// Keyed by the integer code point of a character, with the value it is assigned in the
        /// range 0 to 255. The static constructor is the only code shown that writes it;
        /// getGlyphIndex only reads it.
        /// </summary>
        private static ExtendedMap<int, int> _unicode_to_glyph_index;

        /// <summary>
        /// The runtime runs a static constructor once, before any static member of the class is
        /// used. So every pair below is in place before the first getGlyphIndex call, and callers
        /// need no setup step of their own.
        /// </summary>
        static CodePage1256()
        {
            // Index passed to char.ConvertToUtf32 on every line. Each literal below holds one
            // non-surrogate character, so position 0 is the character that gets turned into its
            // code point.
            int tpChar = 0;
            // Created before any Add call, because the calls below all need an existing map.
            _unicode_to_glyph_index = new ExtendedMap<int, int>();
            // Each entry turns a one-character string into its code point and pairs it with a
            // value. From NUL to DEL the value equals the code point, so here code point 0 gets 0.
            // That means a lookup result of 0 can also come from a miss.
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
            // Printable ASCII starts here and still maps to itself: the space, code point 32,
            // gives 32.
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
            // Identity still holds for letters: 'A' is code point 65 and gets 65, and 'a' further
            // down is 97 and gets 97.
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
            // DEL, code point 127, is the last entry whose value equals its code point without
            // exception. Past this point, values are assigned by position and not by code point.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\x7f", tpChar), 127);
            // The upper half starts with the euro sign. Its code point is U+20AC (8364), yet it
            // gets 128, so from here on a value can be far smaller than its key.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("€", tpChar), 128);
            // Arabic-script letters outside the main alphabet run are placed at separate spots
            // among the punctuation. U+067E gets 129, and U+0679, U+0686, U+0698, U+0688 and
            // U+06AF follow at 138 and 141 to 144.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u067e", tpChar), 129);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‚", tpChar), 130);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ƒ", tpChar), 131);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("„", tpChar), 132);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("…", tpChar), 133);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("†", tpChar), 134);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‡", tpChar), 135);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ˆ", tpChar), 136);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‰", tpChar), 137);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0679", tpChar), 138);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‹", tpChar), 139);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("Œ", tpChar), 140);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0686", tpChar), 141);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0698", tpChar), 142);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0688", tpChar), 143);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u06af", tpChar), 144);
            // Curly quotes, bullet and dashes take 145 to 151. These are keyed by their General
            // Punctuation code points, such as U+2018 for 145.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("‘", tpChar), 145);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("’", tpChar), 146);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("“", tpChar), 147);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("”", tpChar), 148);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("•", tpChar), 149);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("–", tpChar), 150);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("—", tpChar), 151);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u06a9", tpChar), 152);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("™", tpChar), 153);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0691", tpChar), 154);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("›", tpChar), 155);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("œ", tpChar), 156);
            // The zero width non-joiner (U+200C) and zero width joiner (U+200D) get their own
            // values, 157 and 158. Text carrying these invisible joining controls therefore still
            // finds an entry instead of falling back to 0.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u200c", tpChar), 157);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u200d", tpChar), 158);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u06ba", tpChar), 159);
            // A number of Latin-1 characters keep their own code point as their value: the
            // no-break space U+00A0 gets 160. Later, ¢ (162) and the run from £ to ¹ also keep
            // their code points.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00a0", tpChar), 160);
            // The Arabic comma U+060C takes 161 and sits between Latin-1 symbols. Further down,
            // the Arabic semicolon U+061B gets 186 and the Arabic question mark U+061F gets 191.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u060c", tpChar), 161);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¢", tpChar), 162);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("£", tpChar), 163);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¤", tpChar), 164);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¥", tpChar), 165);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¦", tpChar), 166);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("§", tpChar), 167);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¨", tpChar), 168);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("©", tpChar), 169);
            // U+06BE gets 170, the spot where the Latin-1 ordering would place ª. That character
            // is not mapped at all, so looking it up returns 0.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u06be", tpChar), 170);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("«", tpChar), 171);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¬", tpChar), 172);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u00ad", tpChar), 173);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("®", tpChar), 174);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¯", tpChar), 175);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("°", tpChar), 176);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("±", tpChar), 177);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("²", tpChar), 178);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("³", tpChar), 179);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("´", tpChar), 180);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("µ", tpChar), 181);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¶", tpChar), 182);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("·", tpChar), 183);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¸", tpChar), 184);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¹", tpChar), 185);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u061b", tpChar), 186);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("»", tpChar), 187);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¼", tpChar), 188);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("½", tpChar), 189);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("¾", tpChar), 190);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u061f", tpChar), 191);
            // U+06C1 takes 192, just before the main Arabic alphabet run starts.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u06c1", tpChar), 192);
            // From U+0621 to U+0636 the code points run in step with values 193 to 214, so value =
            // 193 + (code point − 0x0621). For U+0633: 0x33 − 0x21 = 18, and 193 + 18 = 211, which
            // matches its entry.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0621", tpChar), 193);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0622", tpChar), 194);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0623", tpChar), 195);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0624", tpChar), 196);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0625", tpChar), 197);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0626", tpChar), 198);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0627", tpChar), 199);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0628", tpChar), 200);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0629", tpChar), 201);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u062a", tpChar), 202);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u062b", tpChar), 203);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u062c", tpChar), 204);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u062d", tpChar), 205);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u062e", tpChar), 206);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u062f", tpChar), 207);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0630", tpChar), 208);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0631", tpChar), 209);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0632", tpChar), 210);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0633", tpChar), 211);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0634", tpChar), 212);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0635", tpChar), 213);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0636", tpChar), 214);
            // The multiplication sign × (U+00D7, 215) keeps its Latin-1 value and breaks the
            // Arabic run. The run then resumes with U+0637 at 216 rather than 215.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("×", tpChar), 215);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0637", tpChar), 216);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0638", tpChar), 217);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0639", tpChar), 218);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u063a", tpChar), 219);
            // After U+063A (219), the next entry is U+0640 at 220. Code points U+063B to U+063F
            // have no entry, so getGlyphIndex returns 0 for them.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0640", tpChar), 220);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0641", tpChar), 221);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0642", tpChar), 222);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0643", tpChar), 223);
            // From here on, accented Latin letters that keep their own code point as value (à 224,
            // â 226, ç 231, è to ë 232 to 235 and so on) alternate with the remaining Arabic
            // letters, which fill the gaps between them.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("à", tpChar), 224);
            // U+0644 gets 225 and U+0645 to U+0648 get 227 to 230, placed around â and ç rather
            // than in one unbroken block.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0644", tpChar), 225);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("â", tpChar), 226);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0645", tpChar), 227);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0646", tpChar), 228);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0647", tpChar), 229);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0648", tpChar), 230);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ç", tpChar), 231);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("è", tpChar), 232);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("é", tpChar), 233);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ê", tpChar), 234);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ë", tpChar), 235);
            // U+0649 and U+064A take 236 and 237. The Arabic vowel marks U+064B to U+0652 then
            // take 240 to 243, 245, 246, 248 and 250, with ô, ÷, ù and others in between.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0649", tpChar), 236);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u064a", tpChar), 237);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("î", tpChar), 238);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ï", tpChar), 239);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u064b", tpChar), 240);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u064c", tpChar), 241);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u064d", tpChar), 242);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u064e", tpChar), 243);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ô", tpChar), 244);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u064f", tpChar), 245);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0650", tpChar), 246);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("÷", tpChar), 247);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0651", tpChar), 248);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ù", tpChar), 249);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u0652", tpChar), 250);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("û", tpChar), 251);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("ü", tpChar), 252);
            // The left-to-right mark U+200E and the right-to-left mark U+200F get 253 and 254.
            // Like the joiners above, these direction controls are keyed so that a lookup finds
            // them.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u200e", tpChar), 253);
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u200f", tpChar), 254);
            // The last entry uses 255. Counting the entries above, each value from 0 to 255
            // appears exactly once, in order.
            _unicode_to_glyph_index.Add(char.ConvertToUtf32("\u06d2", tpChar), 255);
        }

        /// <summary>
        /// Returns the value paired with code_point, or 0 if the map has no such key. Examples:
        /// 0x0627 gives 199, 0x20AC gives 128, and 0x0041 gives 65. Because NUL is also stored with
        /// 0, a caller cannot tell a missing character from code point 0 by the result alone.
        /// </summary>
        public static int getGlyphIndex(int code_point)
        {
            // The key is tested first, so the indexer is only ever used for a code point known to
            // be present. This costs two lookups per call.
            if (_unicode_to_glyph_index.ContainsKey(code_point))
            {
                return _unicode_to_glyph_index[code_point];
            }
            else
            {
                // Fallback for any code point without an entry, for example U+063B or any
                // character outside the 256 keys above. It is the same number NUL maps to.
                return 0x0000;
            }
        }
    }
}
