/*
 * Translates a code point into a single code in 0..255 using one fixed table that the static
 * constructor fills once, before the first call to getGlyphIndex; after that the table is only
 * read. Keys 0 to 127 map to themselves, and 18 larger keys fill part of the band 128 to 159. The
 * upper range mixes identity entries with a long run where the code equals the code point minus
 * 720. Codes 129, 136, 138, 140 to 144, 152, 154, 156 to 159, 170, 210 and 255 come from no key,
 * and every code point missing from the table yields 0.
 */
using ibex4.collections;

namespace ibex4.fonts;


/// <summary>
/// Same static-only shape as CodePage1252 but with its own separate table. The two share no state,
/// so one code point can get different results from each: 255 gives 255 there and 0 here.
/// </summary>
public abstract class CodePage1253 {

    /// <summary>
    /// Holds 239 entries, with each key and each value appearing once. Only the static constructor
    /// writes it, and only getGlyphIndex reads it.
    /// </summary>
    private static ExtendedMap<int, int> _unicode_to_glyph_index;

    /// <summary>
    /// The order of the Add calls below has no effect on lookups, which go by key alone. The gaps
    /// in the values mark codes that no code point can produce.
    /// </summary>
    static CodePage1253() {
        // The map has to be created before any Add call below.
        _unicode_to_glyph_index = new ExtendedMap<int, int>(); // Translation table for CP 1253

        // Keys 0 to 127 map to themselves, exactly as in CodePage1252, so getGlyphIndex(65)
        // returns 65 here too.
        _unicode_to_glyph_index.Add(0, 0);
        _unicode_to_glyph_index.Add(1, 1);
        _unicode_to_glyph_index.Add(2, 2);
        _unicode_to_glyph_index.Add(3, 3);
        _unicode_to_glyph_index.Add(4, 4);
        _unicode_to_glyph_index.Add(5, 5);
        _unicode_to_glyph_index.Add(6, 6);
        _unicode_to_glyph_index.Add(7, 7);
        _unicode_to_glyph_index.Add(8, 8);
        _unicode_to_glyph_index.Add(9, 9);
        _unicode_to_glyph_index.Add(10, 10);
        _unicode_to_glyph_index.Add(11, 11);
        _unicode_to_glyph_index.Add(12, 12);
        _unicode_to_glyph_index.Add(13, 13);
        _unicode_to_glyph_index.Add(14, 14);
        _unicode_to_glyph_index.Add(15, 15);
        _unicode_to_glyph_index.Add(16, 16);
        _unicode_to_glyph_index.Add(17, 17);
        _unicode_to_glyph_index.Add(18, 18);
        _unicode_to_glyph_index.Add(19, 19);
        _unicode_to_glyph_index.Add(20, 20);
        _unicode_to_glyph_index.Add(21, 21);
        _unicode_to_glyph_index.Add(22, 22);
        _unicode_to_glyph_index.Add(23, 23);
        _unicode_to_glyph_index.Add(24, 24);
        _unicode_to_glyph_index.Add(25, 25);
        _unicode_to_glyph_index.Add(26, 26);
        _unicode_to_glyph_index.Add(27, 27);
        _unicode_to_glyph_index.Add(28, 28);
        _unicode_to_glyph_index.Add(29, 29);
        _unicode_to_glyph_index.Add(30, 30);
        _unicode_to_glyph_index.Add(31, 31);
        _unicode_to_glyph_index.Add(32, 32);
        _unicode_to_glyph_index.Add(33, 33);
        _unicode_to_glyph_index.Add(34, 34);
        _unicode_to_glyph_index.Add(35, 35);
        _unicode_to_glyph_index.Add(36, 36);
        _unicode_to_glyph_index.Add(37, 37);
        _unicode_to_glyph_index.Add(38, 38);
        _unicode_to_glyph_index.Add(39, 39);
        _unicode_to_glyph_index.Add(40, 40);
        _unicode_to_glyph_index.Add(41, 41);
        _unicode_to_glyph_index.Add(42, 42);
        _unicode_to_glyph_index.Add(43, 43);
        _unicode_to_glyph_index.Add(44, 44);
        _unicode_to_glyph_index.Add(45, 45);
        _unicode_to_glyph_index.Add(46, 46);
        _unicode_to_glyph_index.Add(47, 47);
        _unicode_to_glyph_index.Add(48, 48);
        _unicode_to_glyph_index.Add(49, 49);
        _unicode_to_glyph_index.Add(50, 50);
        _unicode_to_glyph_index.Add(51, 51);
        _unicode_to_glyph_index.Add(52, 52);
        _unicode_to_glyph_index.Add(53, 53);
        _unicode_to_glyph_index.Add(54, 54);
        _unicode_to_glyph_index.Add(55, 55);
        _unicode_to_glyph_index.Add(56, 56);
        _unicode_to_glyph_index.Add(57, 57);
        _unicode_to_glyph_index.Add(58, 58);
        _unicode_to_glyph_index.Add(59, 59);
        _unicode_to_glyph_index.Add(60, 60);
        _unicode_to_glyph_index.Add(61, 61);
        _unicode_to_glyph_index.Add(62, 62);
        _unicode_to_glyph_index.Add(63, 63);
        _unicode_to_glyph_index.Add(64, 64);
        _unicode_to_glyph_index.Add(65, 65);
        _unicode_to_glyph_index.Add(66, 66);
        _unicode_to_glyph_index.Add(67, 67);
        _unicode_to_glyph_index.Add(68, 68);
        _unicode_to_glyph_index.Add(69, 69);
        _unicode_to_glyph_index.Add(70, 70);
        _unicode_to_glyph_index.Add(71, 71);
        _unicode_to_glyph_index.Add(72, 72);
        _unicode_to_glyph_index.Add(73, 73);
        _unicode_to_glyph_index.Add(74, 74);
        _unicode_to_glyph_index.Add(75, 75);
        _unicode_to_glyph_index.Add(76, 76);
        _unicode_to_glyph_index.Add(77, 77);
        _unicode_to_glyph_index.Add(78, 78);
        _unicode_to_glyph_index.Add(79, 79);
        _unicode_to_glyph_index.Add(80, 80);
        _unicode_to_glyph_index.Add(81, 81);
        _unicode_to_glyph_index.Add(82, 82);
        _unicode_to_glyph_index.Add(83, 83);
        _unicode_to_glyph_index.Add(84, 84);
        _unicode_to_glyph_index.Add(85, 85);
        _unicode_to_glyph_index.Add(86, 86);
        _unicode_to_glyph_index.Add(87, 87);
        _unicode_to_glyph_index.Add(88, 88);
        _unicode_to_glyph_index.Add(89, 89);
        _unicode_to_glyph_index.Add(90, 90);
        _unicode_to_glyph_index.Add(91, 91);
        _unicode_to_glyph_index.Add(92, 92);
        _unicode_to_glyph_index.Add(93, 93);
        _unicode_to_glyph_index.Add(94, 94);
        _unicode_to_glyph_index.Add(95, 95);
        _unicode_to_glyph_index.Add(96, 96);
        _unicode_to_glyph_index.Add(97, 97);
        _unicode_to_glyph_index.Add(98, 98);
        _unicode_to_glyph_index.Add(99, 99);
        _unicode_to_glyph_index.Add(100, 100);
        _unicode_to_glyph_index.Add(101, 101);
        _unicode_to_glyph_index.Add(102, 102);
        _unicode_to_glyph_index.Add(103, 103);
        _unicode_to_glyph_index.Add(104, 104);
        _unicode_to_glyph_index.Add(105, 105);
        _unicode_to_glyph_index.Add(106, 106);
        _unicode_to_glyph_index.Add(107, 107);
        _unicode_to_glyph_index.Add(108, 108);
        _unicode_to_glyph_index.Add(109, 109);
        _unicode_to_glyph_index.Add(110, 110);
        _unicode_to_glyph_index.Add(111, 111);
        _unicode_to_glyph_index.Add(112, 112);
        _unicode_to_glyph_index.Add(113, 113);
        _unicode_to_glyph_index.Add(114, 114);
        _unicode_to_glyph_index.Add(115, 115);
        _unicode_to_glyph_index.Add(116, 116);
        _unicode_to_glyph_index.Add(117, 117);
        _unicode_to_glyph_index.Add(118, 118);
        _unicode_to_glyph_index.Add(119, 119);
        _unicode_to_glyph_index.Add(120, 120);
        _unicode_to_glyph_index.Add(121, 121);
        _unicode_to_glyph_index.Add(122, 122);
        _unicode_to_glyph_index.Add(123, 123);
        _unicode_to_glyph_index.Add(124, 124);
        _unicode_to_glyph_index.Add(125, 125);
        _unicode_to_glyph_index.Add(126, 126);
        // Code point 128 itself is not a key, so getGlyphIndex(128) returns 0.
        _unicode_to_glyph_index.Add(127, 127);
        // The keys giving 128 and 130 to 135 are the same ones CodePage1252 uses, so
        // getGlyphIndex(8364) returns 128 in both classes. Value 129 is skipped.
        _unicode_to_glyph_index.Add(8364, 128);
        _unicode_to_glyph_index.Add(8218, 130);
        _unicode_to_glyph_index.Add(402, 131);
        _unicode_to_glyph_index.Add(8222, 132);
        _unicode_to_glyph_index.Add(8230, 133);
        _unicode_to_glyph_index.Add(8224, 134);
        _unicode_to_glyph_index.Add(8225, 135);

        // Value 136 is skipped, so key 710, which gives 136 in CodePage1252, gives 0 here.
        _unicode_to_glyph_index.Add(8240, 137);
        // Value 138 is skipped. After 139 the band jumps to 145, leaving 140 to 144 without keys.
        _unicode_to_glyph_index.Add(8249, 139);

        // Keys 8216 to 8212 produce 145 to 151, the same mapping CodePage1252 uses for these
        // values.
        _unicode_to_glyph_index.Add(8216, 145);
        _unicode_to_glyph_index.Add(8217, 146);
        _unicode_to_glyph_index.Add(8220, 147);
        _unicode_to_glyph_index.Add(8221, 148);
        _unicode_to_glyph_index.Add(8226, 149);
        _unicode_to_glyph_index.Add(8211, 150);
        _unicode_to_glyph_index.Add(8212, 151);

        // Value 152 is skipped. Only 153 and 155 remain above it, so 154 and 156 to 159 have no
        // entry.
        _unicode_to_glyph_index.Add(8482, 153);
        _unicode_to_glyph_index.Add(8250, 155);

        // From 160 the table mixes identity keys with large ones. Key 160 maps to itself, while
        // 161 and 162 come from keys 901 and 902, so getGlyphIndex(161) returns 0.
        _unicode_to_glyph_index.Add(160, 160);
        _unicode_to_glyph_index.Add(901, 161);
        _unicode_to_glyph_index.Add(902, 162);
        _unicode_to_glyph_index.Add(163, 163);
        _unicode_to_glyph_index.Add(164, 164);
        _unicode_to_glyph_index.Add(165, 165);
        _unicode_to_glyph_index.Add(166, 166);
        _unicode_to_glyph_index.Add(167, 167);
        _unicode_to_glyph_index.Add(168, 168);
        _unicode_to_glyph_index.Add(169, 169);

        // Value 170 is skipped, so code point 170 returns 0 and no key produces 170.
        _unicode_to_glyph_index.Add(171, 171);
        _unicode_to_glyph_index.Add(172, 172);
        _unicode_to_glyph_index.Add(173, 173);
        _unicode_to_glyph_index.Add(174, 174);
        // Key 8213 supplies 175, and code point 175 itself is not a key.
        _unicode_to_glyph_index.Add(8213, 175);
        _unicode_to_glyph_index.Add(176, 176);
        _unicode_to_glyph_index.Add(177, 177);
        _unicode_to_glyph_index.Add(178, 178);
        _unicode_to_glyph_index.Add(179, 179);
        // Key 900 supplies 180, and 181 to 183 are identity entries again.
        _unicode_to_glyph_index.Add(900, 180);
        _unicode_to_glyph_index.Add(181, 181);
        _unicode_to_glyph_index.Add(182, 182);
        _unicode_to_glyph_index.Add(183, 183);
        // Keys 904 to 906, 908, 910 and 911 give 184 to 186, 188, 190 and 191. Keys 187 and 189
        // stay identity, while 907 and 909 are absent and so return 0.
        _unicode_to_glyph_index.Add(904, 184);
        _unicode_to_glyph_index.Add(905, 185);
        _unicode_to_glyph_index.Add(906, 186);
        _unicode_to_glyph_index.Add(187, 187);
        _unicode_to_glyph_index.Add(908, 188);
        _unicode_to_glyph_index.Add(189, 189);
        _unicode_to_glyph_index.Add(910, 190);
        _unicode_to_glyph_index.Add(911, 191);
        // From key 912 the code is the key minus 720: 912 gives 192 and 929 gives 209.
        _unicode_to_glyph_index.Add(912, 192);
        _unicode_to_glyph_index.Add(913, 193);
        _unicode_to_glyph_index.Add(914, 194);
        _unicode_to_glyph_index.Add(915, 195);
        _unicode_to_glyph_index.Add(916, 196);
        _unicode_to_glyph_index.Add(917, 197);
        _unicode_to_glyph_index.Add(918, 198);
        _unicode_to_glyph_index.Add(919, 199);
        _unicode_to_glyph_index.Add(920, 200);
        _unicode_to_glyph_index.Add(921, 201);
        _unicode_to_glyph_index.Add(922, 202);
        _unicode_to_glyph_index.Add(923, 203);
        _unicode_to_glyph_index.Add(924, 204);
        _unicode_to_glyph_index.Add(925, 205);
        _unicode_to_glyph_index.Add(926, 206);
        _unicode_to_glyph_index.Add(927, 207);
        _unicode_to_glyph_index.Add(928, 208);
        _unicode_to_glyph_index.Add(929, 209);
        // Key 930 is absent, so value 210 has no entry. The run continues with 931 giving 211 (931
        // - 720).
        _unicode_to_glyph_index.Add(931, 211);
        _unicode_to_glyph_index.Add(932, 212);
        _unicode_to_glyph_index.Add(933, 213);
        _unicode_to_glyph_index.Add(934, 214);
        _unicode_to_glyph_index.Add(935, 215);
        _unicode_to_glyph_index.Add(936, 216);
        _unicode_to_glyph_index.Add(937, 217);
        _unicode_to_glyph_index.Add(938, 218);
        _unicode_to_glyph_index.Add(939, 219);
        _unicode_to_glyph_index.Add(940, 220);
        _unicode_to_glyph_index.Add(941, 221);
        _unicode_to_glyph_index.Add(942, 222);
        _unicode_to_glyph_index.Add(943, 223);
        _unicode_to_glyph_index.Add(944, 224);
        _unicode_to_glyph_index.Add(945, 225);
        _unicode_to_glyph_index.Add(946, 226);
        _unicode_to_glyph_index.Add(947, 227);
        _unicode_to_glyph_index.Add(948, 228);
        _unicode_to_glyph_index.Add(949, 229);
        _unicode_to_glyph_index.Add(950, 230);
        _unicode_to_glyph_index.Add(951, 231);
        _unicode_to_glyph_index.Add(952, 232);
        _unicode_to_glyph_index.Add(953, 233);
        _unicode_to_glyph_index.Add(954, 234);
        _unicode_to_glyph_index.Add(955, 235);
        _unicode_to_glyph_index.Add(956, 236);
        _unicode_to_glyph_index.Add(957, 237);
        _unicode_to_glyph_index.Add(958, 238);
        _unicode_to_glyph_index.Add(959, 239);
        _unicode_to_glyph_index.Add(960, 240);
        _unicode_to_glyph_index.Add(961, 241);
        _unicode_to_glyph_index.Add(962, 242);
        _unicode_to_glyph_index.Add(963, 243);
        _unicode_to_glyph_index.Add(964, 244);
        _unicode_to_glyph_index.Add(965, 245);
        _unicode_to_glyph_index.Add(966, 246);
        _unicode_to_glyph_index.Add(967, 247);
        _unicode_to_glyph_index.Add(968, 248);
        _unicode_to_glyph_index.Add(969, 249);
        _unicode_to_glyph_index.Add(970, 250);
        _unicode_to_glyph_index.Add(971, 251);
        _unicode_to_glyph_index.Add(972, 252);
        _unicode_to_glyph_index.Add(973, 253);
        // This is the last entry: 974 gives 254. No key gives 255, so getGlyphIndex(255) returns 0
        // here.
        _unicode_to_glyph_index.Add(974, 254);

    }

    /// <summary>
    /// Returns the table's code for code_point, or 0 when it is not a key. Negative inputs give 0,
    /// since no key is negative. Example: 945 gives 225 (945 - 720), while 930 gives 0.
    /// </summary>
    public static int getGlyphIndex(int code_point) {
        // The key check comes first so that the indexer on the next line is read only for keys
        // known to be present.
        if (_unicode_to_glyph_index.ContainsKey(code_point)) {
            return _unicode_to_glyph_index[code_point];
        }
        // This is the fallback for every unmapped code point, such as 170, 255 or 930. It equals
        // key 0's value, so the result alone cannot tell the two cases apart.
        return 0;
    }

}
