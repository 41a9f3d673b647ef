/*
 * Converts a Unicode code point into a single byte value between 0 and 255, laid out as the
 * Windows-1251 code page. It works the same way as the 1250 table: a static constructor fills a
 * private map once, and getGlyphIndex only reads from it. ASCII code points 0 to 127 map to
 * themselves. Above 127, mostly Cyrillic letters and typographic punctuation are placed into bytes
 * 128 to 255. Code points missing from the table return 0, the same result as for code point 0.
 */
namespace ibex4.fonts
{
	/// <summary>
	/// The class is abstract and has only static members. No instance is ever created, and the only
	/// way to use it is through getGlyphIndex.
	/// </summary>
	public abstract class CodePage1251
	{
		/// <summary>
		/// Maps Unicode code points to byte positions in this code page. The field is private and
		/// written only by the static constructor, so lookups see a table that never changes once
		/// type initialization has finished.
		/// </summary>
		private static collections.ExtendedMap<int, int> _unicode_to_glyph_index;
		/// <summary>
		/// The runtime runs this constructor once, before the first call to getGlyphIndex. The
		/// order of the additions does not matter, because no code point is used as a key more than
		/// once in the list below.
		/// </summary>
		static CodePage1251()
		{
			_unicode_to_glyph_index = new collections.ExtendedMap<int, int>();
			// Code points 0 to 127 map to themselves, the same as in the 1250 table. Digits and
			// Latin letters therefore give the same bytes in both code pages.
			_unicode_to_glyph_index.Add(0,0);
			_unicode_to_glyph_index.Add(1,1);
			_unicode_to_glyph_index.Add(2,2);
			_unicode_to_glyph_index.Add(3,3);
			_unicode_to_glyph_index.Add(4,4);
			_unicode_to_glyph_index.Add(5,5);
			_unicode_to_glyph_index.Add(6,6);
			_unicode_to_glyph_index.Add(7,7);
			_unicode_to_glyph_index.Add(8,8);
			_unicode_to_glyph_index.Add(9,9);
			_unicode_to_glyph_index.Add(10,10);
			_unicode_to_glyph_index.Add(11,11);
			_unicode_to_glyph_index.Add(12,12);
			_unicode_to_glyph_index.Add(13,13);
			_unicode_to_glyph_index.Add(14,14);
			_unicode_to_glyph_index.Add(15,15);
			_unicode_to_glyph_index.Add(16,16);
			_unicode_to_glyph_index.Add(17,17);
			_unicode_to_glyph_index.Add(18,18);
			_unicode_to_glyph_index.Add(19,19);
			_unicode_to_glyph_index.Add(20,20);
			_unicode_to_glyph_index.Add(21,21);
			_unicode_to_glyph_index.Add(22,22);
			_unicode_to_glyph_index.Add(23,23);
			_unicode_to_glyph_index.Add(24,24);
			_unicode_to_glyph_index.Add(25,25);
			_unicode_to_glyph_index.Add(26,26);
			_unicode_to_glyph_index.Add(27,27);
			_unicode_to_glyph_index.Add(28,28);
			_unicode_to_glyph_index.Add(29,29);
			_unicode_to_glyph_index.Add(30,30);
			_unicode_to_glyph_index.Add(31,31);
			_unicode_to_glyph_index.Add(32,32);
			_unicode_to_glyph_index.Add(33,33);
			_unicode_to_glyph_index.Add(34,34);
			_unicode_to_glyph_index.Add(35,35);
			_unicode_to_glyph_index.Add(36,36);
			_unicode_to_glyph_index.Add(37,37);
			_unicode_to_glyph_index.Add(38,38);
			_unicode_to_glyph_index.Add(39,39);
			_unicode_to_glyph_index.Add(40,40);
			_unicode_to_glyph_index.Add(41,41);
			_unicode_to_glyph_index.Add(42,42);
			_unicode_to_glyph_index.Add(43,43);
			_unicode_to_glyph_index.Add(44,44);
			_unicode_to_glyph_index.Add(45,45);
			_unicode_to_glyph_index.Add(46,46);
			_unicode_to_glyph_index.Add(47,47);
			_unicode_to_glyph_index.Add(48,48);
			_unicode_to_glyph_index.Add(49,49);
			_unicode_to_glyph_index.Add(50,50);
			_unicode_to_glyph_index.Add(51,51);
			_unicode_to_glyph_index.Add(52,52);
			_unicode_to_glyph_index.Add(53,53);
			_unicode_to_glyph_index.Add(54,54);
			_unicode_to_glyph_index.Add(55,55);
			_unicode_to_glyph_index.Add(56,56);
			_unicode_to_glyph_index.Add(57,57);
			_unicode_to_glyph_index.Add(58,58);
			_unicode_to_glyph_index.Add(59,59);
			_unicode_to_glyph_index.Add(60,60);
			_unicode_to_glyph_index.Add(61,61);
			_unicode_to_glyph_index.Add(62,62);
			_unicode_to_glyph_index.Add(63,63);
			_unicode_to_glyph_index.Add(64,64);
			_unicode_to_glyph_index.Add(65,65);
			_unicode_to_glyph_index.Add(66,66);
			_unicode_to_glyph_index.Add(67,67);
			_unicode_to_glyph_index.Add(68,68);
			_unicode_to_glyph_index.Add(69,69);
			_unicode_to_glyph_index.Add(70,70);
			_unicode_to_glyph_index.Add(71,71);
			_unicode_to_glyph_index.Add(72,72);
			_unicode_to_glyph_index.Add(73,73);
			_unicode_to_glyph_index.Add(74,74);
			_unicode_to_glyph_index.Add(75,75);
			_unicode_to_glyph_index.Add(76,76);
			_unicode_to_glyph_index.Add(77,77);
			_unicode_to_glyph_index.Add(78,78);
			_unicode_to_glyph_index.Add(79,79);
			_unicode_to_glyph_index.Add(80,80);
			_unicode_to_glyph_index.Add(81,81);
			_unicode_to_glyph_index.Add(82,82);
			_unicode_to_glyph_index.Add(83,83);
			_unicode_to_glyph_index.Add(84,84);
			_unicode_to_glyph_index.Add(85,85);
			_unicode_to_glyph_index.Add(86,86);
			_unicode_to_glyph_index.Add(87,87);
			_unicode_to_glyph_index.Add(88,88);
			_unicode_to_glyph_index.Add(89,89);
			_unicode_to_glyph_index.Add(90,90);
			_unicode_to_glyph_index.Add(91,91);
			_unicode_to_glyph_index.Add(92,92);
			_unicode_to_glyph_index.Add(93,93);
			_unicode_to_glyph_index.Add(94,94);
			_unicode_to_glyph_index.Add(95,95);
			_unicode_to_glyph_index.Add(96,96);
			_unicode_to_glyph_index.Add(97,97);
			_unicode_to_glyph_index.Add(98,98);
			_unicode_to_glyph_index.Add(99,99);
			_unicode_to_glyph_index.Add(100,100);
			_unicode_to_glyph_index.Add(101,101);
			_unicode_to_glyph_index.Add(102,102);
			_unicode_to_glyph_index.Add(103,103);
			_unicode_to_glyph_index.Add(104,104);
			_unicode_to_glyph_index.Add(105,105);
			_unicode_to_glyph_index.Add(106,106);
			_unicode_to_glyph_index.Add(107,107);
			_unicode_to_glyph_index.Add(108,108);
			_unicode_to_glyph_index.Add(109,109);
			_unicode_to_glyph_index.Add(110,110);
			_unicode_to_glyph_index.Add(111,111);
			_unicode_to_glyph_index.Add(112,112);
			_unicode_to_glyph_index.Add(113,113);
			_unicode_to_glyph_index.Add(114,114);
			_unicode_to_glyph_index.Add(115,115);
			_unicode_to_glyph_index.Add(116,116);
			_unicode_to_glyph_index.Add(117,117);
			_unicode_to_glyph_index.Add(118,118);
			_unicode_to_glyph_index.Add(119,119);
			_unicode_to_glyph_index.Add(120,120);
			_unicode_to_glyph_index.Add(121,121);
			_unicode_to_glyph_index.Add(122,122);
			_unicode_to_glyph_index.Add(123,123);
			_unicode_to_glyph_index.Add(124,124);
			_unicode_to_glyph_index.Add(125,125);
			_unicode_to_glyph_index.Add(126,126);
			_unicode_to_glyph_index.Add(127,127);
			// Bytes 128 to 191 hold non-Russian Cyrillic letters and punctuation. Example: the
			// Euro sign (8364) gives 136 here, while the 1250 table gives 128, so the two code
			// pages do not agree on the same character.
			_unicode_to_glyph_index.Add(1026,128);
			_unicode_to_glyph_index.Add(1027,129);
			_unicode_to_glyph_index.Add(8218,130);
			_unicode_to_glyph_index.Add(1107,131);
			_unicode_to_glyph_index.Add(8222,132);
			_unicode_to_glyph_index.Add(8230,133);
			_unicode_to_glyph_index.Add(8224,134);
			_unicode_to_glyph_index.Add(8225,135);
			_unicode_to_glyph_index.Add(8364,136);
			_unicode_to_glyph_index.Add(8240,137);
			_unicode_to_glyph_index.Add(1033,138);
			_unicode_to_glyph_index.Add(8249,139);
			_unicode_to_glyph_index.Add(1034,140);
			_unicode_to_glyph_index.Add(1036,141);
			_unicode_to_glyph_index.Add(1035,142);
			_unicode_to_glyph_index.Add(1039,143);
			_unicode_to_glyph_index.Add(1106,144);
			_unicode_to_glyph_index.Add(8216,145);
			_unicode_to_glyph_index.Add(8217,146);
			_unicode_to_glyph_index.Add(8220,147);
			_unicode_to_glyph_index.Add(8221,148);
			_unicode_to_glyph_index.Add(8226,149);
			_unicode_to_glyph_index.Add(8211,150);
			_unicode_to_glyph_index.Add(8212,151);
			// There is no entry for byte 152, so no input code point ever produces it. Bytes 129,
			// 131, 136 and 144, which have no entry in 1250, are filled in this table.
			_unicode_to_glyph_index.Add(8482,153);
			_unicode_to_glyph_index.Add(1113,154);
			_unicode_to_glyph_index.Add(8250,155);
			_unicode_to_glyph_index.Add(1114,156);
			_unicode_to_glyph_index.Add(1116,157);
			_unicode_to_glyph_index.Add(1115,158);
			_unicode_to_glyph_index.Add(1119,159);
			// Where a Latin-1 character also appears in this code page, its code point keeps its
			// own value. Example: the no-break space (160) gives 160.
			_unicode_to_glyph_index.Add(160,160);
			_unicode_to_glyph_index.Add(1038,161);
			_unicode_to_glyph_index.Add(1118,162);
			_unicode_to_glyph_index.Add(1032,163);
			_unicode_to_glyph_index.Add(164,164);
			_unicode_to_glyph_index.Add(1168,165);
			_unicode_to_glyph_index.Add(166,166);
			_unicode_to_glyph_index.Add(167,167);
			_unicode_to_glyph_index.Add(1025,168);
			_unicode_to_glyph_index.Add(169,169);
			_unicode_to_glyph_index.Add(1028,170);
			_unicode_to_glyph_index.Add(171,171);
			_unicode_to_glyph_index.Add(172,172);
			_unicode_to_glyph_index.Add(173,173);
			_unicode_to_glyph_index.Add(174,174);
			_unicode_to_glyph_index.Add(1031,175);
			_unicode_to_glyph_index.Add(176,176);
			_unicode_to_glyph_index.Add(177,177);
			_unicode_to_glyph_index.Add(1030,178);
			_unicode_to_glyph_index.Add(1110,179);
			_unicode_to_glyph_index.Add(1169,180);
			_unicode_to_glyph_index.Add(181,181);
			_unicode_to_glyph_index.Add(182,182);
			_unicode_to_glyph_index.Add(183,183);
			_unicode_to_glyph_index.Add(1105,184);
			// The numero sign (8470) gives 185, so the byte value does not come from the code
			// point by any formula.
			_unicode_to_glyph_index.Add(8470,185);
			_unicode_to_glyph_index.Add(1108,186);
			_unicode_to_glyph_index.Add(187,187);
			_unicode_to_glyph_index.Add(1112,188);
			_unicode_to_glyph_index.Add(1029,189);
			_unicode_to_glyph_index.Add(1109,190);
			_unicode_to_glyph_index.Add(1111,191);
			// The basic Cyrillic alphabet is one continuous block. Code points 1040 to 1103 map to
			// bytes 192 to 255, which is the code point minus 848. Example: 1045 minus 848 gives
			// 197, matching its entry.
			_unicode_to_glyph_index.Add(1040,192);
			_unicode_to_glyph_index.Add(1041,193);
			_unicode_to_glyph_index.Add(1042,194);
			_unicode_to_glyph_index.Add(1043,195);
			_unicode_to_glyph_index.Add(1044,196);
			_unicode_to_glyph_index.Add(1045,197);
			_unicode_to_glyph_index.Add(1046,198);
			_unicode_to_glyph_index.Add(1047,199);
			_unicode_to_glyph_index.Add(1048,200);
			_unicode_to_glyph_index.Add(1049,201);
			_unicode_to_glyph_index.Add(1050,202);
			_unicode_to_glyph_index.Add(1051,203);
			_unicode_to_glyph_index.Add(1052,204);
			_unicode_to_glyph_index.Add(1053,205);
			_unicode_to_glyph_index.Add(1054,206);
			_unicode_to_glyph_index.Add(1055,207);
			_unicode_to_glyph_index.Add(1056,208);
			_unicode_to_glyph_index.Add(1057,209);
			_unicode_to_glyph_index.Add(1058,210);
			_unicode_to_glyph_index.Add(1059,211);
			_unicode_to_glyph_index.Add(1060,212);
			_unicode_to_glyph_index.Add(1061,213);
			_unicode_to_glyph_index.Add(1062,214);
			_unicode_to_glyph_index.Add(1063,215);
			_unicode_to_glyph_index.Add(1064,216);
			_unicode_to_glyph_index.Add(1065,217);
			_unicode_to_glyph_index.Add(1066,218);
			_unicode_to_glyph_index.Add(1067,219);
			_unicode_to_glyph_index.Add(1068,220);
			_unicode_to_glyph_index.Add(1069,221);
			_unicode_to_glyph_index.Add(1070,222);
			_unicode_to_glyph_index.Add(1071,223);
			// The lowercase letters start here. Each lowercase letter is 32 above its uppercase
			// form in both numbering systems. Example: 1072 gives 224, and 1040 gives 192.
			_unicode_to_glyph_index.Add(1072,224);
			_unicode_to_glyph_index.Add(1073,225);
			_unicode_to_glyph_index.Add(1074,226);
			_unicode_to_glyph_index.Add(1075,227);
			_unicode_to_glyph_index.Add(1076,228);
			_unicode_to_glyph_index.Add(1077,229);
			_unicode_to_glyph_index.Add(1078,230);
			_unicode_to_glyph_index.Add(1079,231);
			_unicode_to_glyph_index.Add(1080,232);
			_unicode_to_glyph_index.Add(1081,233);
			_unicode_to_glyph_index.Add(1082,234);
			_unicode_to_glyph_index.Add(1083,235);
			_unicode_to_glyph_index.Add(1084,236);
			_unicode_to_glyph_index.Add(1085,237);
			_unicode_to_glyph_index.Add(1086,238);
			_unicode_to_glyph_index.Add(1087,239);
			_unicode_to_glyph_index.Add(1088,240);
			_unicode_to_glyph_index.Add(1089,241);
			_unicode_to_glyph_index.Add(1090,242);
			_unicode_to_glyph_index.Add(1091,243);
			_unicode_to_glyph_index.Add(1092,244);
			_unicode_to_glyph_index.Add(1093,245);
			_unicode_to_glyph_index.Add(1094,246);
			_unicode_to_glyph_index.Add(1095,247);
			_unicode_to_glyph_index.Add(1096,248);
			_unicode_to_glyph_index.Add(1097,249);
			_unicode_to_glyph_index.Add(1098,250);
			_unicode_to_glyph_index.Add(1099,251);
			_unicode_to_glyph_index.Add(1100,252);
			_unicode_to_glyph_index.Add(1101,253);
			_unicode_to_glyph_index.Add(1102,254);
			// This is the last entry and fills byte 255. Every value stored in the map lies
			// between 0 and 255.
			_unicode_to_glyph_index.Add(1103,255);
		}

		/// <summary>
		/// Returns the byte for the given code point in this code page, always a value from 0 to
		/// 255. Latin letters with accents, such as 352, have no key here, so they return 0 even
		/// though the 1250 table gives 138.
		/// </summary>
		public static int getGlyphIndex(int code_point)
		{
			// The key is checked first, so the indexer is reached only for a code point that is
			// present. A missing key is never read through the indexer.
			if (_unicode_to_glyph_index.ContainsKey(code_point))
			{
				return _unicode_to_glyph_index[code_point];
			}
			// This is the fallback for every code point not listed, including negative inputs and
			// code points above 65535. The result matches the one for NUL (code point 0), so a
			// caller that needs to find missing characters must check for them separately before
			// calling this.
			return 0;
		}
	}
}
