/*
 * Builds, once, a fixed table from Unicode code points to single-byte glyph indexes in the 0–255
 * range, and answers lookups against it through one static method. The static constructor fills
 * the shared map before any lookup can run, and getGlyphIndex only reads it afterwards, so the
 * table never changes after startup. Code points below 128 map to themselves, and a small set of
 * higher code points is folded into bytes 128–251. Any code point missing from the table comes
 * back as glyph index 0.
 */
using ibex4.collections;

namespace ibex4.fonts
{
    /// <summary>
    /// Being abstract and holding only static members, the class is never instantiated; callers
    /// reach it solely as CodePage874.getGlyphIndex(...).
    /// </summary>
    public abstract class CodePage874
    {
        /// <summary>
        /// Key is the Unicode code point and value is the byte-sized glyph index. It is written
        /// only inside the static constructor, and the Add calls there use each key once, so every
        /// code point has exactly one index.
        /// </summary>
        private static ExtendedMap<int, int> _unicode_to_glyph_index;

        /// <summary>
        /// C# runs a static constructor once, before the first access to a static member, so the
        /// table is complete before getGlyphIndex's first lookup. The Add calls run in a fixed
        /// order, but since the keys are unique the final contents do not depend on that order.
        /// </summary>
        static CodePage874()
        {
            _unicode_to_glyph_index = new ExtendedMap<int, int>();
            // Entries for 0 through 127 are identity mappings, so for example code point 65 yields
            // glyph index 65. This keeps the low half of the byte range aligned with the first 128
            // Unicode code points.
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
            _unicode_to_glyph_index.Add(127, 127);
            // Only a few slots in 128–159 are filled: 128, 133 and 145–151, each taken by a code
            // point from 8211 to 8364. For example getGlyphIndex(8364) returns 128 and
            // getGlyphIndex(8212) returns 151. Bytes such as 129–132 or 152–159 have no key
            // pointing at them, so nothing can map to those indexes.
            _unicode_to_glyph_index.Add(8364, 128);
            _unicode_to_glyph_index.Add(8230, 133);
            _unicode_to_glyph_index.Add(8216, 145);
            _unicode_to_glyph_index.Add(8217, 146);
            _unicode_to_glyph_index.Add(8220, 147);
            _unicode_to_glyph_index.Add(8221, 148);
            _unicode_to_glyph_index.Add(8226, 149);
            _unicode_to_glyph_index.Add(8211, 150);
            _unicode_to_glyph_index.Add(8212, 151);
            // Code point 160 is the one entry between 128 and 255 that keeps the same number as
            // its glyph index, matching the identity pattern of the low range.
            _unicode_to_glyph_index.Add(160, 160);
            // From here to the end, each key minus its value is the constant 3424. For example
            // 3585 − 3424 = 161 and 3600 − 3424 = 176, so getGlyphIndex(3600) returns 176. A new
            // entry in this run can be checked against that same difference.
            _unicode_to_glyph_index.Add(3585, 161);
            _unicode_to_glyph_index.Add(3586, 162);
            _unicode_to_glyph_index.Add(3587, 163);
            _unicode_to_glyph_index.Add(3588, 164);
            _unicode_to_glyph_index.Add(3589, 165);
            _unicode_to_glyph_index.Add(3590, 166);
            _unicode_to_glyph_index.Add(3591, 167);
            _unicode_to_glyph_index.Add(3592, 168);
            _unicode_to_glyph_index.Add(3593, 169);
            _unicode_to_glyph_index.Add(3594, 170);
            _unicode_to_glyph_index.Add(3595, 171);
            _unicode_to_glyph_index.Add(3596, 172);
            _unicode_to_glyph_index.Add(3597, 173);
            _unicode_to_glyph_index.Add(3598, 174);
            _unicode_to_glyph_index.Add(3599, 175);
            _unicode_to_glyph_index.Add(3600, 176);
            _unicode_to_glyph_index.Add(3601, 177);
            _unicode_to_glyph_index.Add(3602, 178);
            _unicode_to_glyph_index.Add(3603, 179);
            _unicode_to_glyph_index.Add(3604, 180);
            _unicode_to_glyph_index.Add(3605, 181);
            _unicode_to_glyph_index.Add(3606, 182);
            _unicode_to_glyph_index.Add(3607, 183);
            _unicode_to_glyph_index.Add(3608, 184);
            _unicode_to_glyph_index.Add(3609, 185);
            _unicode_to_glyph_index.Add(3610, 186);
            _unicode_to_glyph_index.Add(3611, 187);
            _unicode_to_glyph_index.Add(3612, 188);
            _unicode_to_glyph_index.Add(3613, 189);
            _unicode_to_glyph_index.Add(3614, 190);
            _unicode_to_glyph_index.Add(3615, 191);
            _unicode_to_glyph_index.Add(3616, 192);
            _unicode_to_glyph_index.Add(3617, 193);
            _unicode_to_glyph_index.Add(3618, 194);
            _unicode_to_glyph_index.Add(3619, 195);
            _unicode_to_glyph_index.Add(3620, 196);
            _unicode_to_glyph_index.Add(3621, 197);
            _unicode_to_glyph_index.Add(3622, 198);
            _unicode_to_glyph_index.Add(3623, 199);
            _unicode_to_glyph_index.Add(3624, 200);
            _unicode_to_glyph_index.Add(3625, 201);
            _unicode_to_glyph_index.Add(3626, 202);
            _unicode_to_glyph_index.Add(3627, 203);
            _unicode_to_glyph_index.Add(3628, 204);
            _unicode_to_glyph_index.Add(3629, 205);
            _unicode_to_glyph_index.Add(3630, 206);
            _unicode_to_glyph_index.Add(3631, 207);
            _unicode_to_glyph_index.Add(3632, 208);
            _unicode_to_glyph_index.Add(3633, 209);
            _unicode_to_glyph_index.Add(3634, 210);
            _unicode_to_glyph_index.Add(3635, 211);
            _unicode_to_glyph_index.Add(3636, 212);
            _unicode_to_glyph_index.Add(3637, 213);
            _unicode_to_glyph_index.Add(3638, 214);
            _unicode_to_glyph_index.Add(3639, 215);
            _unicode_to_glyph_index.Add(3640, 216);
            _unicode_to_glyph_index.Add(3641, 217);
            _unicode_to_glyph_index.Add(3642, 218);
            // Keys jump from 3642 to 3647, so code points 3643–3646 are not in the table and glyph
            // indexes 219–222 are never produced. A lookup such as getGlyphIndex(3645) therefore
            // falls through and returns 0. The constant 3424 difference still holds on both sides
            // of the gap.
            _unicode_to_glyph_index.Add(3647, 223);
            _unicode_to_glyph_index.Add(3648, 224);
            _unicode_to_glyph_index.Add(3649, 225);
            _unicode_to_glyph_index.Add(3650, 226);
            _unicode_to_glyph_index.Add(3651, 227);
            _unicode_to_glyph_index.Add(3652, 228);
            _unicode_to_glyph_index.Add(3653, 229);
            _unicode_to_glyph_index.Add(3654, 230);
            _unicode_to_glyph_index.Add(3655, 231);
            _unicode_to_glyph_index.Add(3656, 232);
            _unicode_to_glyph_index.Add(3657, 233);
            _unicode_to_glyph_index.Add(3658, 234);
            _unicode_to_glyph_index.Add(3659, 235);
            _unicode_to_glyph_index.Add(3660, 236);
            _unicode_to_glyph_index.Add(3661, 237);
            _unicode_to_glyph_index.Add(3662, 238);
            _unicode_to_glyph_index.Add(3663, 239);
            _unicode_to_glyph_index.Add(3664, 240);
            _unicode_to_glyph_index.Add(3665, 241);
            _unicode_to_glyph_index.Add(3666, 242);
            _unicode_to_glyph_index.Add(3667, 243);
            _unicode_to_glyph_index.Add(3668, 244);
            _unicode_to_glyph_index.Add(3669, 245);
            _unicode_to_glyph_index.Add(3670, 246);
            _unicode_to_glyph_index.Add(3671, 247);
            _unicode_to_glyph_index.Add(3672, 248);
            _unicode_to_glyph_index.Add(3673, 249);
            _unicode_to_glyph_index.Add(3674, 250);
            // This is the highest Thai-range entry: 3675 − 3424 = 251. Keys 3676 and up return 0,
            // and glyph indexes 252–255 are never produced.
            _unicode_to_glyph_index.Add(3675, 251);
        }

        /// <summary>
        /// Maps one code point to its glyph index by reading the table filled in the static
        /// constructor. Every result lies in 0–251, and no exception is raised for unknown or
        /// negative input. Because a missing code point and code point 0 both give 0, a caller
        /// cannot tell "not in table" from a real mapping of 0 by the return value alone.
        /// </summary>
        public static int getGlyphIndex(int code_point)
        {
            // Checking for the key before the indexer keeps an unmapped code point on the fallback
            // path instead of reading a value for a key the table does not hold. For example 3600
            // passes this check and reads 176, while 3645 fails it.
            if (_unicode_to_glyph_index.ContainsKey(code_point))
            {
                return _unicode_to_glyph_index[code_point];
            }
            // Fallback for any code point with no entry, including negative values, values above
            // 8364, and the gaps in 128–159 and 3643–3646. Returning 0 here means unknown
            // characters share glyph index 0 with code point 0.
            return 0;
        }
    }
}
