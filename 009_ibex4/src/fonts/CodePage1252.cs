/*
 * Translates a code point into a single code in 0..255 through one fixed lookup table that the
 * static constructor fills. The runtime runs that constructor once, before the first call to
 * getGlyphIndex, so every lookup sees the complete table, which is never changed afterwards. Keys
 * 0 to 127 and 160 to 255 map to themselves. The codes 128 to 159 are reached only from larger
 * code points, and five codes in that band (129, 141, 143, 144 and 157) have no key at all. Any
 * code point not in the table yields 0.
 */
using ibex4.collections;

namespace ibex4.fonts;


/// <summary>
/// Has only static members, and being abstract it cannot be instantiated, so callers go straight to
/// CodePage1252.getGlyphIndex.
/// </summary>
public abstract class CodePage1252 {

    /// <summary>
    /// Shared by every lookup: only the static constructor writes it and only getGlyphIndex reads
    /// it. Keys are code points and values are the resulting codes, all within 0..255. It ends up
    /// with 251 entries, one for each code except the five unassigned ones.
    /// </summary>
    private static ExtendedMap<int, int> _unicode_to_glyph_index;

    /// <summary>
    /// Each key is added once and no two keys share a value, so the table is one-to-one. The order
    /// of the Add calls has no effect on lookups, which go by key alone.
    /// </summary>
    static CodePage1252() {
        // The map has to exist before any Add call below; a lookup can only find entries added in
        // this constructor.
        _unicode_to_glyph_index = new ExtendedMap<int, int>(); // Translation table for CP 1252

        // Keys 0 to 127 map to the same number, so getGlyphIndex(65) returns 65. Key 0 mapping to
        // 0 means a result of 0 can come from this entry as well as from the not-found fallback.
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
        // 127 is the last entry of the lower identity block. Code point 128 is not a key, so
        // getGlyphIndex(128) returns 0, not 128.
        _unicode_to_glyph_index.Add(127, 127);
        // From here to key 376 the keys are scattered and mostly large, and each maps into
        // 128..159. Example: getGlyphIndex(8364) returns 128.
        _unicode_to_glyph_index.Add(8364, 128);
        _unicode_to_glyph_index.Add(8218, 130);
        // Value 129 is skipped between 128 and 130, so no code point produces 129.
        _unicode_to_glyph_index.Add(402, 131);

        // Keys here are not in numeric order (8222, 8230, 8224, 8225), but the values still climb
        // from 132 to 135 because each entry is looked up by its own key.
        _unicode_to_glyph_index.Add(8222, 132);
        _unicode_to_glyph_index.Add(8230, 133);
        _unicode_to_glyph_index.Add(8224, 134);
        _unicode_to_glyph_index.Add(8225, 135);
        _unicode_to_glyph_index.Add(710, 136);
        _unicode_to_glyph_index.Add(8240, 137);
        _unicode_to_glyph_index.Add(352, 138);

        _unicode_to_glyph_index.Add(8249, 139);
        // Value 141 has no entry, so the run continues at 142 on the next line.
        _unicode_to_glyph_index.Add(338, 140);

        // Values 143 and 144 are skipped, and the next group resumes at 145.
        _unicode_to_glyph_index.Add(381, 142);

        // Keys 8216 to 8221 come first and 8211 and 8212 follow, yet the values run 145 to 151 in
        // order. Example: getGlyphIndex(8211) returns 150.
        _unicode_to_glyph_index.Add(8216, 145);
        _unicode_to_glyph_index.Add(8217, 146);
        _unicode_to_glyph_index.Add(8220, 147);
        _unicode_to_glyph_index.Add(8221, 148);
        _unicode_to_glyph_index.Add(8226, 149);
        _unicode_to_glyph_index.Add(8211, 150);
        _unicode_to_glyph_index.Add(8212, 151);
        _unicode_to_glyph_index.Add(732, 152);
        _unicode_to_glyph_index.Add(8482, 153);
        _unicode_to_glyph_index.Add(353, 154);
        _unicode_to_glyph_index.Add(8250, 155);
        // Value 157 has no entry; this band ends with 158 and 159.
        _unicode_to_glyph_index.Add(339, 156);

        _unicode_to_glyph_index.Add(382, 158);
        _unicode_to_glyph_index.Add(376, 159);
        // From 160 upward the keys again equal their values, so any code point from 160 to 255
        // returns itself. Example: getGlyphIndex(233) returns 233.
        _unicode_to_glyph_index.Add(160, 160);
        _unicode_to_glyph_index.Add(161, 161);
        _unicode_to_glyph_index.Add(162, 162);
        _unicode_to_glyph_index.Add(163, 163);
        _unicode_to_glyph_index.Add(164, 164);
        _unicode_to_glyph_index.Add(165, 165);
        _unicode_to_glyph_index.Add(166, 166);
        _unicode_to_glyph_index.Add(167, 167);
        _unicode_to_glyph_index.Add(168, 168);
        _unicode_to_glyph_index.Add(169, 169);
        _unicode_to_glyph_index.Add(170, 170);
        _unicode_to_glyph_index.Add(171, 171);
        _unicode_to_glyph_index.Add(172, 172);
        _unicode_to_glyph_index.Add(173, 173);
        _unicode_to_glyph_index.Add(174, 174);
        _unicode_to_glyph_index.Add(175, 175);
        _unicode_to_glyph_index.Add(176, 176);
        _unicode_to_glyph_index.Add(177, 177);
        _unicode_to_glyph_index.Add(178, 178);
        _unicode_to_glyph_index.Add(179, 179);
        _unicode_to_glyph_index.Add(180, 180);
        _unicode_to_glyph_index.Add(181, 181);
        _unicode_to_glyph_index.Add(182, 182);
        _unicode_to_glyph_index.Add(183, 183);
        _unicode_to_glyph_index.Add(184, 184);
        _unicode_to_glyph_index.Add(185, 185);
        _unicode_to_glyph_index.Add(186, 186);
        _unicode_to_glyph_index.Add(187, 187);
        _unicode_to_glyph_index.Add(188, 188);
        _unicode_to_glyph_index.Add(189, 189);
        _unicode_to_glyph_index.Add(190, 190);
        _unicode_to_glyph_index.Add(191, 191);
        _unicode_to_glyph_index.Add(192, 192);
        _unicode_to_glyph_index.Add(193, 193);
        _unicode_to_glyph_index.Add(194, 194);
        _unicode_to_glyph_index.Add(195, 195);
        _unicode_to_glyph_index.Add(196, 196);
        _unicode_to_glyph_index.Add(197, 197);
        _unicode_to_glyph_index.Add(198, 198);
        _unicode_to_glyph_index.Add(199, 199);
        _unicode_to_glyph_index.Add(200, 200);
        _unicode_to_glyph_index.Add(201, 201);
        _unicode_to_glyph_index.Add(202, 202);
        _unicode_to_glyph_index.Add(203, 203);
        _unicode_to_glyph_index.Add(204, 204);
        _unicode_to_glyph_index.Add(205, 205);
        _unicode_to_glyph_index.Add(206, 206);
        _unicode_to_glyph_index.Add(207, 207);
        _unicode_to_glyph_index.Add(208, 208);
        _unicode_to_glyph_index.Add(209, 209);
        _unicode_to_glyph_index.Add(210, 210);
        _unicode_to_glyph_index.Add(211, 211);
        _unicode_to_glyph_index.Add(212, 212);
        _unicode_to_glyph_index.Add(213, 213);
        _unicode_to_glyph_index.Add(214, 214);
        _unicode_to_glyph_index.Add(215, 215);
        _unicode_to_glyph_index.Add(216, 216);
        _unicode_to_glyph_index.Add(217, 217);
        _unicode_to_glyph_index.Add(218, 218);
        _unicode_to_glyph_index.Add(219, 219);
        _unicode_to_glyph_index.Add(220, 220);
        _unicode_to_glyph_index.Add(221, 221);
        _unicode_to_glyph_index.Add(222, 222);
        _unicode_to_glyph_index.Add(223, 223);
        _unicode_to_glyph_index.Add(224, 224);
        _unicode_to_glyph_index.Add(225, 225);
        _unicode_to_glyph_index.Add(226, 226);
        _unicode_to_glyph_index.Add(227, 227);
        _unicode_to_glyph_index.Add(228, 228);
        _unicode_to_glyph_index.Add(229, 229);
        _unicode_to_glyph_index.Add(230, 230);
        _unicode_to_glyph_index.Add(231, 231);
        _unicode_to_glyph_index.Add(232, 232);
        _unicode_to_glyph_index.Add(233, 233);
        _unicode_to_glyph_index.Add(234, 234);
        _unicode_to_glyph_index.Add(235, 235);
        _unicode_to_glyph_index.Add(236, 236);
        _unicode_to_glyph_index.Add(237, 237);
        _unicode_to_glyph_index.Add(238, 238);
        _unicode_to_glyph_index.Add(239, 239);
        _unicode_to_glyph_index.Add(240, 240);
        _unicode_to_glyph_index.Add(241, 241);
        _unicode_to_glyph_index.Add(242, 242);
        _unicode_to_glyph_index.Add(243, 243);
        _unicode_to_glyph_index.Add(244, 244);
        _unicode_to_glyph_index.Add(245, 245);
        _unicode_to_glyph_index.Add(246, 246);
        _unicode_to_glyph_index.Add(247, 247);
        _unicode_to_glyph_index.Add(248, 248);
        _unicode_to_glyph_index.Add(249, 249);
        _unicode_to_glyph_index.Add(250, 250);
        _unicode_to_glyph_index.Add(251, 251);
        _unicode_to_glyph_index.Add(252, 252);
        _unicode_to_glyph_index.Add(253, 253);
        _unicode_to_glyph_index.Add(254, 254);
        // Above 255 only the 27 large keys added earlier give a nonzero result; every other code
        // point above 255 returns 0.
        _unicode_to_glyph_index.Add(255, 255);

    }

    /// <summary>
    /// Returns the table's code for code_point, or 0 when the code point is not a key. Negative
    /// inputs also give 0, since no key is negative. Example: 8482 gives 153, while 8000 gives 0.
    /// </summary>
    public static int getGlyphIndex(int code_point) {
        // The key check comes first so that the indexer on the next line is read only for keys
        // known to be present.
        if (_unicode_to_glyph_index.ContainsKey(code_point)) {
            return _unicode_to_glyph_index[code_point];
        }
        // This is the fallback for every unmapped code point, such as 128, 129 or 8000. It equals
        // the value that key 0 maps to, so the result alone cannot tell the two cases apart.
        return 0;
    }

}
